/*
 * Sets up UniSWF on the "2D Camera" when the scene starts.
 */
using UnityEngine;
using BraleZo.ReversiD.Utils;

public class PvPRewardMain : MonoBehaviour {
	
	void  Start () {
		UniSWFUtils.Initialize("2D Camera");
	}
}
