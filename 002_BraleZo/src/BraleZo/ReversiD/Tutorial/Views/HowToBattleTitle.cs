/*
 * A tutorial title shown on frame titleNum and added, hidden, to the overlay layer. Show plays a
 * sound and fades the title in while it slides up, and Remove slides it back, fades it out and
 * detaches it.
 */
using UnityEngine;
using System.Collections;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Tutorial.Views
{
	public class HowToBattleTitle : DisplayObjectContainer
	{
		internal MovieClip asset;
		private HowToBattleTitle(MovieClip mc, int titleNum) {
			asset = mc;
			asset.gotoAndStop(titleNum);
			addChild(asset);
			visible = false;
		}

		public static HowToBattleTitle Create(int titleNum) {
			var mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_FIRSTPLAY, "title");

			var view = new HowToBattleTitle(mc, titleNum);
			UniSWFUtils.AddToDisplayList(view, true, Layer.OVERLAY);
			return view;
		}

		public IEnumerator Show() {
			return Routine2.Serial(
				Routine2.Func(() => {
					this.visible = true;
					this.alpha = 0;

					asset.y = 15;
					AudioManager.PlayAudioEvent("sfx_sys005");
				}),
				Routine2.Parallel(
					Tween.Create(0, 1, 0.2f, 0, Easing.easeInOutExpo).OnUpdate(v => {
						this.alpha = v;
						// Slides the clip from y 15 to 0 as it fades in; at v = 0.5, y is 7.5.
						asset.y = 15 - 15 * v;
					}).ToRoutine()
				)
			);
		}

		public IEnumerator Remove() {
			return Routine2.Serial(
				Tween.Create(1, 0, 0.2f, 0, Easing.easeInOutExpo).OnUpdate(v => {
					this.alpha = v;
					// Here v runs from 1 to 0, so y moves back from 0 to 15 while the title fades
					// out.
					asset.y = 15 + 15 * - v;
				}).ToRoutine(),
				Routine2.Func(Destroy)
			);
		}

		public void Destroy() {
			UniSWFUtils.RemoveFromDisplayList(this);
		}
	}
}
