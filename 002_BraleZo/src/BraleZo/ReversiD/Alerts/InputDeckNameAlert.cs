/*
 * Prompts for a deck name with a single input view, plus close and save buttons, and pre-fills the
 * view from the constructor argument. The input view only exists after InitBody, so the pre-fill
 * happens after InitBody and before Layout. DeckName exposes the typed text read-only.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Alerts
{
    public class InputDeckNameAlert : AbstractAlert
    {
        private InputDeckNameView mInput_mc;
        private AlertButton mComplete_btn;

        public InputDeckNameAlert(string deckName, System.Action<IAlert, int> callback) : base(callback)
        {
            InitBody();
            // A null name becomes an empty string, so the view never receives null.
            mInput_mc.Text = deckName ?? string.Empty;
            Layout();
        }

        public override void Destroy()
        {
            mInput_mc.Destroy();
            mInput_mc = null;
            base.Destroy();
        }

        public string DeckName
        {
            get { return mInput_mc.Text; }
        }

        override protected void AlignAssets()
        {
            AlignTitleLine();
        }

        override protected MovieClip CreateBody()
        {
            // This uses the same asset as the username prompt; only the title, message and button
            // label differ.
            MovieClip alert_mc = (MovieClip)Linkage("InputUsernameAlertView");
            return alert_mc.getChildByName<MovieClip>("body_mc");
        }

        private void InitBody()
        {
            InitLines();
            AddTitle(AlertDefinition.EnumToTitle(AlertDefinition.Title.DECK_NAME_INPUT), 53);
            AddMessage(AlertDefinition.EnumToMessage(AlertDefinition.Message.DECK_NAME_INPUT), 305);
            AddButtons();
            AddInputField(mComplete_btn);
        }

        private void AddButtons()
        {
            // Both buttons are bound to clips already placed in the asset, so their positions come
            // from the asset rather than from code.
            AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, AppDisplayObjectContainer.AsMovieClip(mBody_mc, "close_btn"), false, CLOSE_LABEL);
            mComplete_btn = AddAlertButton(POSITIVE_INDEX, AlertDefinition.EnumToLabel(AlertDefinition.Label.SAVE), AlertButtonStyle.DARK_BROWN_1, AppDisplayObjectContainer.AsMovieClip(mBody_mc, "complete_btn"));
        }

        private void AddInputField(AlertButton positive_btn)
        {
            mInput_mc = new InputDeckNameView(AppDisplayObjectContainer.AsMovieClip(mBody_mc, "input_mc"));
            mBody_mc.addChild(mInput_mc);

            // No change callback is passed here, unlike in the comment alerts.
            SetUpInputField(mInput_mc, positive_btn, 1, null);
        }
    }
}
