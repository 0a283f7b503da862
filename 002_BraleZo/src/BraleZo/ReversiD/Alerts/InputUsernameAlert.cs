/*
 * Prompts for a user name with a single input view, plus close and input-complete buttons, and
 * pre-fills the view from the constructor argument. It follows the same build order as the
 * deck-name prompt and uses the same asset. InitBody creates the view, the pre-fill is applied,
 * and then Layout runs; Username exposes the text read-only.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Alerts
{
    public class InputUsernameAlert : AbstractAlert
    {
        private InputUsernameView mInput_mc;
        private AlertButton mComplete_btn;

        public InputUsernameAlert(string username, System.Action<IAlert, int> callback) : base(callback)
        {
            InitBody();
            // A null name becomes an empty string. This line must follow InitBody, because
            // InitBody is what creates mInput_mc.
            mInput_mc.Text = username ?? string.Empty;
            Layout();
        }

        public override void Destroy()
        {
            mInput_mc.Destroy();
            mInput_mc = null;
            base.Destroy();
        }

        public string Username
        {
            get { return mInput_mc.Text; }
        }

        override protected void AlignAssets()
        {
            AlignTitleLine();
        }

        override protected MovieClip CreateBody()
        {
            MovieClip alert_mc = (MovieClip)Linkage("InputUsernameAlertView");
            return alert_mc.getChildByName<MovieClip>("body_mc");
        }

        private void InitBody()
        {
            InitLines();
            AddTitle(AlertDefinition.EnumToTitle(AlertDefinition.Title.USER_NAME_INPUT), 53);
            // This uses the message for entering a new name, not the first-time message used by
            // the terms variant.
            AddMessage(AlertDefinition.EnumToMessage(AlertDefinition.Message.USER_NAME_INPUT_NEW), 305);
            AddButtons();
            AddInputField(mComplete_btn);
        }

        private void AddButtons()
        {
            AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, AppDisplayObjectContainer.AsMovieClip(mBody_mc, "close_btn"), false, CLOSE_LABEL);
            mComplete_btn = AddAlertButton(POSITIVE_INDEX, AlertDefinition.EnumToLabel(AlertDefinition.Label.INPUT_COMPLETE), AlertButtonStyle.DARK_BROWN_1, AppDisplayObjectContainer.AsMovieClip(mBody_mc, "complete_btn"));
        }

        private void AddInputField(AlertButton positive_btn)
        {
            mInput_mc = new InputUsernameView(AppDisplayObjectContainer.AsMovieClip(mBody_mc, "input_mc"));
            mBody_mc.addChild(mInput_mc);

            // No change callback is passed here; the enabled state of the button is left entirely
            // to SetUpInputField.
            SetUpInputField(mInput_mc, positive_btn, 1, null);
        }
    }
}
