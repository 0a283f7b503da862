/*
 * Sets its camera's orthographic size on Awake: 5 for the object named ParticleCamera, otherwise
 * half the screen height, so one world unit spans one pixel.
 */
using BraleZo.ReversiD;
using BraleZo.ReversiD.LandScape;
using UnityEngine;
using TouchScript.Gestures;


using pumpkin.display;


namespace BraleZo.ReversiD.LandScape {
public class LandscapeCamera : MonoBehaviour {
	void Awake () {
		if( gameObject.name == "ParticleCamera" ) {
			gameObject.GetComponent<Camera>().orthographicSize = 5f;
		} else {
			this.gameObject.GetComponent<Camera>()
			               		.orthographicSize = (float)(Screen.height / 2);
		}
	}
}
}
