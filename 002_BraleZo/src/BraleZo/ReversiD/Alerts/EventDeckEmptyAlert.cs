/*
 * Tells the player an event deck is missing: the deck-rule text is shown in a highlight colour,
 * with a fixed note and a single button leading to dedicated deck editing in the footer. Unlike
 * DeckRuleAlert, the colour and note are applied unconditionally.
 */
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Alerts {
	public class EventDeckEmptyAlert : AbstractAlert {
		private string          mMessage;
		private UnityTTFBitmapTextField	mNote_txt;

		public EventDeckEmptyAlert(string deckReguration, System.Action<IAlert, int> callback) : base(callback) {
			mMessage = deckReguration;
			InitBody();
			Layout();
		}

		public override void Destroy() {
			mMessage_mc.SetDefaultColor();
			// The note field is borrowed from TTFCache and returned here; the message colour is
			// reset before base.Destroy.
			TTFCache.Cache(mNote_txt);

			base.Destroy();
		}
		
		protected override MovieClip CreateBody() {
			MovieClip alert = Linkage("AlertView");
			MovieClip body  = alert.getChildByName<MovieClip>("body_mc");

			return body;
		}
		
		protected override void AlignAssets() {
			AlignTitleLine();

			mMessage_mc.y = mHLine_1_mc.y + 65f;
			mHLine_2_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + 50f;
			AlignFooter(mHLine_2_mc);
		}
		
		/*--------------------------------------------------------
		 * PRIVATE
		 *-------------------------------------------------------*/
		private void InitBody() {
			InitLines();

			string title = AlertDefinition.EnumToTitle(AlertDefinition.Title.DECK_RULE);
			AddTitle(title, 53);
			
			AddMessage(mMessage, 305f);

			mMessage_mc.SetColor(ColorUtils.HexToColor(0xeb6100));	// #EB6100

			AddNote();
			AddButtons();
		}

		private void AddNote() {
			const float leading = 1.2f;

			TextFormat noteFormat = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, 32f, TextFieldAlign.LEFT, true, leading);
			mNote_txt = TTFCache.Get(TTFCacheKey.COMMON, noteFormat);
			mNote_txt.x = InnerLeft;
			mNote_txt.width = InnerWidth;
			mNote_txt.text = "上記デッキルールに沿ったデッキを組む必要があります。「専用デッキ編集」でデッキを作成してください。";
			
			mFooter_mc.addChild(mNote_txt);
		}

		private void AddButtons() {
			string label = "専用デッキ編成";

			AlertButton button = AddAlertButton(POSITIVE_INDEX, label, AlertButtonStyle.DARK_BROWN_1, null);
			button.x = (mBody_mc.width - button.width) * 0.5f;
			// The button sits at y 142 in the footer, below the note.
			button.y = 142f;
			button.Button.Update(6f);
		}
	}
}
