/*
 * Collects a contact ID and an eight-character passcode through two input views, and enables the
 * complete button only when both are filled. InitBody adds the labels and buttons first, because
 * each input setup hands the complete button and the shared ValidateCompleteButton check to
 * SetUpInputField. It then records a keyboard offset based on where the contact ID field sits.
 * ContactId and Passcode read the typed text of each view.
 */
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Alerts
{
    public class InputPasscodeAlert : AbstractAlert
    {
        /// <summary>
        /// The passcode must reach at least this length before completion is enabled, and the
        /// passcode view is also given this value as its limit. The contact ID only needs to be
        /// non-empty and is capped at 11.
        /// </summary>
        public const int PASSCODE_LENGTH = 8;
        public const int CONTACT_ID_MAX_LENGTH = 11;

        private InputContactIdView mInputContactId_mc;
        private InputPasscodeView mInputPasscode_mc;
        private AlertButton mComplete_btn;

        public InputPasscodeAlert(System.Action<IAlert, int> callback) : base(callback)
        {
            InitBody();
            Layout();
        }

        public override void Destroy()
        {
            base.Destroy();
            mInputContactId_mc.Destroy();
            mInputContactId_mc = null;
            mInputPasscode_mc.Destroy();
            mInputPasscode_mc = null;
        }

        public string ContactId
        {
            get { return mInputContactId_mc.Text; }
        }

        public string Passcode
        {
            get { return mInputPasscode_mc.Text; }
        }

        override protected MovieClip CreateBody()
        {
            MovieClip alert_mc = (MovieClip)Linkage("InputPasscodeAlertView");
            return alert_mc.getChildByName<MovieClip>("body_mc");
        }

        override protected void AlignAssets()
        {
            AlignTitleLine();
        }

        private void InitBody()
        {
            InitLines();
            AddTitle("引継ぎパスワードの入力", 53);
            AddMessage("事前に発行したお問い合わせID・引継ぎパスワードを入力してください。", 305);
            AddLabels();
            AddButtons();
            AddInputPasscodeField();
            AddInputContactIdField();
            // This must run after AddInputContactIdField because it reads that field's y. The
            // offset is half of that y, negated and scaled: a field at y 600 with a scale of 1
            // gives -300.
            mKeyboardOpenY = -mInputContactId_mc.y * 0.5f * LayoutUtils.MIN_SCALE;
        }

        private void AddLabels()
        {
            // One format serves both labels. Each label spans the inner width, so the centred text
            // sits in the middle of the body, at fixed heights of 505 and 730.
            TextFormat labelTF = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, 42, TextFieldAlign.CENTER, wordWrap: false, lineHeight: 1.2f);
            UnityTTFBitmapTextField label = ReversidText.CreateField(labelTF);
            label.width = InnerWidth;
            label.x = InnerLeft;
            label.y = 505;
            label.text = "お問い合わせID";
            mBody_mc.addChild(label);

            label = ReversidText.CreateField(labelTF);
            label.width = InnerWidth;
            label.x = InnerLeft;
            label.y = 730;
            label.text = "引継ぎパスワード";
            mBody_mc.addChild(label);
        }

        private void AddButtons()
        {
            AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, AppDisplayObjectContainer.AsMovieClip(mBody_mc, "close_btn"), false, CLOSE_LABEL);
            mComplete_btn = AddAlertButton(POSITIVE_INDEX, "入力完了", AlertButtonStyle.DARK_BROWN_1, AppDisplayObjectContainer.AsMovieClip(mBody_mc, "complete_btn"));
        }

        private void AddInputPasscodeField()
        {
            mInputPasscode_mc = new InputPasscodeView(AppDisplayObjectContainer.AsMovieClip(mBody_mc, "inputPasscode_mc"), 75, PASSCODE_LENGTH);
            mBody_mc.addChild(mInputPasscode_mc);
            // Both fields register the same validator, so whichever field triggers it re-checks
            // both fields together.
            SetUpInputField(mInputPasscode_mc, mComplete_btn, PASSCODE_LENGTH, ValidateCompleteButton);
        }

        private void AddInputContactIdField()
        {
            mInputContactId_mc = new InputContactIdView(AppDisplayObjectContainer.AsMovieClip(mBody_mc, "inputUserId_mc"), 75, CONTACT_ID_MAX_LENGTH);
            mBody_mc.addChild(mInputContactId_mc);
            SetUpInputField(mInputContactId_mc, mComplete_btn, CONTACT_ID_MAX_LENGTH, ValidateCompleteButton);
        }

        private void ValidateCompleteButton()
        {
            // The button stays disabled while the contact ID is empty or the passcode is short.
            // For example, a seven-character passcode keeps it off even when an ID has been
            // entered.
            if (mInputContactId_mc.Text.Length == 0 || mInputPasscode_mc.Text.Length < PASSCODE_LENGTH)
            {
                mComplete_btn.Enabled = false;
                return;
            }

            mComplete_btn.Enabled = true;
        }
    }
}
