/*
 * A preparation caption shown on frame textNum, centred on the screen and added, hidden, to the
 * overlay layer. Show plays a sound while fading the caption in over 0.4 s, and Remove fades it
 * out over 0.4 s before detaching it from the display list.
 */
using UnityEngine;
using System.Collections;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Tutorial.Views
{
	public class PreparationText : DisplayObjectContainer
	{
		internal MovieClip asset;

		private PreparationText(MovieClip mc, int textNum) {
			asset = mc;
			addChild(asset);
			asset.gotoAndStop(textNum);
			visible = false;

			// Centres the container's origin on the screen, so the clip's own registration point
			// decides the exact placement; a 1280 × 720 screen gives (640, 360).
			x = UniSWFUtils.StageRef.screenWidth / 2;
			y = UniSWFUtils.StageRef.screenHeight / 2;
		}

		public static PreparationText Create(int textNum) {
			var mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_FIRSTPLAY, "preparationText");

			var view = new PreparationText(mc, textNum);
			UniSWFUtils.AddToDisplayList(view, true, Layer.OVERLAY);

			return view;
		}

		public IEnumerator Show() {
			return Routine2.Serial(
				Routine2.Func(() => {
					this.alpha = 0;
					this.visible = true;
				}),
				Routine2.Parallel(
					Routine2.Func(() => {
						AudioManager.PlayAudioEvent("sfx_sys048");
					}),
					Tween.Create(0, 1, 0.4f, 0, Easing.easeInOutExpo).OnUpdate(v => {
						this.alpha = v;
					}).ToRoutine()
				)
			);
		}

		public IEnumerator Remove() {
			return Routine2.Serial(
				Tween.Create(1, 0, 0.4f, 0, Easing.easeInOutExpo).OnUpdate(v => {
					this.alpha = v;
				}).ToRoutine(),
				Routine2.Func(Destroy)
			);
		}

		public void Destroy() {
			UniSWFUtils.RemoveFromDisplayList(this);
		}
	}
}
