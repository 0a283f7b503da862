/*
 * Asks for a comment when saving a deck, with a favourite check box, save and cancel buttons, and
 * a multiline input limited to 30 characters. InitBody creates the buttons and check box first,
 * because the check label is parented to the check box clip and the input setup receives the save
 * button. The favourite state is simply the visibility of the check mark clip. Comment reads and
 * writes the input text.
 */
using pumpkin.display;
using pumpkin.text;
using pumpkin.swf;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Alerts
{
    public class InputStockDeckCommentAlert : AbstractAlert
    {
        /// <summary>
        /// This value is used both as the input limit and as the second placeholder of the prompt
        /// message, so the shown limit matches the enforced one.
        /// </summary>
        private const int MAX_LENGTH = 30;

        private InputTextView mInput_mc;
        private MovieClip mCheck_btn;
        private MovieClip mChecked_mc;
        private AlertButton mSave_btn;

        private UIButton mCheckButton;

        public InputStockDeckCommentAlert(string deckname, System.Action<IAlert, int> callback) : base(callback)
        {
            InitBody(deckname);
            Layout();
        }

        /// <summary>
        /// No separate flag is kept; the check mark's visibility is the state itself.
        /// </summary>
        public bool CheckedFavorite
        {
            get { return mChecked_mc.visible; }
            set { mChecked_mc.visible = value; }
        }

        public override void Destroy()
        {
            // This releases the check box handler and the input view before the base teardown
            // runs.
            mCheckButton.Destroy();
            mInput_mc.Destroy();
            mInput_mc = null;
            base.Destroy();
        }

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
            MovieClip alert_mc = (MovieClip)Linkage("InputDeckStorageCommentAlertView");
            return alert_mc.getChildByName<MovieClip>("body_mc");
        }

        private void InitBody(string deckname)
        {
            InitLines();
            AddTitle(AlertDefinition.EnumToTitle(AlertDefinition.Title.DECK_SAVE), 53);
            // The message receives the deck name as its first placeholder and the length limit as
            // its second.
            AddMessage(string.Format(AlertDefinition.EnumToMessage(AlertDefinition.Message.STOCK_DECK_SAVE_POSSIBLE), deckname, MAX_LENGTH), 305);
            AddButtons(AlertDefinition.EnumToLabel(AlertDefinition.Label.SAVE), AlertDefinition.EnumToLabel(AlertDefinition.Label.CLOSE));
            // The label is placed at (145, 45) inside the check box clip, so it moves with the
            // check box. This needs mCheck_btn, which AddButtons sets.
            AddTextField(145, 45, "お気に入りとして保存", mCheck_btn);
            AddInputField(mSave_btn);
        }

        private void AddButtons(string positiveLabel, string negativeLabel)
        {
            // Save and cancel map to the positive and negative indexes and are bound to clips
            // already placed in the asset.
            mSave_btn = AddAlertButton(POSITIVE_INDEX, positiveLabel, AlertButtonStyle.DARK_BROWN_2, AppDisplayObjectContainer.AsMovieClip(mBody_mc, "yes_btn"));
            AddAlertButton(NEGATIVE_INDEX, negativeLabel, AlertButtonStyle.LIGHT_BROWN_2, AppDisplayObjectContainer.AsMovieClip(mBody_mc, "no_btn"));

            mCheck_btn = AppDisplayObjectContainer.AsMovieClip(mBody_mc, "check_btn");
            mChecked_mc = AppDisplayObjectContainer.AsMovieClip(mCheck_btn, "checked_mc");
            // CheckedFavorite reads this same visibility, so this line flips the check mark from
            // whatever state it has in the asset.
            mChecked_mc.visible = !this.CheckedFavorite;
            mCheckButton = new UIButton(mCheck_btn, sender =>
            {
                // A tap toggles the mark, and the property assignment then writes the same value
                // back.
                mChecked_mc.visible = !mChecked_mc.visible;
                this.CheckedFavorite = mChecked_mc.visible;

            });
        }

        private void AddTextField(float toX, float toY, string message, MovieClip parent_mc)
        {
            TextFormat textFormat = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, 42, TextFieldAlign.LEFT, wordWrap: true, lineHeight: 1.2f);
            UnityTTFBitmapTextField field = ReversidText.CreateField(textFormat);
            // The label has a fixed width of 500 units with word wrap on, so longer text breaks
            // onto further lines instead of widening the label.
            field.width = 500;
            field.text = message;
            field.x = toX;
            field.y = toY;
            parent_mc.addChild(field);
        }

        private void AddInputField(AlertButton positive_btn)
        {
            mInput_mc = new InputTextView(AppDisplayObjectContainer.AsMovieClip(mBody_mc, "input_mc"), true, 50, MAX_LENGTH);
            mInput_mc.InputField.multiline = true;
            mInput_mc.InputField.textFormat.wordWrap = true;
            mInput_mc.InputField.textFormat.align = TextFieldAlign.LEFT;
            mInput_mc.InputField.textFormat.swfTTFLineMultiplier = 1.1f;
            mBody_mc.addChild(mInput_mc);

            // The save button is enabled whenever the change callback runs, regardless of the
            // text.
            SetUpInputField(mInput_mc, positive_btn, 0, delegate ()
            {
                positive_btn.Enabled = true;
            });

            // The alert starts with an empty comment, whatever text the asset field held.
            this.Comment = string.Empty;
        }
    }
}
