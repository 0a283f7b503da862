/*
 * Animates a level and EXP bar. The bar fills once for each level gained, from Before to After,
 * raising the level number each time. It then fills to the final EXP percentage, while a separate
 * tween counts the next-level EXP number up from 0. StartAnimation builds both routines and starts
 * them together when the delayed fade-in begins. The level routine then waits 1.5 and calls the
 * completion callback. EXP progress values are percentages, multiplied by 0.01 to get the bar's
 * scaleX. A next-level EXP of zero marks max level, which hides the EXP area and skips the final
 * fill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using pumpkin.display;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;


namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class PowerUpViewLevelUpProgress : AppDisplayObjectContainer
	{
		//	@data
		private long mNextLevelEXP;
		private ImmutableBeforeAfterModel<float> mEXPProgress;					//	EXP progress rate
		private ImmutableBeforeAfterModel<int> mLevel;	
		/// <summary>
		/// Routines are kept so Destroy can stop them if they are still running.
		/// </summary>
		private Routine mLevelProgressTween;
		private Routine mExpTween;
		
		//	@view
		private BitmapFontDisplay mLevelValue_mc;
		private BitmapFontDisplay mEXPProgressValue_mc;
		private MovieClip mProgressBar_mc;
		private MovieClip mExpProgressBar_mc;								//	次レベルまで - のEXP
		
		
		public PowerUpViewLevelUpProgress(MovieClip asset, ImmutableBeforeAfterModel<int> level, ImmutableBeforeAfterModel<float> expProgress, long nextLevelEXP) 
			: base(asset)
		{
			mLevel = level;
			mNextLevelEXP = nextLevelEXP;
			mEXPProgress = expProgress;

			AddChildren();
			
			// Hidden until the fade-in in StartAnimation.
			visible = false;
		}
		
		public override void Destroy()
		{
			//	@destructor
			if (mLevelProgressTween != null)
			{
				mLevelProgressTween.Stop();
				mLevelProgressTween = null;
			}
			if (mExpTween != null)
			{
				mExpTween.Stop();
				mExpTween = null;
			}
			
			// Also removes any tweens still targeting this view, such as the fade-in.
			RemoveTweens(this);
			
			base.Destroy();
		}

		public void StartAnimation(float delay, Action completeCallback)
		{
			float duration = 0.6f;
			mExpTween = CreateExpTween(duration);
			mLevelProgressTween = CreateLevelProgressBarTween(duration);
			// Completion follows the level routine, not the 0.6 EXP count-up: after all bar fills
			// it waits 1.5 and then calls back.
			mLevelProgressTween.Add(Routine.Wait(1.5f));
			mLevelProgressTween.Add(Routine.Func(() => {
				if (completeCallback != null)
				{
					completeCallback();
				}
			}));
			
			// Both routines start when the fade-in starts, so the delay applies to them as well.
			FadeIn(this, 0.1f, delay).OnStart(() => {
				//	Start animation
				UnityUtils.StartCoroutine(mLevelProgressTween);
				UnityUtils.StartCoroutine(mExpTween);
			});
		}

		
		//	----------------------------------------
		private Routine CreateExpTween(float time)
		{
			var tween = Tween.Create(0f, 1f, time, 0f, Easing.linear).OnUpdate((v) => {
				// Counts from 0 up to mNextLevelEXP. For example, 1200 at v = 0.5 shows "600".
				mEXPProgressValue_mc.String = Mathf.RoundToInt(mNextLevelEXP * v) + string.Empty;
			});
			return Routine.Tween(tween);
		}
		
		private Routine CreateLevelProgressBarTween(float time)
		{
			//	Tweenの初期化
			int currentLevel = mLevel.Before;
			mLevelValue_mc.String = currentLevel + string.Empty;
			// The resting y, so each level-up can drop the number by 25 and slide it back here.
			var levelUpY = mLevelValue_mc.y;
			
			var tweens = new Queue<IEnumerator>();
			
			TweenRoutine tween = null;
			int firstLevelAfterTween = mLevel.Before + 1;
			// One fill per level gained. When After is not above Before, no fill is queued.
			for (int i = firstLevelAfterTween; i <= mLevel.After; ++i)
			{
				float beginRate = 0f;
				float endRate = 1f;
				float duration = time;
				if (i == firstLevelAfterTween)
				{
					// The first fill resumes from the old percentage and is shortened to match.
					// For example, Before = 40 with time 0.6 starts at 0.4 and lasts 0.36.
					beginRate = mEXPProgress.Before * 0.01f;
					duration = time * ((100f - mEXPProgress.Before) * 0.01f);
				}
				tween = Routine.Tween(Tween.Create(beginRate, endRate, duration, 0f, Easing.easeInOutExpo).OnUpdate((v) => {
					mProgressBar_mc.scaleX = v;
				}).OnComplete(() => {
					// Level Up
					currentLevel++;
					mLevelValue_mc.String = currentLevel + string.Empty;
					// The number drops 25 and then eases back up to levelUpY over 0.3.
					mLevelValue_mc.y += 25;
					FadeIn(mLevelValue_mc, 0.1f, 0f);
					MoveTo(mLevelValue_mc, mLevelValue_mc.x, levelUpY, 0.3f, 0f, false, "easeOutExpo");
				}).OnStart(() => {
					// Reset exp progress bar
					mExpProgressBar_mc.scaleX = 1f;
					AudioManager.PlayAudioEvent("sfx_sys040");
				}));
				
	
				tweens.Enqueue(tween);
			}
			
			//	EXP progress の最終調整
			if (!IsMaxLevel)
			{
				// The final fill is scaled to the remaining percentage. For example, After = 25
				// with time 0.6 lasts 0.15, after a 0.1 delay, and moves scaleX from 0 to 0.25.
				time *= mEXPProgress.After * 0.01f;
				tween = Routine.Tween(Tween.Create(0f, 1f, time, 0.1f, Easing.linear).OnUpdate((v) => {
					mProgressBar_mc.scaleX = mEXPProgress.After * v * 0.01f;
				}).OnStart(() =>{
					// The EXP bar jumps to the final fraction as this fill begins.
					mExpProgressBar_mc.scaleX = mEXPProgress.After * 0.01f;
					AudioManager.PlayAudioEvent("sfx_sys040");
				}));
				tweens.Enqueue(tween);
			}
			
			// Runs the queued fills one after another.
			return Routine.Serial(tweens);
		}
		
		private void AddChildren()
		{
			AddLevelValue();
			mProgressBar_mc = AsMovieClip(mAsset_mc, "bar_mc");
			mExpProgressBar_mc = AsMovieClip(mAsset_mc, "expBar_mc");
			AddEXPProgressValue();
		}
		
		//	レベル値を追加
		private void AddLevelValue()
		{
			var level_mc = AsMovieClip(mAsset_mc, "level_mc");
			mLevelValue_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.GOLD164, Align.LEFT, 1f);
			Scale(mLevelValue_mc, 0.5f);
			mLevelValue_mc.x = level_mc.width + 5f;
			mLevelValue_mc.y = level_mc.height - 72f;
			
			level_mc.addChild(mLevelValue_mc);
		}
		
		//	次のレベルに必要なEXPを追加
		private void AddEXPProgressValue()
		{
			var exp_mc = AsMovieClip(mAsset_mc, "exp_mc");
			var label_mc = AsMovieClip(exp_mc, "label_mc");
			
			//	最大レベルの場合はEXP領域非表示
			exp_mc.visible = !IsMaxLevel;
			
			//	必要値
			mEXPProgressValue_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.RED164, Align.RIGHT, 1f);
			mEXPProgressValue_mc.y = exp_mc.height - 75;
			Scale(mEXPProgressValue_mc, 0.5f);
			exp_mc.addChild(mEXPProgressValue_mc);
			
			//	レベルラベルの位置
			mEXPProgressValue_mc.String = mNextLevelEXP + string.Empty;
			// The full value is set briefly to measure its width, so the label sits 10 to its
			// left. The text is then cleared so the count-up starts blank.
			label_mc.x = -mEXPProgressValue_mc.width - 10;
			mEXPProgressValue_mc.String = string.Empty;
		}

		private bool IsMaxLevel
		{
			get
			{
				// Zero required EXP is taken to mean max level.
				return mNextLevelEXP == 0;
			}
		}
	}
}
