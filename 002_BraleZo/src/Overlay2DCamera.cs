/*
 * Owns the 2D overlay camera's stage and splits it into a content container beneath an overlay
 * container. Awake attaches both containers, or Start does if the stage was not ready yet.
 * AddToDisplayList then routes display objects into a chosen layer, and ShadeStage fades a
 * full-screen black clip on the overlay layer, replacing any fade already running.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using System;
using System.Collections;
using UnityEngine;

using pumpkin;
using pumpkin.display;
using Action = System.Action;

public class Overlay2DCamera : MonoBehaviour
{
	private static DisplayObjectContainer _overlay;
	private static DisplayObjectContainer _content;
	public static Camera OVL2DCam { get; private set; }
	public static Stage Stage { get; private set; }

	public static DisplayObject AddToDisplayList(DisplayObject disp, bool isFluid = false, Layer layer = Layer.CONTENT)
	{
		if (disp == null) return disp;
		// Fluid objects take UniSWFUtils.fluidScale on both axes before being added.
		if (isFluid)
		{
			disp.scaleX = disp.scaleY = UniSWFUtils.fluidScale;
		}
		switch (layer)
		{
			case Layer.STAGE:
				Stage.addChild(disp);
				break;
			case Layer.OVERLAY:
				_overlay.addChild(disp);
				break;
			case Layer.CONTENT:
				_content.addChild(disp);
				break;
			default:
				Stage.addChild(disp);
				break;
		}
		return disp;
	}

	public static void SwapDisplay(DisplayObject disp_a, DisplayObject disp_b)
	{
		if (disp_a == null) return;
		if (disp_b == null) return;
		if (disp_a.parent != disp_b.parent) return;
		// Does nothing unless both objects share a parent. disp_b is re-added at the index that
		// disp_a currently holds.
		disp_a.parent.addChildAt(disp_b, disp_a.parent.getChildIndex(disp_a));
	}

	private static MovieClip black;
	public static IEnumerator ShadeStage(float value)
	{
		if (black == null)
		{
			black = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_UI, "black");
			// At 1.5 times the screen size shifted back by a quarter, the clip spans -0.25 to 1.25
			// of each screen axis.
			black.width = Screen.width * 1.5f;
			black.height = Screen.height * 1.5f;
			black.x = Screen.width * -0.25f;
			black.y = Screen.height * -0.25f;
			black.alpha = 0.0f;
		}
		// A zero target removes and drops the clip at once, with no fade-out.
		if (ReversidUtils.IsEqualsDouble(value, 0))
		{
			if (black != null)
			{
				UniSWFUtils.RemoveFromDisplayList(black);
				black = null;
			}
			return Routine.Empty();
		}
		AddToDisplayList(black, false, Layer.OVERLAY);
		// Stops any fade still running so the old tween stops writing alpha. The new fade starts
		// from the current alpha and lasts 0.4 s.
		if (shadeTween != null) shadeTween.Stop();
		shadeTween = Tween.Create(black.alpha, value, 0.4f, 0f, Easing.easeOutExpo)
            .OnStart(() =>
            {
        		if (black != null)
				    black.visible = true;
            })
			.OnUpdate((float v) =>
			{
				// Stops itself if a zero call removed the clip partway through the fade.
				if (black == null)
				{
					if (shadeTween != null) shadeTween.Stop();
					return;
				}
				black.alpha = v;
			})
			.OnComplete(() =>
			{
				if (black != null)
					black.visible = value > 0.0f;
			})
			.ToRoutine();

		return shadeTween;
	}

	static Routine2 shadeTween;

    static Action eum;
	static Action<float> eun;
	void Awake()
	{
		OVL2DCam = this.gameObject.GetComponent<Camera>();
		Stage = this.gameObject.GetComponent<MovieClipOverlayCameraBehaviour>().stage;

		_overlay = new DisplayObjectContainer();
		_content = new DisplayObjectContainer();
		// Content is added first and overlay second, so overlay children are drawn above content.
		if (Stage != null)
		{
			Stage.addChild(_content);
			Stage.addChild(_overlay);
		}
	}

	void Start()
	{
		// Retries attaching the containers when the stage was not ready during Awake.
		if (Stage == null)
		{
			Stage = this.gameObject.GetComponent<MovieClipOverlayCameraBehaviour>().stage;
			if (Stage != null)
			{
				Stage.addChild(_content);
				Stage.addChild(_overlay);
			}
		}
	}

	void OnDestroy()
	{
		OVL2DCam = null;
		Stage = null;
	}

}
