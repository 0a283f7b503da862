/*
 * Builds a confirmation alert that shows a deck rule for an event. The rule text is shown in a
 * recoloured message, a fixed note sits in the footer, and a single YES button closes the alert.
 * The constructor stores the rule text before building the body, because InitBody reads it.
 * AlignAssets stacks the message and the second divider under the title line. Destroy undoes the
 * message colour and hands the pooled note field back to TTFCache.
 */
using System;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;

namespace BraleZo.ReversiD.Alerts
{
    public class EventDeckRuleAlert : AbstractAlert
    {
        // ===========================================================
        // Fields
        // ===========================================================

        private string mMessage;
        /// <summary>
        /// Borrowed from TTFCache in AddNote and handed back to it in Destroy, so it must not be
        /// destroyed anywhere else.
        /// </summary>
        private UnityTTFBitmapTextField mNote_txt;

        // ===========================================================
        // Constructor
        // ===========================================================

        public EventDeckRuleAlert(String deckReguration, Action<IAlert, int> callback) : base(callback)
        {
            // Must be assigned before InitBody runs, because AddMessage inside InitBody reads this
            // field.
            mMessage = deckReguration;

            InitBody();
            Layout();
        }

        // ===========================================================
        // Methods from SuperClasses
        // ===========================================================

        public override void Destroy()
        {
            // InitBody recoloured the message, so the default colour is put back before the base
            // class tears the alert down.
            mMessage_mc.SetDefaultColor();

            // Hands back the field taken with TTFCache.Get under TTFCacheKey.COMMON so it can be
            // reused.
            TTFCache.Cache(mNote_txt);

            base.Destroy();
        }

        protected override MovieClip CreateBody()
        {
            MovieClip mc = Linkage("AlertView");
            return mc.getChildByName<MovieClip>("body_mc");
        }

        protected override void AlignAssets()
        {
            AlignTitleLine();

            // Places each part relative to the one above it. For example, if the first line is at
            // y 100 and the message is 80 tall, the message goes to 165 and the second line to
            // 295.
            mMessage_mc.y = mHLine_1_mc.y + 65f;
            mHLine_2_mc.y = mMessage_mc.y + mMessage_mc.TextHeight + 50f;

            // The footer, which holds the note and the button, is placed after the second divider,
            // so it moves with the message height.
            AlignFooter(mHLine_2_mc);
        }

        // ===========================================================
        // Methods
        // ===========================================================

        private void InitBody()
        {
            InitLines();

            //title
            string title = AlertDefinition.EnumToTitle(AlertDefinition.Title.DECK_RULE);
            AddTitle(title, 53);

            //message
            AddMessage(mMessage, 305f);
            // The colour is passed as a hex literal through ColorUtils.HexToColor and is reset in
            // Destroy.
            mMessage_mc.SetColor(ColorUtils.HexToColor(0xEB6100));

            AddNote();

            //buttons
            AddButtons();
        }

        private void AddNote()
        {
            // Left-aligned 32 pt gothic in dark brown with a 1.2 line multiplier, spanning the
            // inner width of the alert.
            TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, 32, TextFieldAlign.LEFT, true, 1.2f);
            mNote_txt = TTFCache.Get(TTFCacheKey.COMMON, format);
            mNote_txt.x = InnerLeft;
            mNote_txt.width = InnerWidth;
            mNote_txt.text = "上記デッキルールに沿ったデッキを組む必要があります。 ";

            // Added to the footer, not the body, so AlignFooter moves the note along with the
            // button.
            mFooter_mc.addChild(mNote_txt);
        }

        private void AddButtons()
        {
            AlertButton posiBtn = AddAlertButton(POSITIVE_INDEX, AlertDefinition.EnumToLabel(AlertDefinition.Label.YES), AlertButtonStyle.DARK_BROWN_2, null);
            // Centres the only button horizontally. For example, a body 600 wide and a button 200
            // wide give x = 200.
            posiBtn.x = (mBody_mc.width - posiBtn.width) * 0.5f;
            posiBtn.y = 114f;
            posiBtn.Button.Update(6f);
        }
    }
}
