/*
 * Shows a NEW or CLEARED marker for a battle flag. Each icon is created the first time Update sees
 * its flag, and afterwards only its visibility toggles. IsSmallNewIcon and ClearIconHeightOffset
 * are read only at creation, so they must be set before that Update.
 */
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
	public class BattleFlagIconView : AppDisplayObjectContainer
	{
		BattleFlag      mBattleFlag;
		NewIcon         mNew_mc;
		MovieClip       mClear_mc;

		public bool  IsSmallNewIcon      { get; set; }		
		public float ClearIconHeightOffset { get; set; }

		public BattleFlagIconView()
		{
			AddAsset(null);
		}
		
		public override void Destroy()
		{
			RemoveNew();
			RemoveClear();
			
			base.Destroy();
		}

		public void Update(BattleFlag flag)
		{
			mBattleFlag = flag;
			
			AddNewIfRequired();
			AddClearIfRequired();
			UpdateNew();
			UpdateClear();
		}
		
		void AddNewIfRequired()
		{
			if (mNew_mc != null || mBattleFlag != BattleFlag.NEW)
			{
				return;
			}
			
			mNew_mc = new NewIcon(NewIconType.CELL);
			if (IsSmallNewIcon)
			{
				mNew_mc.width  = 83;
				// Matching scaleY to scaleX keeps the shrunk icon's proportions.
				mNew_mc.scaleY = mNew_mc.scaleX;
			}

			mAsset_mc.addChild(mNew_mc);
		}

		void UpdateNew()
		{
			if (mNew_mc == null)
			{
				return;
			}
			mNew_mc.visible = mBattleFlag == BattleFlag.NEW;
		}

		void RemoveNew()
		{
			if (mNew_mc == null)
			{
				return;
			}
			mNew_mc.Destroy();
			mNew_mc = null;
		}

		void AddClearIfRequired()
		{
			// Skips when the icon already exists or the flag is not CLEARED, so any other flag
			// creates nothing.
			if (mClear_mc != null || mBattleFlag != BattleFlag.CLEARED)
			{
				return;
			}
			
			mClear_mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Cleared");
			mAsset_mc.addChild(mClear_mc);
			mClear_mc.x = 24f;
			// The height offset shifts the base -12 position.
			mClear_mc.y = -12f + ClearIconHeightOffset;
		}

		void UpdateClear()
		{
			if (mClear_mc == null)
			{
				return;
			}
			mClear_mc.visible = mBattleFlag == BattleFlag.CLEARED;
		}

		void RemoveClear()
		{
			mClear_mc = null;
		}
	}
}
