/*
 * Lays out a row of battle count, count label, win count and win label, each placed 10 units right
 * of the previous item's right edge. Update sets both numbers and repositions the row, and
 * TotalWidth then gives the row's right edge.
 */
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	public class BattleHistoryLabel : AppDisplayObjectContainer
	{
		MovieClip mWonLabel_mc;
		MovieClip mCountLabel_mc;
		
		BitmapFontDisplay mWon_txt;
		BitmapFontDisplay mCount_txt;

		public BattleHistoryLabel()
		{
			AddChildren();
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public void Update(int won, int count)
		{
			mWon_txt.String        = won.ToString();
			mCount_txt.String      = count.ToString();
			mCountLabel_mc.x       = mCount_txt.width + 10;
			mWon_txt.x             = mCountLabel_mc.x + mCountLabel_mc.width + 10;
			mWonLabel_mc.x         = mWon_txt.x + mWon_txt.width + 10;
			// The count label and number become fully transparent, yet their widths still push the
			// win items to the right.
			mCountLabel_mc.alpha   = 0;
			mCount_txt.alpha       = 0;
		}

		public float TotalWidth
		{
			// Only meaningful after Update, since it depends on the positions set there.
			get { return mWonLabel_mc.width + mWonLabel_mc.x; }
		}
		
		void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "BattleHistoryLabel"));
			mWonLabel_mc   = AsMovieClip(mAsset_mc, "won_mc");
			mCountLabel_mc = AsMovieClip(mAsset_mc, "count_mc");
			
			AddBattleCount();
			AddWon();
		}
		
		void AddBattleCount()
		{
			mCount_txt             = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.LEFT, 1f);
			mCount_txt.Size        = 44;
			// Both numbers share this size and vertical offset so they line up.
			mCount_txt.y           = -2.333332f;
			mAsset_mc.addChild(mCount_txt);
		}

		void AddWon()
		{
			mWon_txt                    = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, NumberStyle.CREAM100, Align.LEFT, 1f);
			mWon_txt.Size               = 44;
			mWon_txt.y                  = -2.333332f;
			mAsset_mc.addChild(mWon_txt);
		}
	}
}
