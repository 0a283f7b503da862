/*
 * Shows the alert for a full card box. It reports which box or boxes reached the slot limit, with
 * both counts, and offers add-box, power-up, sell and close buttons. The constructor stores the
 * counts before InitBody, which reads them. AlignAssets then places the second line and the
 * buttons below the measured message text.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Alerts
{
	public class MaxBoxSlotAlert : AbstractAlert
	{
		/// <summary>
		/// Button indices passed to AddAlertButton for the three action buttons.
		/// </summary>
		public const int ADD_CARD_BOX = 0;
		public const int POWER_UP = 1;
		public const int SALE = 2;
		
		private int mCurrentNormalCard;
		private int mCurrentReinforceCard;
		private int mMaxBoxSlot;
		private string mMaxBoxCardType;
		
		private AlertButton mAddCard_btn;
		private AlertButton mPowerUp_btn;
		private AlertButton mSale_btn;
		private AlertButton mClose_btn;
		
		public MaxBoxSlotAlert(int currentNormalCard, int currentReinforceCard, int maxBoxSlot, System.Action<IAlert, int> callback) : base(callback)
		{
			mCurrentNormalCard = currentNormalCard;
			mCurrentReinforceCard = currentReinforceCard;
			mMaxBoxSlot = maxBoxSlot;
			InitBody();
			Layout();
		}
		
		protected override MovieClip  CreateBody()
		{
			MovieClip mc = Linkage("MaxBoxSlotAlertView");
			return mc.getChildByName<MovieClip>("body_mc");
		}
		
		protected override void AlignAssets()
		{
			AlignTitleLine();
			
			// The line sits 60 below the message text. Each later button is placed from the bottom
			// of an earlier one, so changing one gap moves the buttons that follow it.
			mHLine_2_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + 60f;
			mAddCard_btn.Button.SetY(mHLine_2_mc.y + 50f);
			mPowerUp_btn.Button.SetY(mAddCard_btn.y + mAddCard_btn.height + 20f);
			mSale_btn.Button.SetY(mAddCard_btn.y + mAddCard_btn.height + 20f);
			mClose_btn.Button.SetY(mSale_btn.y + mSale_btn.height + 20f);
		}
		
		private void InitBody()
		{
			InitLines();
			
			string title = AlertDefinition.EnumToTitle(AlertDefinition.Title.CARD_HAVE_COUNT);
			string message = AlertDefinition.EnumToMessage(AlertDefinition.Message.MAX_BOX_SLOT);
			AddTitle(title, 53);
			
			// Picks the label by which count reached mMaxBoxSlot. With normal 100, reinforce 80
			// and max 100, only the first test fails and the normal-box label is used. If neither
			// count reached the limit, the label becomes a placeholder and an error is logged.
			if (mCurrentNormalCard >= mMaxBoxSlot && mCurrentReinforceCard >= mMaxBoxSlot) {
				mMaxBoxCardType = "通常箱&強化箱";
			} else if (mCurrentNormalCard >= mMaxBoxSlot) {
				mMaxBoxCardType = "通常箱";
			} else if (mCurrentReinforceCard >= mMaxBoxSlot) {
				mMaxBoxCardType = "強化箱";
			} else {
				mMaxBoxCardType = "?";
				UnityEngine.Debug.LogError("ギフト受け取り時、駒箱の最大保有数に達していません");
			}
			
			// The arguments fill the message template in order: box label, normal count, limit,
			// reinforce count, limit.
			AddMessage(string.Format(message, mMaxBoxCardType, mCurrentNormalCard, mMaxBoxSlot, mCurrentReinforceCard, mMaxBoxSlot), 320f);
			
			string powerUp = AlertDefinition.EnumToLabel(AlertDefinition.Label.POWER_UP);
			string sale = AlertDefinition.EnumToLabel(AlertDefinition.Label.SELL);
			string addCardBox = AlertDefinition.EnumToLabel(AlertDefinition.Label.ADD_CARD_BOX);
			
			
			mAddCard_btn = AddAlertButton(ADD_CARD_BOX, addCardBox, AlertButtonStyle.DARK_BROWN_1, mBody_mc.AsMovieClip("addCardBox_btn"));
			mPowerUp_btn = AddAlertButton(POWER_UP, powerUp, AlertButtonStyle.DARK_BROWN_2, mBody_mc.AsMovieClip("powerUp_btn"));
			mSale_btn = AddAlertButton(SALE, sale, AlertButtonStyle.DARK_BROWN_2, mBody_mc.AsMovieClip("sale_btn"));
			mClose_btn = AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, mBody_mc.AsMovieClip("close_btn"), false, CLOSE_LABEL);
		}
	}
}
