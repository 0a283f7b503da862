/*
 * Shows why match preparation failed, with a back button. The message clip's frame is taken from
 * the failure reason and the button's frame from the ready type, each through its enum's numeric
 * value. Tapping back calls the constructor's callback.
 */
using System;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
	public class PvPReadyFailureView : AppDisplayObjectContainer
	{
		#region Fields
		private Action mBackCallback;
		private PvPReadyType mReadyType;
		private PvPFailureReason mReason;

		private UIShiftDownButton mBackButton;

		private MovieClip mMessage_mc;
		private MovieClip mFooter_mc;
		#endregion
		
		public PvPReadyFailureView (PvPReadyType readyType, PvPFailureReason reason, Action backCallback)
		{
			mReadyType = readyType;
			mReason = reason;
			mBackCallback = backCallback;
			AddChildren();
			Layout();
		}
		
		public override void Destroy()
		{
			mBackButton.Destroy();
			base.Destroy();
		}
		
		protected override void Layout()
		{
			base.Layout();
			
			//メイン領域
			Rect rect = LayoutUtils.RECT_EXCLUDE_PVP_NAV_BAR;
			// The scale is relative to a 1024-wide design, and only the message is scaled by it.
			float mainResizeScale = rect.width / 1024f;

			Scale(mMessage_mc,mainResizeScale);
			mMessage_mc.x = LayoutUtils.STAGE_W * 0.5f;
			// The message is centered horizontally and set slightly above the vertical middle, at
			// 45% of the stage height.
			mMessage_mc.y = LayoutUtils.STAGE_H * 0.45f;
			
			LayoutUtils.FitToStageWidth(mFooter_mc);
			mFooter_mc.y = LayoutUtils.STAGE_H - mFooter_mc.height;
		}
		
		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_READY,"PvPReadyFailureView"));
			
			mMessage_mc = AsMovieClip(mAsset_mc,"message_mc");
			// The reason's numeric value is used directly as the frame number.
			mMessage_mc.gotoAndStop((int)mReason);
			
			
			mFooter_mc = AsMovieClip(mAsset_mc,"footer_mc");
			
			MovieClip back_btn_mc = AsMovieClip(mFooter_mc,"cancel_btn");
			back_btn_mc.gotoAndStop((int)mReadyType);
			mBackButton = new UIShiftDownButton(back_btn_mc,
				delegate (UIButton sender) {
					mBackCallback();
				});
		}

	}
}
