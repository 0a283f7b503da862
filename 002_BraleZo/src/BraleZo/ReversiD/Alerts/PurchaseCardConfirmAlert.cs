/*
 * Asks the player to confirm exchanging coins for a card, showing a title, the card name as the
 * message, a coin icon with the price, and OK and cancel buttons. ShopType.REVERSE_COIN picks the
 * reverse-coin icon and color; any other shop type gets the battle-coin ones. AlignAssets centers
 * the price row under the message, then places the second line and the footer below it.
 */
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.text;

namespace BraleZo.ReversiD.Alerts
{
	public class PurchaseCardConfirmAlert : AbstractAlert
	{
		private ShopType mShopType;
		private string mCardName;
		private long mCoin;
		
		private UnityTTFBitmapTextField mCoinCount_txt;
		private MovieClip mCoin_mc;
		
		public PurchaseCardConfirmAlert(ShopType shopType, string cardName, long coin, System.Action<IAlert, int> callback) : base(callback)
		{
			mShopType = shopType;
			mCardName = cardName;
			mCoin = coin;
			InitBody();
			Layout();
		}
		
		public override void Destroy()
		{
			base.Destroy();
		}
		
		protected override MovieClip  CreateBody()
		{
			MovieClip mc = Linkage("AlertView");
			return mc.getChildByName<MovieClip>("body_mc");
		}
		
		protected override void AlignAssets()
		{
			AlignForDefaultAlert(65f, 50f);
			
			mCoin_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + 60f;
			// The row width is estimated as 32 per character of the price plus the icon width. A
			// price of 1500 with a 55-wide icon gives 183, so with an inner width of 600 the row
			// starts 208.5 right of InnerLeft.
			float width = mCoin_mc.width + mCoinCount_txt.text.Length * 32f;
			mCoin_mc.x = InnerLeft + (InnerWidth - width) * 0.5f;
			mHLine_2_mc.y = mCoin_mc.y + mCoin_mc.height + 70f;
			AlignFooter(mHLine_2_mc);
		}
		
		private void InitBody()
		{
			InitLines();
			
			string title = AlertDefinition.EnumToTitle(AlertDefinition.Title.CHANGE_CARD);
			AddTitle(title, 53);
			AddMessage(HtmlUtils.CardName(mCardName), 305f);
			AddReverseCoin();
			
			string okLabel = AlertDefinition.EnumToLabel(AlertDefinition.Label.CHANGE);
			string cancelLabel = AlertDefinition.EnumToLabel(AlertDefinition.Label.CLOSE);
			Add2ColumnButtons(okLabel, cancelLabel);
		}
		
		private void AddReverseCoin()
		{
			mCoin_mc = (mShopType != ShopType.REVERSE_COIN ? IconFactory.BattleCoin_Circle() : IconFactory.ReverseCoin_S(55f));
			UnityEngine.Color color = (mShopType != ShopType.REVERSE_COIN ? ReversidText.COLOR_BATTLE_COIN : ReversidText.COLOR_REVERSE_COIN);
			TextFormat fmt = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, color, 48, TextFieldAlign.LEFT, false, 1.2f);
			mCoinCount_txt = ReversidText.CreateField(fmt);
			mCoinCount_txt.text = mCoin + string.Empty;
			// The price text is a child of the icon clip, so positioning mCoin_mc moves both.
			mCoinCount_txt.x = mCoin_mc.width + 10f;
			mCoinCount_txt.y = 0f;
			mCoin_mc.addChild(mCoinCount_txt);
			mBody_mc.addChild(mCoin_mc);
		}
	}
}
