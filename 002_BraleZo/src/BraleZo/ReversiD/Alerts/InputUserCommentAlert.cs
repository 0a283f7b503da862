/*
 * Builds an alert in which the user types a short comment of up to MAX_LENGTH characters. The body
 * comes from the InputUserCommentAlertView linkage, and a close button and a completion button sit
 * in it. The buttons are created before the input field, because the field setup needs the
 * completion button. Through the Comment property, callers can preload the text before showing the
 * alert and read it back afterwards. Destroy releases the input view before the base teardown.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.text;

namespace BraleZo.ReversiD.Alerts
{
    public class InputUserCommentAlert : AbstractAlert
    {
        /// <summary>
        /// A single limit used twice: it fills the placeholder in the instruction message and caps
        /// the input field length, so both always agree.
        /// </summary>
        public const int MAX_LENGTH = 30;

        // ===========================================================
        // Fields
        // ===========================================================

        private InputTextView mInput_mc;

        /// <summary>
        /// Kept so it can be passed to AddInputField; it is the button that SetUpInputField
        /// enables.
        /// </summary>
        private AlertButton mComplete_btn;

        // ===========================================================
        // Constructor
        // ===========================================================

        public InputUserCommentAlert(Action<IAlert, int> callback) : base(callback)
        {
            InitBody();
            Layout();
        }

        // ===========================================================
        // Methods from SuperClasses
        // ===========================================================

        public override void Destroy()
        {
            // The input view is created here rather than by the base class, so it is destroyed
            // here before the base cleanup.
            mInput_mc.Destroy();
            mInput_mc = null;

            base.Destroy();
        }

        // ===========================================================
        // Getter and Setter Methods
        // ===========================================================

        public String Comment
        {
            // Reads and writes straight through to the input view, so it is only valid between
            // construction and Destroy.
            get { return mInput_mc.Text; }
            set { mInput_mc.Text = value; }
        }

        protected override void AlignAssets()
        {
            // Only the title line is realigned; the other parts keep the positions set in the SWF
            // body.
            AlignTitleLine();
        }


        protected override MovieClip CreateBody()
        {
            MovieClip mc = Linkage("InputUserCommentAlertView");
            return mc.getChildByName<MovieClip>("body_mc");
        }

        // ===========================================================
        // Methods
        // ===========================================================

        private void InitBody()
        {
            InitLines();

            //title
            AddTitle(AlertDefinition.EnumToTitle(AlertDefinition.Title.INPUT_USER_COMMENT), 53);

            //message
            AddMessage(String.Format(AlertDefinition.EnumToMessage(AlertDefinition.Message.INPUT_USER_COMMENT), MAX_LENGTH), 305f);

            // Must run before AddInputField, which receives mComplete_btn and would get null if
            // the order were swapped.
            AddButtons();

            AddInputField(mComplete_btn);
        }

        private void AddButtons()
        {
            // Both buttons use existing clips in the body, found by name, rather than newly
            // created ones.
            AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, AppDisplayObjectContainer.AsMovieClip(mBody_mc, "close_btn"), false, CLOSE_LABEL);

            mComplete_btn = AddAlertButton(POSITIVE_INDEX, AlertDefinition.EnumToLabel(AlertDefinition.Label.INPUT_COMPLETE), AlertButtonStyle.DARK_BROWN_1, AppDisplayObjectContainer.AsMovieClip(mBody_mc, "complete_btn"));
        }

        private void AddInputField(AlertButton positive_btn)
        {
            // The view wraps the body's input_mc clip and is handed MAX_LENGTH, so the typing
            // limit matches the message.
            mInput_mc = new InputTextView(AppDisplayObjectContainer.AsMovieClip(mBody_mc, "input_mc"), true, 50, MAX_LENGTH);
            mInput_mc.InputField.multiline = true;
            mInput_mc.InputField.textFormat.wordWrap = true;
            mInput_mc.InputField.textFormat.align = TextFieldAlign.LEFT;
            mInput_mc.InputField.textFormat.swfTTFLineMultiplier = 1.1f;

            // The input view is added to the body before SetUpInputField wires it to the
            // completion button.
            mBody_mc.addChild(mInput_mc);
            // The callback sets the completion button's Enabled to true.
            SetUpInputField(mInput_mc, positive_btn, 0, () => {
                positive_btn.Enabled = true;
            });
        }
    }
}
