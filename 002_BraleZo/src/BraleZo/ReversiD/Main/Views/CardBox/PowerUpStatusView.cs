/*
 * Base class for the power-up status boards. It holds the card model and the text, clip and
 * progress-bar fields that subclasses create. Update turns a preview of the power-up result into
 * text and visibility changes. Subclasses must fill every field before Update or Destroy is
 * called, since neither checks for null.
 */
using pumpkin.display;
using BraleZo.ReversiD.Views;
using System;
using BraleZo.ReversiD.Common;
using UnityEngine;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class PowerUpStatusView : AppDisplayObjectContainer
	{
		protected ImmutableCardModel mCard;
		protected CardThumbnail mThumb_mc;
		protected BitmapText mObtainEXP_txt;
		protected MovieClip mNextLevelEXP_mc;
		protected BitmapText mNextLevelEXP_txt;
		protected BitmapText mNextLevel_txt;
		protected MovieClip mNextLevel_mc;
		protected MovieClip mMaxLevel_mc;
		protected BitmapText mSkillLvUp_txt;
		protected BitmapText mComboSkillLvUp_txt;
		protected BitmapText mRequiredGold_txt;
		protected NextLevelProgressBar mProgressBar_mc;

		public PowerUpStatusView():base(){
		}

		public PowerUpStatusView(MovieClip asset, ImmutableCardModel powerUpCard) : base(asset){
			mCard = powerUpCard;
		}

		public override void Destroy()
		{
			mThumb_mc.Destroy();
			base.Destroy();
		}

		public void ReloadPowerUpCard() {
			mThumb_mc.Reload();
		}

		public void Update(long needGold, long obtainEXP, float expProgressAfter, int levelAfter, long nextLevelEXPAfter, double skillLevelUpRate, double comboSkillLevelUpRate)
		{
			// Two-section format: positive and zero values print as plain digits, and negative
			// values get a leading minus.
			mObtainEXP_txt.Text = obtainEXP.ToString("0;-0");
			mRequiredGold_txt.Text = needGold + string.Empty;
			mNextLevelEXP_txt.Text = nextLevelEXPAfter + string.Empty;

			// The bar receives both the card's current progress and its progress after the
			// power-up.
			mProgressBar_mc.Update ( mCard.EXPProgress, expProgressAfter );

			// A rate of -1 is treated as 0%. Other rates are scaled to percent, rounded and capped
			// at 100, so 0.256 gives "26%" and 1.3 gives "100%".
			if (skillLevelUpRate == -1)
				skillLevelUpRate = 0;
			var rate = Mathf.RoundToInt((float)skillLevelUpRate * 100);
			mSkillLvUp_txt.Text = Math.Min(rate, 100) + "%";

			if (comboSkillLevelUpRate == -1)
				comboSkillLevelUpRate = 0;
			rate = Mathf.RoundToInt ((float)comboSkillLevelUpRate * 100);
			mComboSkillLvUp_txt.Text = Math.Min (rate, 100) + "%";

			// Max level takes precedence over level-up. With Level 10 and MaxLevel 50, a
			// levelAfter of 12 shows the next-level clip reading "12/50", while a levelAfter of 10
			// shows the remaining-EXP clip instead.
			bool isMaxLevel = mCard.MaxLevel <= levelAfter || mCard.MaxLevel <= mCard.Level;
			bool isLevelUp = 0 < (levelAfter - mCard.Level);
			
			if(isMaxLevel){
				mMaxLevel_mc.visible = true;
				mNextLevel_mc.visible = false;
				mNextLevelEXP_mc.visible = false;
			} else {
				mMaxLevel_mc.visible = false;
				if(isLevelUp){
					mNextLevelEXP_mc.visible = false;
					mNextLevel_mc.visible = true;
					mNextLevel_txt.Text = levelAfter + "/" + mCard.MaxLevel;
				} else {
					mNextLevelEXP_mc.visible = true;
					mNextLevel_mc.visible = false;
				}
			}
		}

		protected void AddProgressBar(MovieClip asset)
		{
			// The bar is added to the asset's parent, so the asset must already be inside a
			// container.
			DisplayObjectContainer p = asset.parent;
			mProgressBar_mc = new NextLevelProgressBar(asset);
			p.addChild (mProgressBar_mc);
		}
	}
}
