/*
 * Same z spin as RotZ, except that Awake resets the Val property to 1, overwriting any value set
 * before Awake.
 */
using UnityEngine;

public class RotZ2 : MonoBehaviour
{
	private float rotz;
	public float Val { get; set; }

	void Awake()
	{
		Val = 1.0f;
		rotz = 0;
	}

	void Update()
	{
		float targetTime = 60f/Application.targetFrameRate;
		var myRotation = Quaternion.Euler( 0, 0, rotz );

		this.transform.localRotation = myRotation;
		rotz += Val*targetTime;
	}
}
