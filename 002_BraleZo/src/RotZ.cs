/*
 * Spins the object about local z, adding Val scaled by 60/targetFrameRate degrees each frame.
 */
using UnityEngine;

public class RotZ : MonoBehaviour {
	
	private float rotz;
	public float Val = 1.0f;

	void Start () {
		rotz = 0;
	}
	
	// Update is called once per frame
	void Update () {
		float targetTime = 60f / Application.targetFrameRate;
		var myRotation = Quaternion.Euler(0, 0, rotz);
		
		this.transform.localRotation = myRotation;
		rotz += Val * targetTime;
	}
}
