/*
 * Asks for a user name alongside a terms link and an agreement check box, with one input-complete
 * button. The terms button closes the keyboard, records TERMS_INDEX as the selection and closes
 * the alert. Both check box taps and input edits go through UpdateOKButton. AlignAssets shifts the
 * input, check box, terms link, second rule and OK button down together by one fixed amount.
 */
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Alerts
{
    public class InputUsernameAndTermsAlert : AbstractAlert
    {
        /// <summary>
        /// This index is kept apart from the button indexes, so a close through the terms link can
        /// be told apart from completion.
        /// </summary>
        public const int TERMS_INDEX = 10;

        private UIButton mTermsButton;
        private UIButton mCheckButton;
        private InputUsernameView mInput_mc;
        private AlertButton mOK_btn;
        private MovieClip mCheck_btn;
        private MovieClip mChecked_mc;
        private MovieClip mTerms_btn;

        public InputUsernameAndTermsAlert(System.Action<IAlert, int> callback) : base(callback)
        {
            InitBody();
            Layout();
        }

        /// <summary>
        /// The agreement state is the check mark's visibility rather than a separate field.
        /// </summary>
        public bool CheckedTerm
        {
            get{ return mChecked_mc.visible; }
            set{ mChecked_mc.visible = value; }
        }

        public override void Destroy()
        {
            base.Destroy();
            mTermsButton.Destroy();
            mCheckButton.Destroy();
            mInput_mc.Destroy();
            mInput_mc = null;
        }

        public string Username
        {
            get { return mInput_mc.Text; }
            set { mInput_mc.Text = value; }
        }

        public bool ValidateUsername
        {
            get { return mInput_mc.Valid; }
        }

        override protected void AlignAssets()
        {
            AlignTitleLine();

            // All five items move by the same 110 units, so their spacing relative to one another,
            // as laid out in the asset, stays the same.
            float dy = 110f;
            mInput_mc.y += dy;
            mCheck_btn.y += dy;
            mTerms_btn.y += dy;
            mHLine_2_mc.y += dy;
            mOK_btn.y += dy;
            mOK_btn.Button.Update(6f);
        }

        override protected MovieClip CreateBody()
        {
            MovieClip alert_mc = (MovieClip)Linkage("InputUsernameAndTermsAlert");
            return alert_mc.getChildByName<MovieClip>("body_mc");
        }

        private void InitBody()
        {
            InitLines();
            AddTitle(AlertDefinition.EnumToTitle(AlertDefinition.Title.USER_NAME_INPUT), 53);
            AddMessage(AlertDefinition.EnumToMessage(AlertDefinition.Message.USER_NAME_INPUT_FIRST), 325);
            AddButtons();
            AddInputField(mOK_btn);
        }

        private void AddButtons()
        {
            mOK_btn = AddAlertButton(POSITIVE_INDEX, AlertDefinition.EnumToLabel(AlertDefinition.Label.INPUT_COMPLETE), AlertButtonStyle.DARK_BROWN_2, AppDisplayObjectContainer.AsMovieClip(mBody_mc, "ok_btn"));

            mTerms_btn = AppDisplayObjectContainer.AsMovieClip(mBody_mc, "terms_btn");
            mCheck_btn = AppDisplayObjectContainer.AsMovieClip(mBody_mc, "check_btn");
            mChecked_mc = AppDisplayObjectContainer.AsMovieClip(mCheck_btn, "checked_mc");
            mChecked_mc.visible = this.CheckedTerm;
            // The keyboard is closed first. SelectedIndex is then set before Close, so the index
            // is already in place when the alert closes.
            mTermsButton = new UIButton(mTerms_btn, sender =>
            {
                mInput_mc.CloseKeyboard();
                SelectedIndex = TERMS_INDEX;
                Close();
            });
            mCheckButton = new UIButton(mCheck_btn, sender =>
            {
                // This toggles the mark and then refreshes the OK button.
                mChecked_mc.visible = !mChecked_mc.visible;
                this.CheckedTerm = mChecked_mc.visible;
                UpdateOKButton();
            });
        }

        private void AddInputField(AlertButton positive_btn)
        {
            mInput_mc = new InputUsernameView(AppDisplayObjectContainer.AsMovieClip(mBody_mc, "input_mc"));
            // When the asset provides a text field, it is lifted 13 units within its view;
            // otherwise the code only logs an error and carries on.
            if (mInput_mc.InputField != null)
            {
                mInput_mc.InputField.y -= 13f;
            }
            else
            {
                Debug.LogError("InputField is null.");
            }
            mBody_mc.addChild(mInput_mc);
            SetUpInputField(mInput_mc, positive_btn, 1, delegate()
            {
                UpdateOKButton();
            });
        }

        /// <summary>
        /// The OK button follows the input view's Valid flag alone; the check box state plays no
        /// part in this test.
        /// </summary>
        private void UpdateOKButton()
        {
            mOK_btn.Enabled = mInput_mc.Valid;
        }

    }
}
