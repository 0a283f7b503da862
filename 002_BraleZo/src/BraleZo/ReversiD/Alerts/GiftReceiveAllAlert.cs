/*
 * Builds a confirmation alert that offers three receive-all choices and a close button, stacked
 * vertically and centred in the body. The constructor stores the count and then builds the title,
 * message and buttons in InitBody. It then calls Layout, which reaches AlignAssets, so the buttons
 * must already exist because AlignAssets reads their positions and sizes. Each choice button is
 * registered under one of the public index constants.
 */
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Alerts
{
    public class GiftReceiveAllAlert : AbstractAlert
    {
        /// <summary>
        /// These are the index values passed to AddAlertButton for the three choice buttons. They
        /// are distinct, so each choice can be told apart from the others.
        /// </summary>
        public const int ALL = 0;
        public const int EXCLUDE_CARD = 1;
        public const int EXCLUDE_REINFORCE_CARD = 2;

        private AlertButton mAll_btn;
        private AlertButton mExcludeCard_btn;
        private AlertButton mExcludeReinforceCard_btn;
        private AlertButton mClose_btn;
        private int mMaxCount;

        public GiftReceiveAllAlert(int maxCount, System.Action<IAlert, int> callback) : base(callback)
        {
            // This must be set before InitBody, because InitBody formats the confirmation message
            // with it.
            mMaxCount = maxCount;
            InitBody();
            Layout();
        }

        public override void Destroy()
        {
            mAll_btn = null;
            mExcludeCard_btn = null;
            mClose_btn = null;
            base.Destroy();
        }

        override protected MovieClip CreateBody()
        {
            MovieClip alert_mc = (MovieClip)Linkage("AlertView");
            return alert_mc.getChildByName<MovieClip>("body_mc");
        }

        override protected void AlignAssets()
        {
            AlignTitleLine();
            // The second rule sits 60 units below the bottom of the message text, so a longer
            // message pushes the footer and everything after it further down.
            mHLine_2_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + 60;
            AlignFooter(mHLine_2_mc);

            // The buttons stack downward from the receive-all button with a 20-unit gap between
            // them. For example, if that button is at y 900 and each button is 100 high, the next
            // lands at 1020, then 1140, and the close button at 1260.
            mExcludeCard_btn.Button.SetY(mAll_btn.y + mAll_btn.height + 20);
            mExcludeReinforceCard_btn.Button.SetY(mExcludeCard_btn.y + mExcludeCard_btn.height + 20);
            mClose_btn.Button.SetY(mExcludeReinforceCard_btn.y + mExcludeReinforceCard_btn.height + 20);
        }

        private void InitBody()
        {
            InitLines();
            AddTitle(AlertDefinition.EnumToTitle(AlertDefinition.Title.GIFT_RECEIVE_ALL), 53);
            string message = AlertDefinition.EnumToMessage(AlertDefinition.Message.GIFT_RECEIVEALL_CONFIRM);
            AddMessage(string.Format(message, mMaxCount), 320);
            string all_label = AlertDefinition.EnumToLabel(AlertDefinition.Label.RECEIVE_ALL);
            mAll_btn = AddAlertButton(ALL, all_label, AlertButtonStyle.DARK_BROWN_1);
            // This centres the button horizontally: a body 800 wide and a button 500 wide give x =
            // (800 - 500) * 0.5 = 150.
            mAll_btn.x = (mBody_mc.width - mAll_btn.width) * 0.5f;
            string exclude_card_label = AlertDefinition.EnumToLabel(AlertDefinition.Label.RECEIVE_ALL_EXCLUDE_CARD);
            mExcludeCard_btn = AddAlertButton(EXCLUDE_CARD, exclude_card_label, AlertButtonStyle.DARK_BROWN_1);
            mExcludeCard_btn.x = (mBody_mc.width - mExcludeCard_btn.width) * 0.5f;
            string exclude_reinforce_card_label = AlertDefinition.EnumToLabel(AlertDefinition.Label.RECEIVE_ALL_EXCLUDE_REINFORCE_CARD);
            mExcludeReinforceCard_btn = AddAlertButton(EXCLUDE_REINFORCE_CARD, exclude_reinforce_card_label, AlertButtonStyle.DARK_BROWN_1);
            mExcludeReinforceCard_btn.x = (mBody_mc.width - mExcludeReinforceCard_btn.width) * 0.5f;
            mClose_btn = AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, null, true, CLOSE_LABEL);
        }
    }


}
