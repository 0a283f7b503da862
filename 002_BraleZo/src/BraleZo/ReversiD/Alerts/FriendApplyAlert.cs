/*
 * Asks whether to send a friend request to a player, showing the player's leader-card thumbnail
 * beside their name and win count, with no and yes buttons. InitBody builds a user container
 * holding the thumbnail and text and places it on the body; Destroy releases the thumbnail before
 * the base teardown.
 */
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Alerts {
	public class FriendApplyAlert : AbstractAlert {
		private ImmutableCardModel mUserLeaderCard;
		private string	mUsername;
		private int		mWonCount;
		private string	mLeaderCardId;
		private Tribe	mTribe;

		private AppDisplayObjectContainer	mUser_mc;
		private CardThumbnail				mThumb_mc;
		private UnityTTFBitmapTextField		mName_txt;

		public FriendApplyAlert(string username, int wonCount, string leaderCardId, Tribe tribe, System.Action<IAlert, int> callback) : base(callback) {
			mUsername = username;
			mWonCount = wonCount;
			mLeaderCardId = leaderCardId;
			mTribe = tribe;
			InitBody();
			Layout();
		}

		public override void Destroy() {
			RemoveCard();
			base.Destroy();
		}
		
		protected override MovieClip CreateBody() {
			MovieClip alert		= Linkage("FriendApplyAlertView");
			MovieClip body   	= alert.getChildByName<MovieClip>("body_mc");

			return body;
		}

		/*--------------------------------------------------------
		 * PRIVATE
		 *-------------------------------------------------------*/
		private void InitBody() {
			InitLines();
			AddTitle("このプレイヤーに\n戦友申請しますか？", 53);
			AddUserInfo();
			AddButtons();
		}

		private void AddUserInfo() {
			mUser_mc = new AppDisplayObjectContainer();

			if (mThumb_mc != null) {
				mUser_mc.addChild(mThumb_mc);
			}

			AddCard();
			AddDetailText();

			// The container sits at (135, 380) in the body; inside it the thumbnail is at its
			// origin and the text starts at x 210, to the thumbnail's right.
			mUser_mc.x = 135;
			mUser_mc.y = 380;
			mBody_mc.addChild(mUser_mc);
		}

		private void AddCard() {
			// The thumbnail is created empty and then filled from the stored card ID and tribe.
			mThumb_mc = CardThumbnail.Create(null, false, true);
			mThumb_mc.Update(mLeaderCardId, mTribe);
			mUser_mc.addChild(mThumb_mc);
		}

		private void RemoveCard() {
			if (mThumb_mc != null) {
				mThumb_mc.Destroy();
				mThumb_mc = null;
			}
		}

		private void AddDetailText() {
			TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, 38f, TextFieldAlign.LEFT, true, 1.3f);
			UnityTTFBitmapTextField field ;

			field = ReversidText.CreateField(format);
			field.width = 590;
			field.height = 200;
			// Two lines of text: the username, then the win count with the win suffix, e.g. a
			// count of 12 gives "12勝".
			field.text  = mUsername + "\n";
			field.text += mWonCount + "勝\n";
			field.x = 210;
			field.y = 12;
			
			mUser_mc.addChild(field);
		}

		private void AddButtons() {
			// No and yes map to NEGATIVE_INDEX and POSITIVE_INDEX and reuse the no_btn and yes_btn
			// clips from the view.
			AddAlertButton(NEGATIVE_INDEX, NEGATIVE_LABEL, AlertButtonStyle.LIGHT_BROWN_2, mBody_mc.AsMovieClip("no_btn"));
			AddAlertButton(POSITIVE_INDEX, POSITIVE_LABEL, AlertButtonStyle.DARK_BROWN_2, mBody_mc.AsMovieClip("yes_btn"));
		}
	}
}
