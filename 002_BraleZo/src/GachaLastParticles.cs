/*
 * Finds two child particle systems on Awake and starts both with the given emission rates,
 * delaying only the lights.
 */
using UnityEngine;

public class GachaLastParticles : MonoBehaviour
{
		/*パーティクル情報*/
		private ParticleSystem mLightParticle;
		private ParticleSystem mLineParticle;

		/*初期化*/
		void Awake ()
		{
				// The children must have exactly these names, and Play relies on Awake having run.
				mLightParticle = this.transform.Find ("Particle_Gacha_Lights").particleSystem as ParticleSystem;
				mLineParticle = this.transform.Find ("Particle_Gacha_Lines").particleSystem as ParticleSystem;
		}

		/*パーティクル再生*/
		public void Play (float startLightDelay, int lightEmissionRate, int lineEmissionRate)
		{
				mLightParticle.startDelay = startLightDelay;
				mLightParticle.emissionRate = lightEmissionRate;
				mLineParticle.emissionRate = lineEmissionRate;
				mLightParticle.Play ();
				mLineParticle.Play ();
		}
}
