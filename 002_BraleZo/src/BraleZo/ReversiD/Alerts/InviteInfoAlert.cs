/*
 * Builds an alert announcing an invite reward from an ImmutableMessageModel: the message text, the
 * inviting user's leader card, name, win count and rank, the reward cell, and two buttons. The
 * constructor stores the message first because every Add step reads it. It then fills the body
 * taken from the InviteInfoAlertView asset and calls Layout. The card thumbnail and reward cell
 * are kept in fields so Destroy can release them.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Alerts
{
	public class InviteInfoAlert : AbstractAlert
	{
		private ImmutableMessageModel mMessage;
		private CardThumbnail mCardThumb_mc;
		private RewardCell mRewardCell_mc;
		
		public InviteInfoAlert(ImmutableMessageModel message, System.Action<IAlert, int> callback) : base(callback)
		{
			mMessage = message;
			InitBody();
			Layout();
		}
		
		/// <summary>
		/// Destroys the two child views this alert created, then the base. Nulling each field makes
		/// a second call skip them.
		/// </summary>
		public override void Destroy()
		{
			if (mCardThumb_mc != null) {
				mCardThumb_mc.Destroy();
				mCardThumb_mc = null;
			}
			if (mRewardCell_mc != null) {
				mRewardCell_mc.Destroy();
				mRewardCell_mc = null;
			}
			base.Destroy();
		}
		
		protected override MovieClip  CreateBody()
		{
			MovieClip mc = Linkage("InviteInfoAlertView");
			return mc.getChildByName<MovieClip>("body_mc");
		}
		
		private void InitBody()
		{
			AddTitle("紹介アイテム獲得", 53);
			AddRewardMessage();
			AddInviteUser();
			AddReward();
			AddButtons();
		}
		
		private void AddRewardMessage()
		{
			TextFormat fmt = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, 37, TextFieldAlign.LEFT, true, 1.4f);
			UnityTTFBitmapTextField field = ReversidText.CreateField(fmt);
			field.width = InnerWidth;
			field.x = InnerLeft;
			field.y = 314f;
			field.text = mMessage.Text;
			mBody_mc.addChild(field);
		}
		
		private void AddReward()
		{
			MovieClip mc = mBody_mc.AsMovieClip("reward_mc");
			mRewardCell_mc = new RewardCell();
			mRewardCell_mc.x = 20f;
			// The height is measured before the cell is added, so the cell sits 20 below whatever
			// reward_mc already holds. Scale then shrinks it to 70 percent.
			mRewardCell_mc.y = mc.height + 20;
			mRewardCell_mc.Update(mMessage.Reward, 52, 610f);
			Scale(mRewardCell_mc, 0.7f);
			mc.addChild(mRewardCell_mc);
		}
		
		private void AddInviteUser()
		{
			MovieClip mc = mBody_mc.AsMovieClip("inviteUser_mc");
			mCardThumb_mc = CardThumbnail.Create(null, false, true);
			mCardThumb_mc.Update(mMessage.InviteUser.LeaderCard, CardSort.GETTIME);
			mCardThumb_mc.StatusHidden = true;
			mCardThumb_mc.x = 35f;
			mCardThumb_mc.y = 35f;
			mc.addChild(mCardThumb_mc);
			
			UnityTTFBitmapTextField nameField = new UnityTTFBitmapTextField();
			nameField.width = 340f;
			nameField.height = 400f;
			nameField.x = 260f;
			nameField.y = 30f;
			TextFormat fmt = new TextFormat();
			fmt.color = ReversidText.COLOR_BROWN_DARK;
			fmt.size = 42f;
			fmt.font = ReversidText.FONT_GOTHIC;
			nameField.textFormat = fmt;
			nameField.text = mMessage.InviteUser.Username;
			mc.addChild(nameField);
			
			UnityTTFBitmapTextField detailField = new UnityTTFBitmapTextField();
			detailField.width = 340f;
			detailField.height = 400f;
			detailField.x = 260f;
			detailField.y = 100f;
			// Cloning keeps the changes below off the format object already given to nameField,
			// which stays at size 42.
			fmt = fmt.clone();
			fmt.size = 38f;
			fmt.swfTTFLineMultiplier = 1.2f;
			fmt.wordWrap = true;
			detailField.multiline = true;
			detailField.textFormat = fmt;
			// The multiline text gives two lines: a won count of 12 and rank 5 show "12勝" above
			// "RANK:5".
			detailField.text = mMessage.InviteUser.BattleWonCount + "勝\n";
			detailField.text += "RANK:" + mMessage.InviteUser.Rank;
			mc.addChild(detailField);
		}
		
		private void AddButtons()
		{
			// Each button is bound to a placeholder clip in the body asset and tagged with the
			// base class's positive or negative index.
			AddAlertButton(POSITIVE_INDEX, "戦友申請", AlertButtonStyle.DARK_BROWN_2, mBody_mc.AsMovieClip("yes_btn"));
			AddAlertButton(NEGATIVE_INDEX, CLOSE_LABEL, AlertButtonStyle.LIGHT_BROWN_2, mBody_mc.AsMovieClip("no_btn"));
		}
		
	}
}
