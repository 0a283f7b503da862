/*
 * Moves a particle object from begin to end. Start stops and clears the ParticleSystem, emits one
 * particle and hides the renderer; Exec then waits Delay seconds, plays the particle, shows the
 * renderer and eases localPosition over Duration with an exponential ease in-out.
 */
using UnityEngine;
using System.Collections;

public class Move: MonoBehaviour
{

	public Vector3 begin;
	public Vector3 end;
	public float Delay;
	public float Duration;

	ParticleSystem particle;

	void Awake() {
		this.transform.localPosition = begin;
	}

	void Start() {
		particle = this.GetComponent<ParticleSystem>();
		particle.Stop();
		particle.Clear();
		particle.Emit(1);

		this.GetComponent<Renderer>().enabled = false;
		StartCoroutine(Exec());
	}

	IEnumerator Exec() {
		if (particle == null) {
			yield break;
		}

		yield return new WaitForSeconds(Delay);

		particle.Play();
		this.GetComponent<Renderer>().enabled = true;
		float t = 0;
		while (t < Duration) {
			t += Time.deltaTime;
			transform.localPosition = Vector3.Lerp(begin, end, easeInOutExpo(0, 1, t/Duration));
			yield return null;
		}
	}

	public static float easeInExpo(float start, float end, float value){
		end -=start;
		return end * Mathf.Pow( 2, 10 * (value/1 - 1) ) + start;
	}
	
	public static float easeOutExpo(float start, float end, float value){
		end -= start;
		return end * ( -Mathf.Pow( 2, -10 * value/1 ) + 1 ) + start;
	}
	
	public static float easeInOutExpo(float start, float end, float value){
		value /= .5f;
		end -= start;
		// With start 0 and end 1, value 0.25 doubles to 0.5 and gives 0.5 times 2 to the power -5,
		// about 0.016, while value 0.5 gives exactly 0.5.
		if (value < 1) return end/2 * Mathf.Pow( 2, 10 * (value - 1) ) + start;
		value--;
		return end/2 * ( -Mathf.Pow( 2, -10 * value) + 2 ) + start;
	}
}
