/*
 * Plays the failure animation for a skill level-up from the CARD_POWERUP asset: a title and a
 * failed message drop in, then the view leaves. AddChildren hides both clips. StartAnimation drops
 * each from 80 above its resting y with a bounce, the failed clip 0.2 later than the title. After
 * a fixed wait, the view slides down and fades, and its fade completion calls Complete, which
 * fires the callback once.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.text;
using pumpkin.tweener;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	/// <summary>
	/// レベルアップスキル失敗時のアニメーションViewです。
	/// </summary>
	public class PowerUpViewLevelUpSkillFailure : AppDisplayObjectContainer
	{
		/// <summary>
		/// Cleared both by Complete after its single call and by Destroy, so a late fade completion
		/// calls nothing.
		/// </summary>
		private Action mAnimatedCallback;

		private MovieClip mTitle_mc;

		private MovieClip mFailed_mc;

		/// <summary>
		/// 新しく PowerUpViewLevelUpSkillFailure インスタンスを生成、初期化します。
		/// </summary>
		public PowerUpViewLevelUpSkillFailure(Action animatedCallback)
		{
			this.mAnimatedCallback = animatedCallback;
			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			this.mAnimatedCallback = null;
			base.Destroy();
		}

		/// <summary>
		/// アニメーションを開始します。
		/// </summary>
		public void StartAnimation()
		{
			float p1 = 0f;

			float moveTime = 0.5f;

			// The resting y is saved before the clip is lifted 80, so MoveTo bounces it back to
			// exactly where the asset placed it.
			float moveY1 = mTitle_mc.y;
			mTitle_mc.y -= 80f;
			FadeIn(mTitle_mc, 0.1f, p1);
			MoveTo(mTitle_mc, mTitle_mc.x, moveY1, moveTime, p1, false, "easeOutBounce");

			// The 0.2 offset is used as the tween delay for the failed clip, staggering it behind
			// the title.
			p1 += 0.2f;

			float moveY2 = mFailed_mc.y;
			mFailed_mc.y -= 80f;
			FadeIn(mFailed_mc, 0.1f, p1);
			MoveTo(mFailed_mc, mFailed_mc.x, moveY2, moveTime, p1, false, "easeOutBounce");

			const float WAIT_TIME = 2300;

			// The view drifts 50 downward over 0.4 while fading over 0.15. Only the fade's
			// completion triggers the callback.
			Timer.SetTimeout(WAIT_TIME, delegate() {
				MoveTo(this, x, y + 50f, 0.4f, 0f);
				FadeOut(this, 0.15f, 0f).OnComplete(delegate() {
					Complete();
				});
			}, "PowerUpViewLevelUpSkillFailed");
		}

		protected override void Layout()
		{
			base.Layout();

			Rect rect = LayoutUtils.CalculateContentRect(0f, 0f);
			// Same sizing as the success view: a content width of 2048 gives ratio 2 for the
			// asset.
			float ratio = rect.width / 1024f;

			x = LayoutUtils.STAGE_W * 0.5f;
			y = LayoutUtils.STAGE_H * 0.78f;
			Scale(mAsset_mc, ratio);
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_POWERUP, "PowerUpViewLevelUpSkillFailed"));

			mTitle_mc = AsMovieClip(mAsset_mc, "title_mc");
			mFailed_mc = AsMovieClip(mAsset_mc, "failed_mc");

			mTitle_mc.visible = false;
			mFailed_mc.visible = false;
		}

		private void Complete()
		{
			// The null check plus clearing makes repeated calls, or calls after Destroy, harmless.
			if (mAnimatedCallback != null) {
				mAnimatedCallback();
				mAnimatedCallback = null;
			}
		}
	}
}
