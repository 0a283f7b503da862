/*
 * Asks how many evolution items to buy for reverse coins. It shows the item name, a reverse-coin
 * price row and a count input of up to MAX_DIGITS digits, with OK and cancel buttons. The Count
 * property reads and writes the input view's number, so callers get the entered amount through it.
 * InitBody hooks the input to the buttons only after they exist, and then sets its starting value
 * from the constructor's count.
 */
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;
using pumpkin.text;

namespace BraleZo.ReversiD.Alerts
{
	public class PurchaseEvoItemInputAlert : AbstractAlert
	{
		private const int MAX_DIGITS = 2; // 2ケタまで受付ける
		
		private string mEvoItemName;
		private long mReverseCoin;
		private int mCount;
		
		private UnityTTFBitmapTextField mReverseCoin_txt;
		private MovieClip mReverseCoin_mc;
		private MovieClip mCountInput_mc;
		private InputNumberView mInput_mc;
		
		public PurchaseEvoItemInputAlert(string evoItemName, long reverseCoin, int count, System.Action<IAlert, int> callback) : base(callback)
		{
			mEvoItemName = evoItemName;
			mReverseCoin = reverseCoin;
			mCount = count;
			InitBody();
			Layout();
		}
		
		public int Count
		{
			get { return mInput_mc.Number;}
			set {mInput_mc.Number = value;}
		}
		
		/// <summary>
		/// Releases the input view before the base teardown; the null check lets a second call skip
		/// it.
		/// </summary>
		public override void Destroy()
		{
			if (mInput_mc != null)
			{
				mInput_mc.Destroy();
				mInput_mc = null;
			}
			base.Destroy();
		}
		
		protected override MovieClip CreateBody()
		{
			MovieClip mc = Linkage("AlertView");
			return mc.getChildByName<MovieClip>("body_mc");
		}
		
		protected override void AlignAssets()
		{	
			AlignForDefaultAlert(65f, 50f);
			
			float width = mReverseCoin_mc.width + mReverseCoin_txt.text.Length * 32f;
			// The price row is centered in the left 65 percent of the inner width, which leaves
			// room for the count input fixed at x 500.
			mReverseCoin_mc.x = InnerLeft + (InnerWidth * 0.65f  - width) * 0.5f;
			mReverseCoin_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + 60f;
			
			mCountInput_mc.x = 500f;
			// Vertically centers the input on the price row: a row 60 high and an input 80 high
			// put the input 10 above the row's top.
			mCountInput_mc.y = mReverseCoin_mc.y + (mReverseCoin_mc.height - mCountInput_mc.height) * 0.5f;
			
			mHLine_2_mc.y = mCountInput_mc.y + mCountInput_mc.height + 70f;
			AlignFooter(mHLine_2_mc);
		}
		
		private void InitBody()
		{
			InitLines();
			
			string title = AlertDefinition.EnumToTitle(AlertDefinition.Title.CHANGE_EVOITEM);
			AddTitle(title, 53);
			AddMessage(HtmlUtils.CardName(mEvoItemName), 305f);
			AddReverseCoin();
			AddCountInput();
			
			string okLabel = AlertDefinition.EnumToLabel(AlertDefinition.Label.CHANGE);
			string cancelLabel = AlertDefinition.EnumToLabel(AlertDefinition.Label.CLOSE);
			Add2ColumnButtons(okLabel, cancelLabel);
			
			// Must follow Add2ColumnButtons because it reads mButtons[1]. The starting count is
			// set only after this setup.
			SetUpInputField(mInput_mc, mButtons[1], 1, null);
			mInput_mc.Number = mCount;
		}
		
		private void AddReverseCoin()
		{
			mReverseCoin_mc = IconFactory.ReverseCoin_S(55f);
			TextFormat fmt = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_REVERSE_COIN, 48, TextFieldAlign.LEFT, false, 1.2f);
			mReverseCoin_txt = ReversidText.CreateField(fmt);
			mReverseCoin_txt.text = mReverseCoin + string.Empty;
			mReverseCoin_txt.x = mReverseCoin_mc.width + 10f;
			mReverseCoin_txt.y = 4f;
			mReverseCoin_mc.addChild(mReverseCoin_txt);
			mBody_mc.addChild(mReverseCoin_mc);
		}
		
		private void AddCountInput()
		{
			mCountInput_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ALERT, "CountInputView");
			mBody_mc.addChild(mCountInput_mc);
			mInput_mc = new InputNumberView(mCountInput_mc.AsMovieClip("input_mc"), 0x2A, MAX_DIGITS);
			mInput_mc.InputField.y = 9f;
			mCountInput_mc.addChild(mInput_mc);
		}
		
	}
}
