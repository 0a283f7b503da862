/*
 * Sets local rotation to rotX about x and a growing roty about y, adding Val times
 * 60/targetFrameRate to roty each frame.
 */
using UnityEngine;

public class RotY : MonoBehaviour {
	
	private float roty;
	public float Val = 1.0f;
    public float rotX = 270.0f;

    // Use this for initialization
    void Start () {
		roty = 0;
	}
	
	// Update is called once per frame
	void Update () {
		float targetTime = 60f / Application.targetFrameRate;
		var myRotation = Quaternion.Euler(rotX, roty, 0);
		
		this.transform.localRotation = myRotation;
		roty += Val * targetTime;

	}
}
