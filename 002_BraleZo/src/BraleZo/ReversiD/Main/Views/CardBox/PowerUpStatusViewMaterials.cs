/*
 * Status board for the power-up materials screen. The constructor loads the
 * "PowerUpMaterialsViewStatus" clip and wires its complete and clear buttons. The card-dependent
 * parts (tribe backdrop, EXP, gold and skill texts, progress bar and thumbnail) are built only
 * when InitCardStatusBoard supplies the card, and most of them are placed inside "board_mc" at
 * fixed coordinates. InitCardStatusBoard must therefore run before Update, ActualHeight,
 * ReloadPowerUpCard or Destroy, because all of these use the thumbnail or the texts it creates.
 */
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;
using UnityEngine;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class PowerUpStatusViewMaterials : PowerUpStatusView
	{
		private UIShiftDownButton mCompleteButton;
		private UIShiftDownButton mClearButton;
		
		private MovieClip mBoard_mc;
		
		public PowerUpStatusViewMaterials (Action completeCallback, Action clearCallback)
		{
			this.AddChildren( completeCallback, clearCallback );
			Layout ();
		}
		
		public override void Destroy() 
		{
			mCompleteButton.Destroy();
			mClearButton.Destroy();
			
			base.Destroy();
		}
		
		public void InitCardStatusBoard (BraleZo.ReversiD.Models.ImmutableCardModel card, Action selectPowerUpCardCallback)
		{
			mCard = card;
			// mCard is set first because AddBase and AddNextLevelEXP read it while the board is
			// built.
			InitBoard( selectPowerUpCardCallback );
		}

		/// <summary>
		/// The thumbnail is hidden while measuring because it sits at y = -50, above the board. The
		/// height therefore covers only the board, and the thumbnail is shown again before
		/// returning.
		/// </summary>
		public float ActualHeight{
			get{
				mThumb_mc.visible = false;
				float h = this.height;
				mThumb_mc.visible = true;
				return h;
			}
		}
		
		private void AddChildren(Action completeCallback, Action clearCallback)
		{
			AddAsset (LinkageSWF.CreateMovieClip (LinkageSWF.CARD_POWERUP, "PowerUpMaterialsViewStatus"));
			// The board reference is taken here so that InitBoard can later attach its widgets to
			// it.
			mBoard_mc = AsMovieClip(mAsset_mc, "board_mc");
			
			AddCompleteButton(completeCallback);
			AddClearButton(clearCallback);
		}
		
		private void AddCardThumbnail(Action selectPowerUpCardCallback){
			// The sender is dropped, so any tap on the thumbnail runs the select action. It is
			// placed at 49, -50 and scaled to 0.74, which makes it overhang the top of the board.
			mThumb_mc = CardThumbnail.Create(sender => selectPowerUpCardCallback(), true, false);
			mThumb_mc.Update( mCard, CardSort.GETTIME );
			mThumb_mc.x = 49;
			mThumb_mc.y = -50;
			Scale(mThumb_mc, .74f);
			mBoard_mc.addChild( mThumb_mc );
		}
		
		private void InitBoard(Action selectPowerUpCardCallback)
		{
			AddBase();
			AddObtainEXP ();
			AddNextLevelEXP ();
			AddNeedGold ();
			AddSkillLevelUp ();
			AddComboSkillLevelUp ();
			// The progress bar wraps the board's own "progressBar_mc" clip and is added back to
			// that clip's parent.
			AddProgressBar( AsMovieClip(mBoard_mc, "progressBar_mc") );
			AddCardThumbnail( selectPowerUpCardCallback );
		}
		
		private void AddBase()
		{
			MovieClip assetBase = AsMovieClip(mBoard_mc, "base") ;
			// Each known tribe selects a frame of the "base" clip. Any other tribe logs an error
			// and leaves the clip on its current frame.
			switch(mCard.Tribe)
			{
			case Tribe.GOD:
				assetBase.gotoAndStop("god");
				break;
				
			case Tribe.DEMON:
				assetBase.gotoAndStop("evil");
				break;
				
			case Tribe.DRAGON:
				assetBase.gotoAndStop("dragon");
				break;
				
			default:
				Debug.LogError("Invalid tribe.");
				break;
			}
		}
		
		private void AddObtainEXP()
		{
			mObtainEXP_txt = new BitmapText(BitmapTextType.ORANGE, TextAlignment.Right, TextBaseline.TOP);
			mObtainEXP_txt.FontSize(36, 100);
			mBoard_mc.addChild( mObtainEXP_txt );
			mObtainEXP_txt.x = 660;
			mObtainEXP_txt.y = -40;
			// Placeholder texts such as "0" and "0%" show until the first Update.
			mObtainEXP_txt.Text = "0";
		}
		
		private void AddNextLevelEXP()
		{
			mNextLevelEXP_mc = AsMovieClip(mBoard_mc, "nextLevelEXP_mc");
			mNextLevelEXP_txt = new BitmapText(BitmapTextType.BROWN_2, TextAlignment.Right, TextBaseline.TOP);
			mNextLevelEXP_txt.FontSize(36, 100);
			mNextLevelEXP_txt.x = 450;
			mNextLevelEXP_txt.y = 1;
			mNextLevelEXP_mc.addChild( mNextLevelEXP_txt );
			// Starts with the card's current EXP to the next level. Update later replaces it with
			// the value after the power-up.
			mNextLevelEXP_txt.Text = mCard.NextLevelEXP + string.Empty;
			
			mNextLevel_mc = AsMovieClip(mBoard_mc, "nextLevel_mc");
			mNextLevel_txt = new BitmapText(BitmapTextType.RED, TextAlignment.Right, TextBaseline.TOP);
			mNextLevel_txt.FontSize(36, 100);
			mNextLevel_txt.x = 450;
			mNextLevel_txt.y = 5;
			mNextLevel_mc.addChild( mNextLevel_txt );
			
			// Update switches these three clips so that only one of max level, next level or
			// remaining EXP is visible.
			mMaxLevel_mc = AsMovieClip(mBoard_mc, "maxLevel_mc");
		}
		
		private void AddNeedGold()
		{
			mRequiredGold_txt = new BitmapText(BitmapTextType.GOLD, TextAlignment.Right, TextBaseline.TOP);
			mRequiredGold_txt.FontSize(36, 100);
			mBoard_mc.addChild( mRequiredGold_txt );
			mRequiredGold_txt.x = 660;
			mRequiredGold_txt.y = 130;
			mRequiredGold_txt.Text = "0";
		}
		
		private void AddSkillLevelUp()
		{
			mSkillLvUp_txt = new BitmapText(BitmapTextType.BROWN_1, TextAlignment.Right, TextBaseline.TOP);
			mSkillLvUp_txt.FontSize(36, 100);
			mSkillLvUp_txt.Text = "0%";
			mSkillLvUp_txt.x = 663;
			mSkillLvUp_txt.y = 52;
			mBoard_mc.addChild( mSkillLvUp_txt );
		}
		
		private void AddComboSkillLevelUp()
		{
			mComboSkillLvUp_txt = new BitmapText(BitmapTextType.BROWN_1, TextAlignment.Right, TextBaseline.TOP);
			mComboSkillLvUp_txt.FontSize(36, 100);
			mComboSkillLvUp_txt.Text = "0%";
			mComboSkillLvUp_txt.x = 663;
			mComboSkillLvUp_txt.y = 90;
			mBoard_mc.addChild( mComboSkillLvUp_txt );
		}
		
		private void AddCompleteButton(Action callback)
		{
			// The buttons live on the outer asset, not on the board, so they exist before any card
			// is given.
			MovieClip btnAsset = AsMovieClip(mAsset_mc, "complete_btn");
			mCompleteButton = new UIShiftDownButton(btnAsset, sender => callback(), null);
		}
		
		private void AddClearButton(Action callback)
		{
			MovieClip btnAsset = AsMovieClip(mAsset_mc, "clear_btn");
			mClearButton = new UIShiftDownButton(btnAsset, sender => callback(), null);
		}
	}
}
