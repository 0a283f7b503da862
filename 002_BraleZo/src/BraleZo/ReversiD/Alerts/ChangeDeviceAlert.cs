/*
 * Offers the data-transfer choices: a close button, passcode and Facebook buttons added through
 * AddAlertButton, and notes and transfer-flow buttons wrapped in UIButton instances that this
 * class keeps. Each choice is told apart by one of the index constants.
 */
using pumpkin.display;
using pumpkin.text;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Alerts {
    public class ChangeDeviceAlert : AbstractAlert {

        /// <summary>
        /// Choice indices; they must stay distinct so the int reported with the alert identifies
        /// which button was pressed.
        /// </summary>
        public const int	PASSCODE_INDEX          = 1;
        public const int	FACEBOOK_INDEX          = 2;
        public const int	NOTES_INDEX             = 3;
        public const int	CHANGE_DEVICE_FLOW_INDEX= 4;

        private UIButton    mNoteButton;
        private UIButton    mChangeDeviceFlowButton;

        public ChangeDeviceAlert(System.Action<IAlert, int> callback) : base(callback) {
            InitBody();
            Layout();
        }

        /// <summary>
        /// The two UIButton wrappers are held only in this class's fields, so they are destroyed
        /// here.
        /// </summary>
        public override void Destroy() {
            base.Destroy();
            mNoteButton.Destroy();
            mChangeDeviceFlowButton.Destroy();
        }

        protected override MovieClip CreateBody() {
            MovieClip alert  = Linkage("ChangeDeviceAlertView");
            // The body is the body_mc child of the ChangeDeviceAlertView linkage; InitBody looks
            // up its named button clips.
            MovieClip body   = alert.getChildByName<MovieClip>("body_mc");

            return body;
        }

        private void InitBody() {

            AddTitle("データの引継ぎ", 53);

            // 閉じるボタン
            AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, mBody_mc.AsMovieClip("close_btn"), false);

            // 引継ぎパスワードボタン
            AddAlertButton(PASSCODE_INDEX, "引継ぎパスワード", AlertButtonStyle.DARK_BROWN_1, mBody_mc.AsMovieClip("passcode_btn"));

            // Facebook連携ボタン
            AddAlertButton(FACEBOOK_INDEX, "Facebook連携", AlertButtonStyle.DARK_BROWN_1, mBody_mc.AsMovieClip("facebook_btn"));

            // お知らせ
            MovieClip noteBtn = mBody_mc.AsMovieClip("notes_btn");
            mNoteButton = new UIButton(noteBtn,
            (UIButton sender) => {
                // The index is stored in SelectedIndex before Close(), so it is already set when
                // the close is processed.
                SelectedIndex = NOTES_INDEX;
                Close();
            });

            // データ引継ぎ
            MovieClip changeDeviceFlowBtn = mBody_mc.AsMovieClip("changeDeviceFlow_btn");
            mChangeDeviceFlowButton = new UIButton(changeDeviceFlowBtn,
            (UIButton sender) => {
                SelectedIndex = CHANGE_DEVICE_FLOW_INDEX;
                Close();
            });
        }
    }
}
