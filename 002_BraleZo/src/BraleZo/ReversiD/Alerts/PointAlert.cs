/*
 * Shows a title, a message and a footer line under them, plus a close button. One constructor
 * takes current and maximum points, and the footer shows a capped total. The other takes a
 * sub-message string, which is shown in the highlight color instead.
 */
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using BraleZo.ReversiD.Common;
using System;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;
using pumpkin.text;

namespace BraleZo.ReversiD.Alerts
{
	public class PointAlert : AbstractAlert
	{
		private string mTitle;
		private string mMessage;
		private string mSubMessage;
		private int mCurrentPoint;
		private int mMaxPoint;
		
		private UnityTTFBitmapTextField mSubMessage_txt;
		
		public PointAlert(string title, string message, int currentPoint, int maxPoint, Action<IAlert, int> callback) : base(callback)
		{
			mTitle = title;
			mMessage = message;
			mCurrentPoint = currentPoint;
			mMaxPoint = maxPoint;
			InitBody();
			Layout();
		}
		
		public PointAlert(string title, string message, string subMessage, Action<IAlert, int> callback) : base(callback)
		{
			mTitle = title;
			mMessage = message;
			mSubMessage = subMessage;
			// Turning null into empty keeps this constructor off the points branch in
			// AddFooterSubMessage. Only the points constructor reaches that branch, because it
			// leaves mSubMessage null.
			if (mSubMessage == null) {
				mSubMessage = string.Empty;
			}
			InitBody();
			Layout();
		}
			
		public override void Destroy()
		{
			base.Destroy();
		}
		
		protected override MovieClip CreateBody()
		{
			MovieClip mc = Linkage("AlertView");
			return mc.getChildByName<MovieClip> ("body_mc");
		}
		
		protected override void AlignAssets()
		{
			AlignTitleLine();
			
			mMessage_mc.y = mHLine_1_mc.y + 65f;
			mHLine_2_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + 50f;
			AlignFooter(mHLine_2_mc);
		}
		
		private void InitBody()
		{
			InitLines();
			
			AddTitle(mTitle, 53);
			AddMessage(mMessage, 305f);
			AddFooterSubMessage();
			AddButtons();
		}
		
		private void AddFooterSubMessage()
		{
			UnityEngine.Color textColor = ColorUtils.HexToColor(39127);
			UnityEngine.Color highlightColor = ReversidText.COLOR_RED_BASIC;
			TextFormat fmt = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, textColor, 42, TextFieldAlign.CENTER, true, 1.2f);
			mSubMessage_txt = ReversidText.CreateField(fmt);
			mSubMessage_txt.width = InnerWidth;
			mSubMessage_txt.x = InnerLeft; 
			mSubMessage_txt.y = 0f;
			mFooter_mc.addChild(mSubMessage_txt);
			
			if (mSubMessage == null) {
				string message = "合計獲得 pt:";
				// The shown total is capped at the maximum: current 120 with max 100 gives
				// "100/100pt".
				string number = System.Math.Min(mCurrentPoint, mMaxPoint) + "/" + mMaxPoint + "pt";
				mSubMessage_txt.text = message + number;
				// Colors only the number part. The prefix is 8 characters long, so for "100/100pt"
				// the highlight runs from index 8 to 17.
				mSubMessage_txt.addCharColor(message.Length, (message + number).Length, highlightColor);
			} else {
				mSubMessage_txt.textFormat.color = highlightColor;
				mSubMessage_txt.text = mSubMessage;
			}
		}
		
		private void AddButtons()
		{
			AlertButton btn = AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, null, true, CLOSE_LABEL);
			// Placed 50 below the sub-message's text container, so this must run after
			// AddFooterSubMessage has created and filled mSubMessage_txt.
			btn.y = mSubMessage_txt.y + mSubMessage_txt.getTextContainer().height + 50f;
			btn.Button.Update(6f);
		}
	}
}
