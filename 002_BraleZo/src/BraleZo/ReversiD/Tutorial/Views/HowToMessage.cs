/*
 * A tutorial message shown on the "_bitmap/" frame named by messageID and added, hidden, to the
 * stage layer through Overlay2DCamera. Show plays a sound, fades the message in over 0.2 s and
 * slides it to y 0 over 0.6 s. AddPointer can attach a hand cursor whose hand is hidden, and
 * Destroy removes both the message and that pointer.
 */
using UnityEngine;
using System.Collections;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using pumpkin.events;

namespace BraleZo.ReversiD.Tutorial.Views
{
	public class HowToMessage : DisplayObjectContainer
	{
		internal MovieClip asset;
		HandCursor pointer;

		private HowToMessage(MovieClip mc, string messageID) {
			asset = mc;
			asset.gotoAndStop("_bitmap/" + messageID);
			addChild(asset);
			visible = false;
		}

		public static HowToMessage Create(string messageID) {
			var mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_FIRSTPLAY, "message");

			var view = new HowToMessage(mc, messageID);
			Overlay2DCamera.AddToDisplayList(view, true, Layer.STAGE);
			return view;
		}

		public IEnumerator Show() {
			return Routine2.Serial(
				Routine2.Func(() => {
					this.visible = true;
					this.alpha = 0;

					asset.y = -20;
				}),
				Routine2.Parallel(
					Routine2.Func(() => {
						AudioManager.PlayAudioEvent("sfx_sys006");
					}),
					Tween.Create(0, 1, 0.2f, 0, Easing.easeInOutExpo).OnUpdate(v => {
						this.alpha = v;
					}).ToRoutine(),
					Tween.Create(0, 1, 0.6f, 0, Easing.easeOutQuad).OnUpdate(v => {
						// -20 * (1 - v) moves the clip from y -20 at v = 0 to y 0 at v = 1.
						asset.y = -20 * (1 - v);
					}).ToRoutine()
				)
			);
		}

		public void AddPointer(Vector2 pointerOffset) {
			var pointerContainer = new DisplayObjectContainer();
			pointer = HandCursor.Create();
			pointer.HideHand();
			pointerContainer.addChild(pointer);
			addChild(pointerContainer);

			var bounds = asset.getBounds(this);
			// Places the pointer near the bottom-right of the message bounds, plus the caller's
			// offset. For example, bounds x 0 and width 300 with a zero offset give x 280.
			pointerContainer.x = bounds.x + bounds.width - 20 + pointerOffset.x;
			pointerContainer.y = bounds.y + bounds.height - 62 + pointerOffset.y;
			pointer.scaleX = pointer.scaleY = 1;
			pointerContainer.scaleX = pointerContainer.scaleY = 0.4f;
			
			UnityUtils.StartCoroutine(pointer.Show());
		}

		public IEnumerator Remove() {
			return Routine2.Serial(
				Tween.Create(1, 0, 0.2f, 0, Easing.easeInOutExpo).OnUpdate(v => {
					this.alpha = v;
				}).ToRoutine(),
				Routine2.Func(Destroy)
			);
		}

		public void Destroy() {
			UniSWFUtils.RemoveFromDisplayList(this);

			// Destroying the pointer also stops its looping motion coroutines.
			if (pointer != null) {
				pointer.Destroy();
			}
		}
	}
}
