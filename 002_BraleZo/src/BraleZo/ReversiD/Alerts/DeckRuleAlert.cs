/*
 * Shows a deck-rule message under a title, with an explanatory note and a centred close button in
 * the footer. When the rule is flagged special, the message is recoloured and the note is shown;
 * otherwise the note is hidden and the button keeps its default position.
 */
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Alerts {
	public class DeckRuleAlert : AbstractAlert {
		private bool			mIsSpecialRule;
		private string          mMessage;
		private UnityTTFBitmapTextField	mNote_txt;

		public DeckRuleAlert(bool isRule, string deckReguration, System.Action<IAlert, int> callback) : base(callback) {
			mIsSpecialRule = isRule;
			mMessage = deckReguration;
			InitBody();
			Layout();
		}

		public override void Destroy() {
			mMessage_mc.SetDefaultColor();
			// The note field came from TTFCache.Get, so it is handed back to the cache, after the
			// message colour set in InitBody is reset.
			TTFCache.Cache(mNote_txt);

			base.Destroy();
		}
		
		protected override MovieClip CreateBody() {
			MovieClip alert  = Linkage("AlertView");
			MovieClip body   = alert.getChildByName<MovieClip>("body_mc");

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

			if (mIsSpecialRule) {
				mMessage_mc.SetColor(ColorUtils.HexToColor(0xeb6100));
			}

			AddNote();
			AddButtons();
		}

		private void AddNote() {
			const float leading = 1.2f;

			TextFormat noteFormat = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, 32f, TextFieldAlign.LEFT, true, leading);
			mNote_txt = TTFCache.Get(TTFCacheKey.COMMON, noteFormat);
			mNote_txt.x = InnerLeft;
			mNote_txt.width = InnerWidth;
			mNote_txt.text = "上記デッキルールに沿ったデッキを組む必要があります。 ";
			
			mFooter_mc.addChild(mNote_txt);

			mNote_txt.visible = mIsSpecialRule;
		}

		private void AddButtons() {
			AlertButton button = AddAlertButton(POSITIVE_INDEX, AlertDefinition.EnumToLabel(AlertDefinition.Label.CLOSE), AlertButtonStyle.LIGHT_BROWN_2, null);
			button.x = (mBody_mc.width - button.width) * 0.5f;

			// When the note is visible the button moves to y 114 in the footer to leave room for
			// it.
			if (mNote_txt.visible) {
				button.y = 114f;
				button.Button.Update(6f);
			}
		}
	}
}
