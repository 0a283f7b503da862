/*
 * A screen-covering overlay that fades in and out. Create builds the clip and adds it, hidden, to
 * the overlay layer. Show returns a routine that fades it in, and Remove fades it out and then
 * takes it off the display list.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using System.Collections;
using UnityEngine;

namespace BraleZo.ReversiD.Tutorial.Views {
    public class BlackRect : DisplayObjectContainer {
        internal MovieClip asset;
        private BlackRect(MovieClip mc) {
			asset = mc;
			addChild(asset);
			visible = false;

			// Makes the clip 40 larger than the screen on each axis and centres it. A 1280-wide
			// screen gives width 1320 and x = (1280 - 1320) / 2 = -20, so no edge shows.
			asset.width = UniSWFUtils.StageRef.screenWidth + 40;
			asset.height = UniSWFUtils.StageRef.screenHeight + 40;
			asset.x = (UniSWFUtils.StageRef.screenWidth - asset.width) / 2f;
			asset.y = (UniSWFUtils.StageRef.screenHeight - asset.height) / 2f;
		}
		public static BlackRect Create() {
			var mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_FIRSTPLAY, "blackRect");

			var view = new BlackRect(mc);
			UniSWFUtils.AddToDisplayList(view, false, Layer.OVERLAY);
			return view;
		}

		public IEnumerator Show(float feedTime = 0.2f) {
			return Routine2.Serial(
				Routine2.Func(() => {
					this.alpha = 0;
					this.visible = true;
				}),
				Tween.Create(0, 1, feedTime, 0, Easing.easeInOutExpo).OnUpdate(v => {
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

		public void Destroy() {
			UniSWFUtils.RemoveFromDisplayList(this);
		}
	}
}
