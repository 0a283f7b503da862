/*
 * Shows a titled prompt with a multiline text field for a free comment, a close button and a
 * complete button. InitBody adds the buttons before the input field because the field setup is
 * handed the complete button, and Layout then positions everything. The Comment property reads and
 * writes the field's text directly.
 */
using pumpkin.display;
using pumpkin.text;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Alerts
{
    public class InputCommentAlert : AbstractAlert
    {
        private InputTextView mInput_mc;
        private AlertButton mComplete_btn;

        public InputCommentAlert(string title, string message, string positiveLabel, int maxLength, System.Action<IAlert, int> callback) : base(callback)
        {
            InitBody(title, message, positiveLabel, maxLength);
            Layout();
        }

        public override void Destroy()
        {
            mInput_mc.Destroy();
            mInput_mc = null;
            base.Destroy();
        }

        /// <summary>
        /// This is only usable between construction and Destroy, because Destroy nulls the input
        /// view behind it.
        /// </summary>
        public string Comment
        {
            get { return mInput_mc.Text; }
            set { mInput_mc.Text = value; }
        }

        override protected void AlignAssets()
        {
            AlignTitleLine();
        }

        override protected MovieClip CreateBody()
        {
            MovieClip alert_mc = (MovieClip)Linkage("InputUserCommentAlertView");
            return alert_mc.getChildByName<MovieClip>("body_mc");
        }

        private void InitBody(string title, string message, string positiveLabel, int maxLength)
        {
            InitLines();
            AddTitle(title, 53);
            // The message is a format string whose placeholder receives maxLength, so the prompt
            // can state the character limit.
            AddMessage(string.Format(message, maxLength), 305);
            AddButtons(positiveLabel);
            AddInputField(mComplete_btn, maxLength);
        }

        private void AddButtons(string positiveLabel)
        {
            AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, AppDisplayObjectContainer.AsMovieClip(mBody_mc, "close_btn"), false, CLOSE_LABEL);
            mComplete_btn = AddAlertButton(POSITIVE_INDEX, positiveLabel, AlertButtonStyle.DARK_BROWN_1, AppDisplayObjectContainer.AsMovieClip(mBody_mc, "complete_btn"));
        }

        private void AddInputField(AlertButton positive_btn, int maxLength)
        {
            // The view is bound to the input_mc clip already placed in the body and receives
            // maxLength as its limit. It is then switched to left-aligned, word-wrapped multiline
            // text.
            mInput_mc = new InputTextView(AppDisplayObjectContainer.AsMovieClip(mBody_mc, "input_mc"), true, 50, maxLength);
            mInput_mc.InputField.multiline = true;
            mInput_mc.InputField.textFormat.wordWrap = true;
            mInput_mc.InputField.textFormat.align = TextFieldAlign.LEFT;
            mInput_mc.InputField.textFormat.swfTTFLineMultiplier = 1.1f;
            mBody_mc.addChild(mInput_mc);

            // The change callback enables the complete button whenever it runs, regardless of what
            // the text contains.
            SetUpInputField(mInput_mc, positive_btn, 0, delegate ()
            {
                positive_btn.Enabled = true;
            });

            // The alert starts with an empty comment, whatever text the asset field held.
            this.Comment = string.Empty;
        }
    }
}
