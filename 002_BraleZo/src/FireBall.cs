/*
 * Drives a pooled fireball particle system along a curved path toward a target point. Awake
 * creates a secondary particle system with a trail and parents it to this object. Show starts the
 * system hidden at a fixed local spot. Shoot returns a routine that moves the fireball for 0.4
 * seconds, then stops it and hands it back to the pool. The size_max and lifetime fields are
 * written by the Show and _Shoot tweens, and FixedUpdate copies them onto the live particles on
 * each physics step. The maxParticles value of sub acts as an emission gate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Utils;
using System.Linq;
using BraleZo.ReversiD.Battles.Views;

public class FireBall : MonoBehaviour {

	const float MAX_SIZE = 15.0f;
	const float MIN_SIZE = 3.0f;

	/// <summary>
	/// A shared counter that gives each instance a distinct id, which ToString uses.
	/// </summary>
	static int sid;
	int id;

	ParticleSystem ps;
	ParticleSystem sub;
	Vector3 fball_dest;

	TrailRenderer _trail;
	private float size_max;

	float lifetime;
	Vector3 loc = Vector3.zero;

	ParticleSystem.Particle[] p;
	int n;

	int subDelay;

	// ------------------------------------------
	static Vector3 V3_ZERO_ONE_ZERO = new Vector3( 0f, 1.0f, 0f );

	// ------------------------------------------

	void Awake() {
		id = sid++;
		ps = gameObject.GetComponent<ParticleSystem>();
		lifetime = ps.startLifetime;

		size_max = MAX_SIZE;

		// Sized to maxParticles so that GetParticles can fill in every live particle.
		p = new ParticleSystem.Particle[ps.maxParticles];

		sub =
			ParticleManager.Instance.CreateBasicParticle_On_MainCam(BattleBasicParticle.FIREBALL_SUB, Vector3.zero, 0f ).GetComponent<ParticleSystem>();
		sub.transform.parent = transform;
		_trail = sub.GetComponentInChildren<TrailRenderer>();
	}
	void OnDestroy() {
		ParticleManager.Instance.UnRegisterBasicParticle(BattleBasicParticle.FIREBALL_SUB);
	}
	void FixedUpdate() {
		if(ps==null) return;
		ps.startSize = size_max;
		ps.startLifetime = lifetime;
		n = ps.GetParticles(p);
		// Writes the whole buffer, but SetParticles only applies the first n entries.
		for(int i=0; i<p.Length; i++) {
			p[i].startLifetime = lifetime;
			p[i].startSize = ps.startSize;
		}
		ps.SetParticles(p, n);

		// subDelay is zeroed in Shoot and counted up on each tween update, so the secondary system
		// begins emitting only after the second update.
		if(subDelay > 1) {
			sub.maxParticles = 100;
		}
	}
	public override string ToString() {
		return string.Format("FireBall[{0}]", id);
	}
	#region animation

	/// <summary>炎生成</summary>
	/// <param name="withAnimation">アニメーション有無</param>
	public void Show( bool withAnimation )
	{
		sub.maxParticles = 0;
		ps.GetComponent<Renderer>().enabled = false;
		ps.Play();
		// Shoot converts this local offset through the parent, which requires the transform to
		// have a parent.
		this.fball_dest = new Vector3( 0f, 0.55f, 0f );
		this.transform.localPosition = this.fball_dest;
		if ( !withAnimation ) return;
		Tween.Create( 0f, 1f, .4f, 0f, Easing.easeOutBack )
		     .OnUpdate( (v) => {
				 // Grows the size from 0 to 5 over 0.4 seconds.
				 this.size_max = v * 5f;
		     } )
		     .Play();
	}
	public IEnumerator Shoot( Vector3 dest, bool withStar ) {
		_trail.enabled = true;
		Vector3 from = Vector3.zero;
		return Routine2.Serial(
			Routine2.Func(() => {
				if(!ps.isPlaying) this.Show(false);
				ps.GetComponent<Renderer>().enabled = true;
				subDelay = 0;
				sub.transform.localPosition = V3_ZERO_ONE_ZERO;
					sub.maxParticles = 0;
					from = this.transform.parent.TransformPoint(fball_dest);
			}),
			Tween.Create( 0f, 1f, .4f, 0f, Easing.linear )
				.OnUpdate( ( f ) => {
					{
						subDelay++;
						this._Shoot( f, from, dest, 10.0f );
					}
				} )
				.OnComplete( () => {
					ps.Stop();
					_trail.enabled = false;
					if (withStar ) {
						ParticleManager.Instance.CreateBasicParticle_On_MainCam( BattleBasicParticle.STAR, dest + new Vector3( 0f, 1f, 0f ), 1.5f );
					}
					// The fireball returns itself to the pool once the flight is over.
					BattleObjectPool.FBPool.Return( this );
				} ).ToRoutine() );
	}
	void _Shoot( float t, Vector3 beginLoc, Vector3 endLoc, float length ) {
		var d = endLoc - beginLoc;
		// sin(πt) is 0 at both ends and 1 at t = 0.5, so the sideways bow of (10, 0, -10) peaks at
		// mid-flight and the path still ends exactly at endLoc.
		var l = Mathf.Sin( Mathf.PI * t );
		this.loc.x = d.x * t + l * length;
		this.loc.y = d.y * t;
		this.loc.z = d.z * t + l * -length;
		transform.position = beginLoc + this.loc;
		// The size shrinks from 15 at t = 0 to 3 at t = 1; at t = 0.5 it is 9.
		size_max = ( ( 1.0f ) - t ) * 12.0f + MIN_SIZE;
		lifetime = MathUtils.easeInQuad( 0.4f, 0.2f, t );
		// Turns the secondary emission off for the last 8% of the flight.
		if( t > 0.92f && sub != null ) sub.maxParticles = 0;
	}
	#endregion
}
