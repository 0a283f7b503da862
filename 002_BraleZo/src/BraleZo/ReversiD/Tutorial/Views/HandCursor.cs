/*
 * A hand cursor with a pulsing light. Create builds the clip and places it on the stage of the
 * front 2D camera if that camera exists, or on the overlay layer otherwise. Show fades the cursor
 * in and starts two looping motions, and Destroy stops those loops and detaches the view from
 * whichever parent Create chose. The loop enumerators are built once in the constructor, so
 * StartMotion and StopMotion act on the same instances.
 */
using UnityEngine;
using System.Collections;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Tutorial.Views {
	public class HandCursor : DisplayObjectContainer {
		/// <summary>
		/// Shared by all instances and set by any Create call that finds the camera; Destroy checks
		/// it to decide where to remove from.
		/// </summary>
		static MovieClipOverlayCameraBehaviour front2D;

		internal MovieClip asset;
		MovieClip hand;
		MovieClip light;
		float force = 1f;

		float handBaseY;
		float offset;
		bool isUp;

		IEnumerator handMotion;
		IEnumerator lightMotion;

		private HandCursor(MovieClip asset, bool isUp) {
			this.asset = asset;
			hand = asset.getChildByName("hand") as MovieClip;
			light = asset.getChildByName("light") as MovieClip;
			addChild(asset);

			this.isUp = isUp;
			// isUp picks the hand frame and the sign of the bob. With force 1 the hand swings
			// between handBaseY + 20 and handBaseY; with -1 it swings between handBaseY - 20 and
			// handBaseY.
			if (isUp) {
				hand.gotoAndStop("up");
				force = 1f;
			}
			else {
				hand.gotoAndStop("down");
				force = -1f;
			}
			handBaseY = hand.y;

			handMotion = HandMotion();
			lightMotion = LightMotion();

			visible = false;
		}

		public static HandCursor Create(bool isUp = true) {
			var mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_FIRSTPLAY, "handCursor");
			var view = new HandCursor(mc, isUp);

            var objCam = GameObject.Find("2D Camera Front");
			if (objCam != null) {
				front2D = GameObject.Find("2D Camera Front").GetComponent<MovieClipOverlayCameraBehaviour>();
				view.scaleY = view.scaleX = UniSWFUtils.fluidScale;
				front2D.stage.addChildAt(view, 0);
			}
			else {
				UniSWFUtils.AddToDisplayList(view, true, Layer.OVERLAY);
			}

			return view;
		}

		public void SetOffset(float value) {
			// Negated for a down hand so it matches the sign flip that force applies to the bob.
			this.offset = isUp ? value : -value;
		}

		public IEnumerator Show() {
			return Routine2.Serial(
				Routine2.Func(() => {
					visible = true;
					this.alpha = 0;
				}),
				Routine2.Func(StartMotion),
				Tween.Create(0, 1, 0.2f, 0, Easing.easeInOutExpo).OnUpdate(v => {
					this.alpha = v;
				}).ToRoutine()
			);
		}

		public IEnumerator Remove() {
			return Routine2.Serial(
				Tween.Create(1, 0, 0.2f, 0, Easing.easeInOutExpo).OnUpdate(v => {
					this.alpha = v;
				}).ToRoutine(),
				Routine2.Func(Destroy)
			);
		}

		public void HideHand() {
			hand.visible = false;
		}

		void StartMotion() {
			UnityUtils.StartCoroutine(handMotion);
			UnityUtils.StartCoroutine(lightMotion);
		}

		void StopMotion() {
			UnityUtils.StopCoroutine(handMotion);
			UnityUtils.StopCoroutine(lightMotion);
		}

		IEnumerator HandMotion() {
			var waitForOneSecond = new WaitForSeconds(1f);
			// Each second a new 1-second bob starts. v runs from 2 to 0 and back, so with force 1
			// the hand moves from handBaseY + offset + 20 to handBaseY + offset and returns.
			while (true) {
				UnityUtils.StartCoroutine(
					Routine2.Serial(
						Tween.Create(2, 0, 0.5f, 0, Easing.easeInExpo).OnUpdate(v => {
							hand.y = handBaseY + offset + v * 10f * force;
						}).ToRoutine(),
						Tween.Create(0, 2, 0.5f, 0, Easing.easeOutExpo).OnUpdate(v => {
							hand.y = handBaseY + offset + v * 10f * force;
						}).ToRoutine()
					)
				);
				yield return waitForOneSecond;
			}
		}

		IEnumerator LightMotion() {
			light.alpha = 0;

			var waitForOneSecond = new WaitForSeconds(1f);
			// Each second this starts a pulse: wait 0.6 s, reset the scale, then fade the light
			// out over 0.8 s while it grows to 1.3 over 0.4 s. A pulse lasts 1.4 s, so consecutive
			// pulses overlap.
			while (true) {
				UnityUtils.StartCoroutine(
					Routine2.Serial(
						Routine2.Wait(0.6f),
						Routine2.Func(() => light.scaleX = light.scaleY = 1),
						Routine2.Parallel(
							Tween.Create(1, 0, 0.8f, 0, Easing.easeOutQuad).OnUpdate(v => {
								light.alpha = v;
							}).ToRoutine(),
							Tween.Create(1, 1.3f, 0.4f, 0, Easing.easeOutQuad).OnUpdate(v => {
								light.scaleX = light.scaleY = v;
							}).ToRoutine()
						)
					)
				);
				yield return waitForOneSecond;
			}
		}

		public void Destroy() {
			StopMotion();

			if (front2D != null) {
				front2D.stage.removeChild(this);
			} else {
				UniSWFUtils.RemoveFromDisplayList(this);
			}
		}
	}
}
