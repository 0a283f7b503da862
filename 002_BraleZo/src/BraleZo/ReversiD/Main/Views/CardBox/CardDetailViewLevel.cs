/*
 * Shows a card's level as a large current-level number followed by "/max". When the current level
 * has reached the maximum, the current number is hidden and a max-level icon is shown. In max
 * display mode the card's MaxLevel is used as the current level, so the icon always shows, on its
 * second frame.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class CardDetailViewLevel : AppDisplayObjectContainer
	{
		public const string DELIMITER = "/";

		private MovieClip mMaxLevelIcon_mc;
		private BitmapFontDisplay mMaxLevel_txt;
		private BitmapFontDisplay mCurrentLevel_txt;

		public CardDetailViewLevel(MovieClip asset) : base(asset)
		{
			AddChildren();
			Layout();
		}
		public override void Destroy()
		{
			base.Destroy();
		}

		public void UpdateCard(ImmutableCardModel card, bool isMaxDisplay)
		{
			// In max display mode both levels are MaxLevel, so Update always takes its max branch.
			Update(!isMaxDisplay ? card.Level : card.MaxLevel, card.MaxLevel, isMaxDisplay);
		}

		private void AddChildren()
		{
			mMaxLevelIcon_mc = AsMovieClip(mAsset_mc, "maxLevel_mc");
			AddMaxLevelText();
			AddCurrentLevelText();
		}

		private void Update(int currentLevel, int maxLevel, bool isMaxMode)
		{
			mMaxLevel_txt.String = DELIMITER + maxLevel;
			// For example, current 30 and max 50 give "/50", a hidden icon and "30". Current 50
			// and max 50 show the icon and hide the number.
			mMaxLevelIcon_mc.visible = (currentLevel >= maxLevel);
			mMaxLevelIcon_mc.gotoAndStop(!isMaxMode ? 1 : 2);
			mCurrentLevel_txt.visible = (maxLevel > currentLevel);
			// The current-level text is only rewritten while it is visible.
			if (maxLevel > currentLevel) { mCurrentLevel_txt.String = currentLevel.ToString(); }
		}

		private void AddMaxLevelText()
		{
			mMaxLevel_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.LEFT);
			mMaxLevel_txt.Size = 32f;
			mMaxLevel_txt.x = 90f;
			mMaxLevel_txt.y = 12f;
			mAsset_mc.addChild(mMaxLevel_txt);
		}

		private void AddCurrentLevelText()
		{
			mCurrentLevel_txt = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.RIGHT);
			mCurrentLevel_txt.Size = 48f;
			// Right-aligned just left of the "/max" text, so the two numbers read as "30/50".
			mCurrentLevel_txt.x = mMaxLevel_txt.x - 5f;
			mCurrentLevel_txt.y = 2f;
			mAsset_mc.addChild(mCurrentLevel_txt);
		}
	}
}
