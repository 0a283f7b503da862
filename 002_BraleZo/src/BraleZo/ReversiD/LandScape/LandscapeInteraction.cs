/*
 * Turns pan, press and tap gestures on the landscape object into static events. All state is
 * static. Start stores the shared Landscape and gesture references, StartInteraction subscribes
 * once, and StopInteraction and Dispose unsubscribe and drop them. Pans report the world-space
 * delta through LandscapeChangedHandler. Taps that hit an area label near an area centre report
 * that centre's index and the region through LandscapeAreaSelectedHandler.
 */
using System;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Audio;
using BraleZo.ReversiD.LandScape;
using UnityEngine;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;

using pumpkin.display;

// Landscape上での「相互作用」とは、LandScapeのスクロールとタップである

namespace BraleZo.ReversiD.LandScape {
/// <summary>
/// Landscapeのスクロールとタップを受け取り、
/// スクロール量と選択されたエリアをイベントとして通知する。
/// </summary>
public class LandscapeInteraction : MonoBehaviour {

	static Landscape landscape;
	static SimplePanGesture panGesture;
	static TapGesture tapGesture;
	static PressGesture pressGesture;
	/// <summary>
	/// Guards StartInteraction so the handlers are not added twice.
	/// </summary>
	static bool isEnabledIntaraction = false;
	
	//ここからLandscapeコントロール系のイベントリスナ

	public static event EventHandler<LandscapeEventArgs> LandscapeChangedHandler;

	public static event EventHandler<AreaSelectedEventArgs> LandscapeAreaSelectedHandler;

	void Start () {
		landscape  = GetComponent<Landscape>();
		panGesture = GetComponent<SimplePanGesture>();
		tapGesture = GetComponent<TapGesture>();
		pressGesture = GetComponent<PressGesture>();
	}
	
	public static void Dispose() {
		StopInteraction();

		landscape  = null;
		panGesture = null;
		tapGesture = null;
		pressGesture = null;
	}

	/* ここからディスパッチする */
	private static void dispatchLandscapeChangeEvent(Vector3 deltaPos) {
		if (LandscapeChangedHandler != null) {
			LandscapeChangedHandler(landscape, new LandscapeEventArgs(deltaPos));
		}
	}

	private static void dispatchLandscapeAreaSelectedEvent(
		object sender, int nearestArea, LandscapeType tapRegion
	) {
		if (LandscapeAreaSelectedHandler != null) {
			LandscapeAreaSelectedHandler(
				sender, new AreaSelectedEventArgs(nearestArea, tapRegion)
			);
		}
	}

	/// <summary>
	/// Needs Start to have run first, because the gesture fields are used without null checks.
	/// </summary>
	public static void StartInteraction() {
		if (isEnabledIntaraction) { return; }
		isEnabledIntaraction = true;
		panGesture.StateChanged += panStateChanged;
		tapGesture.Tapped += tappedHandler;
		pressGesture.Pressed += pressHandler;
	}

	/// <summary>
	/// The null checks let this run after Dispose or before Start.
	/// </summary>
	public static void StopInteraction() {
		isEnabledIntaraction = false;
		if (panGesture != null) {
			panGesture.StateChanged -= panStateChanged;
		}
		if (tapGesture != null) {
			tapGesture.Tapped -= tappedHandler;
		}
		if (pressGesture != null) {
			pressGesture.Pressed -= pressHandler;
		}
	}

	private static void panStateChanged(object sender, GestureStateChangeEventArgs e) {
		// Only Began and Changed move the landscape, and each first stops any ongoing movement so
		// the finger's delta takes over.
		switch (e.State) {
			case Gesture.GestureState.Began:
			case Gesture.GestureState.Changed:
				LandscapeUtils.StopMoving();
				var g = (SimplePanGesture)sender;
				dispatchLandscapeChangeEvent(g.WorldDeltaPosition);
				break;
		}
	}

	private static void pressHandler(object sender, EventArgs e) {
		PressGesture pg = sender as PressGesture;
		if (pg == null) { return; }

		LandscapePresentation.ResetAcc();
	}

	private static void tappedHandler(object sender, EventArgs e) {
		TapGesture tg = sender as TapGesture;
		if (tg == null) { return; }
		var pos = tg.ScreenPosition;
		
		// Taps in the outer tenth on either side are ignored; on a 1000-pixel-wide screen, x above
		// 900 or below 100.
		if( pos.x > Screen.width * 0.9f ) return;
		if( pos.x < Screen.width * 0.1f ) return;

		var areaLabel = AreaLabel.HitTest( pos );
		if( areaLabel == null ) return;
		
		// The label's own position, not the raw tap point, decides the region and the landscape
		// location.
		var tapRegion = LandscapeUtils.GetRegionByTapY( areaLabel.y );
		var locationOnTaped = LandscapeUtils.GetTapX( new Vector2( areaLabel.x, areaLabel.y ),
		                                              landscape.Location );
		var nearestCenter = LandscapeUtils.GetNearestCenter( locationOnTaped );
		var index = LandScapeDefinition.CENTERS.IndexOf( nearestCenter );

		// Selection fires only within 0.05 Location of the nearest centre, but the tap sound plays
		// for any tap that found a label.
		if( Mathf.Abs( nearestCenter - locationOnTaped ) <= 0.05f ) {
			dispatchLandscapeAreaSelectedEvent( areaLabel, index, tapRegion );
		}
		AudioManager.Instance.PlaySE( SE_MAIN.TAP_SELECT );
	}
}

public class LandscapeEventArgs : EventArgs {
	public LandscapeEventArgs( Vector3 deltaPos ) {
		DeltaPos = deltaPos;
	}
	public Vector3 DeltaPos { get; private set; }
}

public class AreaSelectedEventArgs : EventArgs {
	public AreaSelectedEventArgs( int selectedArea, LandscapeType region ) {
		SelectedArea = selectedArea;
		Region = region;
	}
	public LandscapeType Region { get; private set; }
	public int SelectedArea { get; private set; }
}
}
