/*
 * Status panel for the top of the power-up screen, built on an asset clip the caller passes in.
 * The base constructor stores the card first, so this constructor can build everything at once.
 * That includes the name, type icon, EXP, gold and skill texts, thumbnail, progress bar and tribe
 * backdrop, all at fixed coordinates on the asset. The inherited Update then refreshes them, and
 * thumbnail taps are reported to the caller with the long-touch flag.
 */
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class PowerUpStatusViewTop : PowerUpStatusView
	{
		private CharacterNameText mCardName_txt;
		private MovieClip mCardType_mc;
		private Action<bool> mCardSelectedCallback;

		public PowerUpStatusViewTop(MovieClip asset, ImmutableCardModel powerUpCard, Action<bool> cardSelectedCallback) : base(asset, powerUpCard)
		{
			mCardSelectedCallback = cardSelectedCallback;
			// AddChildren runs after the callback is stored, and it relies on mCard having been
			// set by the base constructor.
			AddChildren();
		}
		
		public override void Destroy()
		{
			mCardName_txt.Destroy();
			// Nulling the callback makes a late thumbnail tap after destruction do nothing,
			// because the thumbnail lambda checks for null.
			mCardSelectedCallback = null;
			
			base.Destroy();
		}
		
		private void AddChildren(){
			AddCardName();
			AddCardType();

			AddObtainEXP();
			AddNextLevelEXP ();
			AddSkillLevelUp();
			AddComboSkillLevelUp();
			AddNeedGold ();

			AddCardThumbnail();
		
			AddProgressBar( AsMovieClip(mAsset_mc, "progressBar_mc") );
		

			AddBase ();
		}
		
		private void AddBase()
		{
			MovieClip assetBase = AsMovieClip(mAsset_mc, "base");

			// Unlike on the materials board, an unknown tribe leaves the "base" clip untouched and
			// logs nothing.
			if(mCard.Tribe == Tribe.GOD)
			{
				assetBase.gotoAndStop("god");
			}
			else if(mCard.Tribe == Tribe.DEMON)
			{
				assetBase.gotoAndStop("evil");
			}
			else if(mCard.Tribe == Tribe.DRAGON)
			{
				assetBase.gotoAndStop("dragon");
			}
		}
		
		private void AddCardType(){
			// The icon comes from IconFactory for the card's type and is placed at 744, 25 on the
			// asset.
			mCardType_mc = IconFactory.CardType(mCard.CardType);
			mCardType_mc.x = 744;
			mCardType_mc.y = 25;
			mAsset_mc.addChild( mCardType_mc );
		}

		private void AddCardName()
		{
			// The name text is created and placed only once, and later calls change only its text.
			// Its width is taken from this container's width at the moment it is created.
			if(mCardName_txt == null) {
				mCardName_txt = new CharacterNameText(this.width);
				mAsset_mc.addChild( mCardName_txt );
				mCardName_txt.x = 120;
				mCardName_txt.y = 38;
			}
			mCardName_txt.Text = mCard.Name_JP;
		}
		
		private void AddObtainEXP()
		{
			mObtainEXP_txt = new BitmapText(BitmapTextType.ORANGE, TextAlignment.Right, TextBaseline.TOP);
			// Fonts here are size 38, against 36 on the materials board, with positions laid out
			// for this asset.
			mObtainEXP_txt.FontSize(38, 100);
			mObtainEXP_txt.Text = "0";
			mObtainEXP_txt.x = 920;
			mObtainEXP_txt.y = 135;
			mAsset_mc.addChild( mObtainEXP_txt );
		}
		
		private void AddNextLevelEXP () {
			mNextLevelEXP_mc = AsMovieClip(mAsset_mc, "nextLevelEXP_mc");
			mNextLevelEXP_txt = new BitmapText(BitmapTextType.BROWN_2, TextAlignment.Right, TextBaseline.TOP);
			mNextLevelEXP_txt.FontSize(38, 100);
			mNextLevelEXP_txt.Text = mCard.NextLevelEXP + string.Empty;
			mNextLevelEXP_txt.x = 660;
			mNextLevelEXP_txt.y = 1;
			mNextLevelEXP_mc.addChild( mNextLevelEXP_txt );
			
			mNextLevel_mc = AsMovieClip(mAsset_mc, "nextLevel_mc");
			mNextLevel_txt = new BitmapText(BitmapTextType.RED, TextAlignment.Right, TextBaseline.TOP);
			mNextLevel_txt.FontSize(38, 100);
			// The initial text pairs NextLevelEXP with MaxLevel. Update overwrites it with
			// "levelAfter/MaxLevel" whenever a level-up is shown.
			mNextLevel_txt.Text = mCard.NextLevelEXP + "/" + mCard.MaxLevel;
			mNextLevel_txt.x = 656;
			mNextLevel_txt.y = 0;
			mNextLevel_mc.addChild( mNextLevel_txt );
			// Stops the label clip inside the next-level clip so that it stays on one frame.
			AsMovieClip(mNextLevel_mc, "label_mc").stop();
			
			// Update toggles these three clips so that only one shows at a time.
			mMaxLevel_mc = AsMovieClip(mAsset_mc, "maxLevel_mc");
		}

		private void AddNeedGold(){
			mRequiredGold_txt = new BitmapText(BitmapTextType.GOLD, TextAlignment.Right, TextBaseline.TOP);
			mRequiredGold_txt.FontSize(38, 100);
			mRequiredGold_txt.Text = "0";
			mRequiredGold_txt.x = 920;
			mRequiredGold_txt.y = 333;
			mAsset_mc.addChild( mRequiredGold_txt );
		}
		
		private void AddSkillLevelUp(){
			mSkillLvUp_txt = new BitmapText(BitmapTextType.BROWN_1, TextAlignment.Right, TextBaseline.TOP);
			mSkillLvUp_txt.FontSize(38, 100);
			mSkillLvUp_txt.Text = "0%";
			mSkillLvUp_txt.x = 924;
			mSkillLvUp_txt.y = 250;
			mAsset_mc.addChild( mSkillLvUp_txt );
		}
		
		private void AddComboSkillLevelUp(){
			mComboSkillLvUp_txt = new BitmapText(BitmapTextType.BROWN_1, TextAlignment.Right, TextBaseline.TOP);
			mComboSkillLvUp_txt.FontSize(38, 100);
			mComboSkillLvUp_txt.Text = "0%";
			mComboSkillLvUp_txt.x = 924;
			mComboSkillLvUp_txt.y = 290;
			mAsset_mc.addChild( mComboSkillLvUp_txt );
		}

		private void AddCardThumbnail()
		{
			// Passes the tap's IsLongTouch flag so the caller can tell a long press from a short
			// tap.
			mThumb_mc = CardThumbnail.Create(sender=>{
				if(mCardSelectedCallback != null){
					mCardSelectedCallback( sender.IsLongTouch );
				}
			}, true, false);
			mThumb_mc.Update( mCard, CardSort.GETTIME );
			mAsset_mc.addChild( mThumb_mc );
			mThumb_mc.x = 45;
			mThumb_mc.y = 110;
		}
	}
}
