/*
 * Spins the object about its y axis at angularVelocity degrees per second, independent of frame
 * rate.
 */
using UnityEngine;

public class OrbitalRotation : MonoBehaviour {

	public float angularVelocity = 45;
	
	void Update () {
		transform.Rotate(0f, angularVelocity * Time.deltaTime, 0f);
	}
}
