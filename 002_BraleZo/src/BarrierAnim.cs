/*
 * Scrolls the particle material's texture vertically from begin to end over the first 0.66 seconds
 * of the particle system's time, then holds it at end.
 */
using UnityEngine;

public class BarrierAnim : MonoBehaviour 
{
	private ParticleSystem psys;
	private Material mat;
	private const float loopTime = 2f;
	private Vector2 offset;

	private const float begin = -0.31621f;
	private const float end = 0.7241979f;
	
	void Start()
	{
		psys = gameObject.GetComponent<ParticleSystem>();
		Renderer rend = gameObject.GetComponent<ParticleSystem>().GetComponent<Renderer>();
		mat = rend.material;
	}
	
	void LateUpdate()
	{
		float currTime = psys.time;
		float div = currTime / 0.66f;

		if (div < 1) {
			offset.y = Mathf.Lerp (begin, end, div);
		} else {
			offset.y = end;
		}
			
		mat.mainTextureOffset = offset;
	}
}
