/*
 * Shows an age-confirmation alert with three range buttons and a close button, plus a note giving
 * the date until which the setting stays valid. Each range button carries its number in Tag, and
 * the shared handler reads Tag back to call Select with 1, 2 or 3. The validity date is a Unix
 * time, formatted as yyyy/MM/dd. The body comes from the SetAgeRangeAlertView linkage.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;

namespace BraleZo.ReversiD.Alerts
{
    public class SetAgeRangeAlert : AbstractAlert
    {
        // ===========================================================
        // Fields
        // ===========================================================

        private double mValidTime;

        // ===========================================================
        // Constructor
        // ===========================================================

        public SetAgeRangeAlert(double validTime, Action<IAlert, int> callback)
            : base(callback)
        {
            // A Unix time, later formatted into the validity note.
            mValidTime = validTime;

            InitBody();
            Layout();
        }

        // ===========================================================
        // Methods from SuperClasses
        // ===========================================================
        protected override MovieClip CreateBody()
        {
            MovieClip mc = Linkage("SetAgeRangeAlertView");
            return mc.getChildByName<MovieClip>("body_mc");
        }

        // ===========================================================
        // Methods
        // ===========================================================

        private void InitBody()
        {
            //title
            AddTitle("年齢確認", 53);

            AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, AppDisplayObjectContainer.AsMovieClip(mBody_mc, "close_btn"), false, CLOSE_LABEL);

            // Finds the clips range_1_btn to range_3_btn, so the body must contain all three
            // names.
            for (int i = 1; i <= 3; i++)
            {
                MovieClip mc = AppDisplayObjectContainer.AsMovieClip(mBody_mc, "range_" + i + "_btn");
                // The buttons are not stored anywhere; each click reads its own Tag and calls
                // Select with that number.
                UIShiftDownButton button = new UIShiftDownButton(mc, sender => {
                    Select((int)sender.Tag);
                }, null);
                button.EnabledFrame = false;
                // Set after the handler is created, but the handler reads Tag only when a click
                // happens, so it sees this value.
                button.Tag = i;
            }

            // Unlike the pooled field in EventDeckRuleAlert, this text field is created directly
            // with ReversidText.CreateField.
            TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, 32, TextFieldAlign.LEFT, false, 1.2f);
            UnityTTFBitmapTextField comment = ReversidText.CreateField(format);
            mBody_mc.addChild(comment);

            comment.x = 140f;
            comment.y = 478f;
            // The date comes from mValidTime, formatted as a Unix time with the pattern
            // yyyy/MM/dd.
            comment.text = "＊設定は" + DateTimeUtils.FormatFromUnixTime(mValidTime, true, "yyyy/MM/dd") + "まで有効です。";
        }
    }
}
