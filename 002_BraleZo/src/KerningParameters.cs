/*
 * A Unity ScriptableObject asset holding rows of float offsets, indexed first by entry and then by
 * position.
 */
using UnityEngine;

public class KerningParameters : ScriptableObject 
{
	public entry[] datas;

	[System.Serializable]
	public struct entry
	{
		public float[] offset;
		public float this[int pos] 
		{
			get { return offset[pos]; }
			set { offset[pos] = value; }
		}
	}

	public entry this[int pos] 
	{
		get { return datas[pos]; }
		set { datas[pos] = value;}
	}
}
