/*
 * Plays an entrance-and-exit animation over a background view. The view is tinted dark and tweened
 * back to white while the asset's pieces drop in one by one. The whole asset then fades and sinks
 * before completion runs.
 */
using System;
using pumpkin.display;
using pumpkin.tweener;
using UnityEngine;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
	public class ClassDownView : AppDisplayObjectContainer
	{

		public ClassDownView()
		{
			base.addChild(new BackgroundView(0.6f));

			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE, "ClassDownView"));
			Scale(mAsset_mc, LayoutUtils.MAX_SCALE);
			mAsset_mc.x = LayoutUtils.STAGE_W * 0.48f;
			mAsset_mc.y = LayoutUtils.STAGE_H * 0.5f;
		}

		public void StartAnimation(Action completion)
		{
			AudioManager.PlayAudioEvent("sfx_sys056_s");

			colorTransform = ColorUtils.HexToColor(0x666666);
			ColorTo(this, Color.white, 0.6f, 0.5f);

			var childrenLength = mAsset_mc.numChildren;
			// Pieces are looked up as c_1_mc to c_N_mc, where N is the child count. Start delays
			// step by 0.08s from 0.5s, so the third piece starts at 0.66s.
			for(var index = 1; index <= childrenLength; ++index) {
				var target_mc = AsMovieClip(mAsset_mc, "c_" + index + "_mc");
				var delay = (index - 1) * 0.08f + 0.5f;

				target_mc.visible = false;
				target_mc.scaleX = 1.1f;
				target_mc.scaleY = 1.5f;

				FadeIn(target_mc, 0.1f, delay, false, "linear");
				// The target position is read before the clip is raised 150 units, so the clip
				// tweens back down to its original place.
				TweenerObj tweenerObj = MoveTo(target_mc, target_mc.x, target_mc.y, 0.4f, delay);
				ScaleTo(target_mc, 1, 0.4f, delay);
				target_mc.y -= 150;

				// Only the last piece's move triggers the exit, so with no children completion
				// never runs.
				if (index == childrenLength) {
					tweenerObj.OnComplete(delegate() {
						FadeOut(mAsset_mc, 0.6f, 0f, false, "linear");
						MoveTo(mAsset_mc, mAsset_mc.x, mAsset_mc.y + 50, 0.8f).OnComplete(delegate() {
							completion.Invoke();
						});
					});
				}
			}
		}
	}
}
