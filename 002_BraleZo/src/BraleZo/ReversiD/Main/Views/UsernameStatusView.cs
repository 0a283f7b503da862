/*
 * Lays out one row of user status: cup-title icon, class icon, optional friend icon, optional
 * official icon, then the name. The constructor picks an icon scale from the style (1 for the
 * profile header, 0.88 otherwise), builds the children at fixed y offsets, then calls Layout.
 * Update pushes the new ids, flags and name into the children, then recomputes x positions from
 * left to right. Each x depends on the width and visibility of the item before it, so the order of
 * those steps matters.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
	public class UsernameStatusView : AppDisplayObjectContainer
	{
		public enum Style
		{
			CELL,
			PROFILE_HEADER
		}

		private Style mStyle;
		private float mIconResizedScale;

		private CellNameText mName_txt;
		private pumpkin.display.MovieClip mFriendIcon_mc;
		private pumpkin.display.MovieClip mOfficialIcon_mc;
		private CupTitleIdIconView mCupIcon_mc;
		private ClassMatchIconView mClassIcon_mc;

		public UsernameStatusView(Style style = Style.CELL)
		{
			mStyle = style;

			// Any style other than PROFILE_HEADER, CELL included, gets the 0.88 scale.
			switch(mStyle) {
			case Style.PROFILE_HEADER:
				mIconResizedScale = 1;
				break;
			default:
				mIconResizedScale = 0.88f;
				break;
			}

			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			mName_txt.Destroy();
			mCupIcon_mc.Destroy();
			mClassIcon_mc.Destroy();
			mName_txt.Destroy();

			base.Destroy();
		}

		public void Update(CupTitleId cupTitleId, ClassMatchId classId, string lastClassRankId, bool isFriend, string username, bool isOfficial)
		{
			mCupIcon_mc.Update(cupTitleId);
			mClassIcon_mc.Show(classId, lastClassRankId);
			mFriendIcon_mc.visible = isFriend;
			mOfficialIcon_mc.visible = isOfficial;
			mName_txt.Text = username;

			UpdateAssetsPosition();
		}

		private void AddChildren()
		{
			AddAsset();
			AddName();
			AddFriendIcon();
			AddOfficialIcon();
			AddCupTitleIdIcon();
			AddClassIcon();
		}

		private void AddName()
		{
			mName_txt = new CellNameText(Screen.width, 38);
			mAsset_mc.addChild(mName_txt);
			Scale(mName_txt, mIconResizedScale);

			switch(mStyle) {
			case Style.CELL:
				mName_txt.y = 7;
				break;
			default:
				mName_txt.y = 6;
				break;
			}
		}

		private void AddOfficialIcon()
		{
			mOfficialIcon_mc = IconFactory.Official();
			mAsset_mc.addChild(mOfficialIcon_mc);
			Scale(mOfficialIcon_mc, mIconResizedScale);
			// Moves the icon down by half of (1 - scale) of its height, plus 0.5 when scaled or 2
			// at full size; for example, height 30 at 0.88 gives 1.8 + 0.5 = 2.3.
			mOfficialIcon_mc.y = mOfficialIcon_mc.height * (1 - mIconResizedScale) * 0.5f + (mIconResizedScale != 1 ? 0.5f : 2);
		}

		private void AddFriendIcon()
		{
			mFriendIcon_mc = IconFactory.Frined();
			mAsset_mc.addChild(mFriendIcon_mc);
			// Unlike the other icons, the friend icon is not scaled.
			mFriendIcon_mc.y = 6;
		}

		private void AddCupTitleIdIcon()
		{
			mCupIcon_mc = new CupTitleIdIconView(CupTitleId.UNKNOWN);
			mAsset_mc.addChild(mCupIcon_mc);
			Scale(mCupIcon_mc, mIconResizedScale);
		}

		private void AddClassIcon()
		{
			mClassIcon_mc = ClassMatchIconView.Create(ClassMatchId.UNKNOWN);
			mAsset_mc.addChild(mClassIcon_mc);
			Scale(mClassIcon_mc, mIconResizedScale);
		}

		private void UpdateAssetsPosition()
		{
			// With no cup title, the class icon takes the cup icon's slot, leaving no gap;
			// otherwise a cup at x 0 with width 40 puts the class icon at 43.
			if(mCupIcon_mc.Id == CupTitleId.UNKNOWN) {
				mClassIcon_mc.x = mCupIcon_mc.x;
			}else {
				mClassIcon_mc.x = mCupIcon_mc.x + mCupIcon_mc.width + 3;
			}
			// Spacing uses GetBaseWidth rather than width for the class icon.
			mFriendIcon_mc.x = mClassIcon_mc.x + mClassIcon_mc.GetBaseWidth() + 10;

			// フレンドQR、公式が表示時と非表示時の名前座標
			if(mFriendIcon_mc.visible) {
				// The name sits 8 px past the friend icon and the official icon 5 px past it; when
				// the friend icon is hidden, both start at its x instead.
				mName_txt.x = mFriendIcon_mc.x + mFriendIcon_mc.width + 8;
				mOfficialIcon_mc.x = mFriendIcon_mc.x + mFriendIcon_mc.width + 5;
			}else {
				mName_txt.x = mFriendIcon_mc.x;
				mOfficialIcon_mc.x = mFriendIcon_mc.x;
			}

			if(mOfficialIcon_mc.visible) {
				// When the official icon is visible, this overrides the name position set above
				// and places the name 5 px after the official icon.
				mName_txt.x = mOfficialIcon_mc.x + mOfficialIcon_mc.width + 5;
			}
		}
	}
}
