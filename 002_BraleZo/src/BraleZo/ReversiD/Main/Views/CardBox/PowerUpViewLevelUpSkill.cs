/*
 * Builds the level-up animation for a skill from the CARD_POWERUP asset: a title followed by a row
 * showing the old and new level numbers. The constructor stores the levels, the combo flag and the
 * callback, then builds the clips hidden at scale 5 and positions the view. StartAnimation plays
 * the title, then the row, and after a fixed wait shrinks everything away and fires the callback
 * once. Destroy clears the callback so a pending exit animation has nothing to call.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.text;
using pumpkin.tweener;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	/// <summary>
	/// レベルアップスキル時のアニメーションViewです。
	/// </summary>
	public class PowerUpViewLevelUpSkill : AppDisplayObjectContainer
	{
		/// <summary>
		/// Old and new skill levels, each drawn as a number next to the before_mc or after_mc
		/// label.
		/// </summary>
		private ImmutableBeforeAfterModel<int> mLevel;

		private bool mIsCompoSkill;

		/// <summary>
		/// Runs after the exit tween completes and is nulled right after its call, so it fires at
		/// most once.
		/// </summary>
		private Action mAnimatedCallback;

		private MovieClip mTitle_mc;

		private MovieClip mBeforeAfter_mc;

		/// <summary>
		/// 新しく PowerUpViewLevelUpSkill インスタンスを生成、初期化します。
		/// </summary>
		public PowerUpViewLevelUpSkill(ImmutableBeforeAfterModel<int> level, bool isComboSkill, Action animatedCallback)
		{
			this.mLevel = level;
			this.mIsCompoSkill = isComboSkill;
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
			AudioManager.PlayAudioEvent("sfx_sys041");

			// The title goes first. Only when its scale from 5 down to 1 completes does the
			// before/after row start the same fade and scale, so the two pop in one after the
			// other.
			FadeIn(mTitle_mc, 0.1f, 0f);
			ScaleTo(mTitle_mc, 1f, 0.25f, 0f, false, "easeOutExpo").OnComplete(delegate() {
				FadeIn(mBeforeAfter_mc, 0.1f, 0f);
				ScaleTo(mBeforeAfter_mc, 1f, 0.25f, 0f, false, "easeOutExpo");
			});

			const float WAIT_TIME = 1800;

			// This exit timer runs independently of the entry tweens. After WAIT_TIME the whole
			// view fades while the asset shrinks to scale 0.
			Timer.SetTimeout(WAIT_TIME, delegate() {
				FadeOut(this, 0.15f, 0f);
				ScaleTo(mAsset_mc, 0f, 0.25f, 0f, false, "easeInOutExpo").OnComplete(delegate() {
					if (mAnimatedCallback != null) {
						mAnimatedCallback();
						mAnimatedCallback = null;
					}
				});
			}, "PowerUpViewLevelUpSkill");
		}

		protected override void Layout()
		{
			base.Layout();

			Rect rect = LayoutUtils.CalculateContentRect(0f, 0f);
			// The asset is sized relative to a 1024-wide content rect. For example, a rect width
			// of 1536 gives ratio 1.5, and a width of 768 gives 0.75.
			float ratio = rect.width / 1024f;

			x = LayoutUtils.STAGE_W * 0.5f;
			y = LayoutUtils.STAGE_H * 0.78f;
			Scale(mAsset_mc, ratio);
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_POWERUP, "PowerUpViewLevelUpSkill"));

			mTitle_mc = AsMovieClip(mAsset_mc, "title_mc");
			// The title clip shows frame 2 for a combo skill and frame 1 otherwise. The
			// before/after row then sits lower (y 210 instead of 150).
			mTitle_mc.gotoAndStop(mIsCompoSkill ? 2 : 1);

			mBeforeAfter_mc = AsMovieClip(mAsset_mc, "beforeAfter_mc");
			mBeforeAfter_mc.y = mIsCompoSkill ? 210 : 150;

			AddLevel(AsMovieClip(mBeforeAfter_mc, "before_mc"), mLevel.Before, true);
			AddLevel(AsMovieClip(mBeforeAfter_mc, "after_mc"), mLevel.After, false);

			// This is the starting state for StartAnimation: both clips are hidden and enlarged
			// 5×, ready to fade in and scale down to 1.
			mTitle_mc.visible = false;
			mBeforeAfter_mc.visible = false;

			Scale(mTitle_mc, 5f);
			Scale(mBeforeAfter_mc, 5f);
		}

		private void AddLevel(MovieClip level_mc, int level, bool isBefore)
		{
			BitmapFontDisplay levelValue_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.RED164, Align.LEFT);
			levelValue_txt.String = level + string.Empty;
			Scale(levelValue_txt, 0.6f);
			// The number is placed 10 to the right of the label clip's width and 85 above its
			// bottom edge, at 0.6 scale.
			levelValue_txt.x = level_mc.width + 10;
			levelValue_txt.y = level_mc.height - 85;
			level_mc.addChild(levelValue_txt);

			const float Interval = 80f;
			// level_mc.width is read after the number is added, so it includes the digits. The
			// before label ends 80 left of the view's origin, and the after label starts 80 to the
			// right.
			if (isBefore) {
				level_mc.x = -level_mc.width - Interval;
			} else {
				level_mc.x = Interval;
			}
		}
	}
}
