/*
 * Shows one gift: its title, a reward cell and a text with its dates, then buttons that depend on
 * whether the gift is open. An opened gift shows its open time and only a close button; an
 * unopened one shows the distribution time and the receive deadline, with receive and close
 * buttons. AlignAssets stacks the reward, the date text and the second line below the title line.
 */
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;

namespace BraleZo.ReversiD.Alerts {
	public class GiftAlert : AbstractAlert {
		private IGift	mGift;

		private RewardCell       			mReward_mc;
		private UnityTTFBitmapTextField		mTime_txt;

		public GiftAlert(IGift gift, System.Action<IAlert, int> callback) : base(callback) {
			mGift = gift;
			InitBody();
			Layout();
		}
		
		protected override MovieClip CreateBody() {
			MovieClip alert  = Linkage("AlertView");
			MovieClip body   = alert.getChildByName<MovieClip>("body_mc");

			return body;
		}
		
		protected override void AlignAssets() {
			AlignTitleLine();

			// Falls back to y 300 when there is no first line; otherwise e.g. a line at 240 puts
			// the reward at 303 and the date text one cell height below.
			mReward_mc.y = (null == mHLine_1_mc) ? 300f : mHLine_1_mc.y + 63f;
			mTime_txt.y      = mReward_mc.y + mReward_mc.CellHeight;
			mHLine_2_mc.y    = mTime_txt.y + mTime_txt.getTextContainer().height + 60f;

			AlignFooter(mHLine_2_mc);
		}
		
		/*--------------------------------------------------------
		 * PRIVATE
		 *-------------------------------------------------------*/
		private void InitBody() {
			InitLines();
			AddTitle(mGift.Title, 48);
			
			// 報酬アイテム
			mReward_mc = new RewardCell();
			mReward_mc.Update(mGift.Reward, 42, 430);
			mBody_mc.addChild(mReward_mc);
			mReward_mc.x = 145;
			
			// 配布日・受取日
			string time = "";
			if (mGift.IsOpen()) {
				string receiveTime = DateTimeUtils.Format24LongFromUnixTime(mGift.OpenTime, true);
				time = "受取日時: " + receiveTime;
			} else {
				string distributionTime = DateTimeUtils.Format24LongFromUnixTime(mGift.ReceiveTime, true);
				// The deadline shown is ExpireTime minus 1000.0, not ExpireTime itself.
				string expireTime = DateTimeUtils.Format24LongFromUnixTime(mGift.ExpireTime - 1000.0, true);
				time = string.Format("配布日時: {0}\n受取期限: {1}", distributionTime,expireTime);
			}
			mTime_txt = CreateTextField(time);
			mBody_mc.addChild(mTime_txt);
			mTime_txt.width = InnerWidth;
			mTime_txt.x     = InnerLeft;
			
			// ボタン
			if (mGift.IsOpen()) {
				AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2);
			} else {
				string receive = AlertDefinition.EnumToLabel(AlertDefinition.Label.RECEIVE);
				string close   = AlertDefinition.EnumToLabel(AlertDefinition.Label.CLOSE);
				Add2ColumnButtons(receive, close);
			}
		}

		private static UnityTTFBitmapTextField CreateTextField(string text) {
			TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, 34, TextFieldAlign.CENTER, true, 1.5f);
			UnityTTFBitmapTextField field = ReversidText.CreateField(format);
			field.text = text;
			// Height is set to 50 line heights, each 34 times the format's line multiplier;
			// AlignAssets measures the text container rather than this height.
			field.height = (format.size * format.swfTTFLineMultiplier) * 50f;
			return field;
		}
	}
}
