/*
 * Displays a remaining-time gauge kept in a static Instance, which Create replaces on each call.
 * Setting Value scales a black overlay to the missing fraction and picks a warning background: red
 * below 0.25, orange below 0.5, and none otherwise, each with its own blink speed. Show fades and
 * slides the gauge in and starts Blink, which pulses the chosen background every frame until
 * StopBlink halts it.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;

public class RemainTime : DisplayObjectContainer {

	public static RemainTime Instance { get; private set; }

	private readonly MovieClip		bg;
	private readonly MovieClip		bg_red;
	private readonly MovieClip		bg_orange;
	private readonly MovieClip		black;

	private MovieClip				color;					// bg_redかbg_orangeかnullが入る.
	private Routine					blink;
	private float					blinkSpeed;

	public RemainTime (MovieClip asset) {
		this.addChild (asset);
		this.bg = asset.getChildByName<MovieClip> ("bg");
		this.bg_red = bg.getChildByName<MovieClip> ("red");
		this.bg_orange = bg.getChildByName<MovieClip> ("orange");
		this.black = asset.getChildByName<MovieClip> ("black");
		Reset();
	}
	
	public static RemainTime Create (Rect range) {
		Instance = new RemainTime (LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PVP, "remainTime"));
		Instance.x = 0.0f;
		Instance.y = range.yMin + range.height / 2.0f;
		UniSWFUtils.AddToDisplayList (Instance, false, Layer.CONTENT);
		UniSWFUtils.FitToRange(range, Instance, FitType.HEIGHT);
		return Instance;
	}

	public float Value {
		set {
			// Clamping keeps the scale between 0 and 1. For example, a value of 0.3 gives scaleY
			// 0.7, the orange background and a blink speed of 0.05.
			black.scaleY = 1.0f - Mathf.Clamp01(value);
			color = value < 0.25f ? bg_red : value < 0.5f ? bg_orange : null;
			blinkSpeed = color == bg_red ? 0.1f : color == bg_orange ? 0.05f : 0.0f;
			// A value of 0 always selects red, so blinking stops and red stays fully opaque.
			if(ReversidUtils.IsEqualsFloat(value, 0)){
				StopBlink();
				color.alpha = 1f;
			}
		}
	}

	public void Reset () {
		black.scaleY = 0.0f;
		bg_red.alpha = 0.0f;
		bg_orange.alpha = 0.0f;
		visible = false;
		StopBlink();
	}

	public void Show () {
		Tween.Create (0.0f, 1.0f, 0.4f, 0.0f, Easing.easeOutBack)
		.OnStart(() => {
			visible = true;
		})
		.OnUpdate(v => {			// シュパッと見えたほうが格好いい.
			alpha = v;
			// Slides from 30 left of the origin to x 0 as it fades in.
			x = (1.0f - v) * -30.0f;
		}).Play();
		blink = Routine.Parallel(Blink());
		UnityUtils.StartCoroutine(blink);
	}

	private IEnumerator Blink () {
		float t = 0f;
		while (true) {
			if (color != null) {
				// Alpha swings between 0.2 at sin -1 and 1.0 at sin 1, where (1.6)/2+0.2 gives
				// 1.0.
				color.alpha = (Mathf.Sin(t += blinkSpeed) * 0.8f + 0.8f) / 2.0f + 0.2f;
			}
			yield return null;
		}
	}

	private void StopBlink () {
		// Reset calls this even before Show has started a blink, so a null blink is skipped.
		if (blink != null) blink.Stop();
		blink = null;
	}
}
