/*
 * Shows the level and EXP result after a power-up. It holds a title clip and a
 * PowerUpViewLevelUpProgress module built from the before/after level, the EXP progress and the
 * next-level EXP. Animation waits for an explicit StartAnimation call. That call pops the title
 * only if the level rose, runs the progress animation, and when the progress finishes fades and
 * shrinks the whole view before firing the callback once. Destroy clears the callback and destroys
 * the progress module.
 */
using System;
using UnityEngine;
using pumpkin.display;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;


namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class PowerUpViewLevelUp : AppDisplayObjectContainer
	{
		private ImmutableBeforeAfterModel<float> mEXPProgress;					//	EXP progress rate
		private ImmutableBeforeAfterModel<int> mLevel;							//	Current Level
		/// <summary>
		/// Zero is treated as max level by the progress module.
		/// </summary>
		private long mNextLevelEXP;												//	Next level exp
	
		private Action mAnimatedCallback;
		
		private MovieClip mTitle_mc;
		private PowerUpViewLevelUpProgress mProgress_mc;
		
		
		public PowerUpViewLevelUp(ImmutableBeforeAfterModel<int> level, ImmutableBeforeAfterModel<float> expProgress, long nextLevelEXP, Action animatedCallback)
		{
			mLevel = level;
			mNextLevelEXP = nextLevelEXP;
			mEXPProgress = expProgress;
			mAnimatedCallback = animatedCallback;
			
			AddChildren();
			
			Layout();
		}
		
		public override void Destroy()
		{
			mAnimatedCallback = null;
			
			//	@destructor
			mProgress_mc.Destroy();
			
			base.Destroy();
		}

		public void StartAnimation()
		{
			//	@view
			FadeIn(this, 0.2f);
			
			// For example, going from level 10 to 12 shows the title; 10 to 10 leaves it hidden.
			if (mLevel.After > mLevel.Before)
			{
				AnimateLevelUp();
			}
			
			//	@animation
			float delay = 0.3f;
			// The exit animation is chained to the progress module's completion.
			mProgress_mc.StartAnimation(delay, () => {
				FadeOut(this, 0.15f);
				ScaleTo(this, 0f, 0.3f, 0f, false, "easeInOutExpo").OnComplete(() => {
					// The null check keeps the callback to one call, and to none after Destroy has
					// cleared it.
					if (mAnimatedCallback != null)
					{
						mAnimatedCallback();
						mAnimatedCallback = null;
					}
				});
			});
		}

		
		//	----------------------------------------
		protected override void Layout()
		{
			base.Layout();
			
			var rect = LayoutUtils.CalculateContentRect(0f, 0f);
			// For example, a content width of 768 gives a scale of 0.75. Only mAsset_mc is scaled,
			// so the exit ScaleTo on this view works from scale 1.
			var scale = rect.width / 1024;	//	スマホ縦持ち時に横幅に合わせて小さくするため
		
			x = LayoutUtils.STAGE_W * 0.5f;
			y = LayoutUtils.STAGE_H * 0.78f;
			Scale(mAsset_mc, scale);
		}
		
		//	----------------------------------------
		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_POWERUP, "PowerUpViewLevelUp"));
			mTitle_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "title_mc");
			mTitle_mc.visible = false;
			AddProgress();
		}
		
		//	プログレスモジュールセットアップ
		private void AddProgress()
		{
			var asset = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "progress_mc");
			mProgress_mc = new PowerUpViewLevelUpProgress(asset, mLevel, mEXPProgress, mNextLevelEXP);
			mAsset_mc.addChild(mProgress_mc);
		}
		
		private void AnimateLevelUp()
		{
			mTitle_mc.visible = true;
			// The title pops from 2x down to 1x over 0.3.
			Scale(mTitle_mc, 2f);
			ScaleTo(mTitle_mc, 1f, 0.3f, 0f, false, "easeOutExpo");
		}
	}
}
