using pumpkin.display;
using pumpkin.swf;
using BraleZo.ReversiD.Common;
using System;

namespace BraleZo.ReversiD.Alerts
{
	public class PositiveEmphasisAlert : AbstractAlert
	{
		private string mTitle;
		private string mMessage;
		private string mPositiveLabel;
		private string mNegativeLabel;
		
		public PositiveEmphasisAlert(string title, string message, string positiveLabel, string negativeLabel, Action<IAlert, int> callback) : base(callback)
		{
			mTitle = title;
			mMessage = message;
			mPositiveLabel = positiveLabel;
			mNegativeLabel = negativeLabel;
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
			AddButtons();
		}
		
		private void AddButtons()
		{
			AlertButton btn1 = AddAlertButton(POSITIVE_INDEX, mPositiveLabel, AlertButtonStyle.DARK_BROWN_1, null);
			// Neither button gets a placeholder clip, so both are positioned here by hand. Each is
			// centered on the body width, and the negative one sits 30 below the positive one's
			// height.
			btn1.x = (mBody_mc.width - btn1.width) * 0.5f;
			btn1.y = 0f;
			btn1.Button.Update(6f);
			
			AlertButton btn2 = AddAlertButton(NEGATIVE_INDEX, mNegativeLabel, AlertButtonStyle.LIGHT_BROWN_2, null);
			btn2.x = (mBody_mc.width - btn2.width) * 0.5f;
			btn2.y = btn1.height + 30f;
			btn2.Button.Update(6f);
		}
	}
}
