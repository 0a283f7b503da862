/*
 * Owns the heaven and hell layer containers, keeps them at one shared Location and Zoom, and
 * handles their start-up and teardown. Initialize returns a serial coroutine. It builds the
 * containers, waits for both to initialise, runs their queued preloads, sets widths and the
 * starting Location, and waits for texture preloading to end before it sets IsInitialized. Apply
 * is ignored until that flag is set, and Dispose clears it first.
 */
using UnityEngine;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Utils;
using System.Collections;

namespace BraleZo.ReversiD.LandScape
{
public class Landscape : MonoBehaviour {
	public readonly float	Near	= 1.1714f;
	public readonly float	Far		= 0.8286f;
	public readonly float	VeryFar	= 0.6573f;

	internal LandscapeLayerContainer		heaven;
	internal LandscapeLayerContainer		hell;
	
	public static float 				BeginningLocation { get; set; }
	internal float scrollLimit = 1f;

	/// <summary>
	/// The value is clamped to 0..scrollLimit before both containers get it; the getter reads only
	/// heaven, which holds the same value.
	/// </summary>
	internal float Location {
		get {return heaven.Location; }
		set {
			value = Mathf.Clamp(value, 0f, scrollLimit);
			heaven.Location = value;
			hell  .Location = value;
		}
	}

	//////////////
	// Initialize
	public IEnumerator Initialize() {
		// preloadAll is created empty and filled inside the first step, so the containers exist
		// before their Preload routines are queued; it runs as the third step, after WaitBuild.
		var preloadAll = Routine.Serial();
		return Routine.Serial(
			Routine.Func(() => {  Build();
			                      preloadAll.Add(heaven.Preload());
			                      preloadAll.Add(hell  .Preload());
			                   } ),
			WaitBuild(),
			preloadAll,			        // 天国、地獄のテクスチャの読み込み
			Routine.Func(() => {  heaven.Width_mid = LandScapeDefinition.WIDTH_ALL; // Preload後でしかsizeは確定出来ない
			                      hell  .Width_mid = LandScapeDefinition.WIDTH_ALL; // Preload後でしかsizeは確定出来ない
			                      this.Location    = BeginningLocation;             // そしてそれが済んだ後でなければ、座標計算も儘ならない。
			                   } ),
			WaitAllLayersHoldsTex(),    // 全てのLandscapeLayerがテクスチャを持ち終えるのを待つ
			Routine.Func(() => {  IsInitialized = true;
			                   } )	    // Layerの生成完了が終了したときだけ有効化
		);
	}

	private IEnumerator WaitBuild() {
		while( ! heaven.IsInitialize ||
		       ! hell.IsInitialize ) {
			yield return null;
		}
	}

	private IEnumerator WaitAllLayersHoldsTex() {
		while( LandscapeTexture.IsPreloading ) {
			yield return null;
		}
	}

	public bool IsInitialized { get; private set; }

	//////////////
	// Build
	private void	Build() {
		var goHeaven = new GameObject( LandscapeType.HEAVEN.ToString() );
		heaven = goHeaven.AddComponent<LandscapeLayerContainer>();
		heaven.transform.parent = this.transform;
		heaven.transform.localPosition = LandScapeDefinition.HEAVEN_LOCATION_CAMERA;
		// The depth factors go in the order VeryFar, Far, Near, the same order Apply uses.
		heaven.Initialize( LandscapeType.HEAVEN, LandScapeDefinition.WIDTH_ALL, VeryFar, Far, Near );
		
		var goHell = new GameObject( LandscapeType.HELL.ToString() );
		hell = goHell.AddComponent<LandscapeLayerContainer>();
		hell.transform.parent = this.transform;
		hell.transform.localPosition = LandScapeDefinition.HELL_LOCATION_CAMERA;
		hell.Initialize( LandscapeType.HELL, LandScapeDefinition.WIDTH_ALL, VeryFar, Far, Near );
	}
	
	//////////////
	// Apply
	public void Apply() {
		if( ! IsInitialized ) { return; }
		heaven.Apply( VeryFar, Far, Near, LandScapeDefinition.WIDTH_ALL );
		hell  .Apply( VeryFar, Far, Near, LandScapeDefinition.WIDTH_ALL );
	}

	//////////////
	// Zoom
	public float Zoom {
		get { return heaven.Zoom; }
		set { heaven.Zoom = value; hell.Zoom = value; }
	}

	/////////////
	// Titan
	public void SetTitanSession( Common.Env env,
	                             int rest,
	                             string title,
	                             string charaID,
	                             string restTime = "" ) {
		// Any env other than HEAVEN flags hell. Only HEAVEN and HELL build a titan label; for any
		// other env the method returns after setting the flag.
		if( env == Common.Env.HEAVEN ) heaven.IsInTitanSession = true;
		else                           hell  .IsInTitanSession = true;
		AreaLabel al = null;
		if( env == Common.Env.HEAVEN )     al = AreaLabel.BuildTitan( env );
		else if( env == Common.Env.HELL )  al = AreaLabel.BuildTitan( env );
		if( al == null ) return;
		al.RestTitan   = rest;
		al.Title       = title;
		al.RestTimeStr = restTime;
		al.CharaID	   = charaID;
	}
	
	public void KillTitanSession() {
		heaven.IsInTitanSession = false;
		hell  .IsInTitanSession = false;

		AreaLabel.DisposeTitan();
	}

	///////////////
	// Finalize
	public void Dispose() {
		// Cleared first so that Apply becomes a no-op; the null checks let Dispose run even if
		// Build never ran.
		IsInitialized = false;
		
		if( heaven != null ) { heaven.Dispose(); }
		if( hell   != null ) { hell  .Dispose(); }

		heaven = null;
		hell   = null;

		Destroy( this );
		Destroy( gameObject );
	}
}
}
