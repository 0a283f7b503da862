/*
 * Shows the user's contact ID and transfer passcode with two warning notes and a close button, all
 * at fixed vertical positions in the DisplayPasscodeAlertView body. The constructor builds every
 * field through InitBody before Layout, and AlignAssets adjusts only the title line.
 */
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Alerts {
    public class DisplayPasscodeAlert : AbstractAlert {

        public DisplayPasscodeAlert(string userId, string passcode, double expire, System.Action<IAlert, int> callback) : base(callback) {
            InitBody(userId, passcode, expire);
            Layout();
        }

        /// <summary>
        /// The body is the body_mc child of the DisplayPasscodeAlertView linkage, which also
        /// supplies the close_btn clip used in AddButtons.
        /// </summary>
        protected override MovieClip CreateBody() {
            MovieClip alert = Linkage("DisplayPasscodeAlertView");
            MovieClip body  = alert.getChildByName<MovieClip>("body_mc");

            return body;
        }

        protected override void AlignAssets() {
            AlignTitleLine();
        }

        private void InitBody(string userId, string passcode, double expire) {
            InitLines();

            AddTitle(AlertDefinition.EnumToTitle(AlertDefinition.Title.DISPLAY_PASSCODE), 50);
            AddUserIdAndPasscode(userId, passcode);
            AddNotes(expire);
            AddButtons();
        }

        private void AddUserIdAndPasscode(string userId, string passcode) {
            // Two formats: a 36-point gothic label and an 80-point mincho value, both centred and
            // unwrapped, each reused for both pairs.
            TextFormat label      = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC , ReversidText.COLOR_BROWN_DARK, 36, TextFieldAlign.CENTER, false, 1.2f);
            TextFormat body       = ReversidText.CreateFormat(ReversidText.FONT_MINCYO , ReversidText.COLOR_BROWN_DARK, 80, TextFieldAlign.CENTER, false, 1.2f);
            UnityTTFBitmapTextField field;

            // お問い合わせID
            field = ReversidText.CreateField(label);
            field.width = InnerWidth;
            field.x     = InnerLeft;
            field.y     = 300;
            field.text  = "お問い合わせID";
            mBody_mc.addChild(field);

            field = ReversidText.CreateField(body);
            field.width = InnerWidth;
            field.x     = InnerLeft;
            field.y     = 365;
            field.text = userId;
            mBody_mc.addChild(field);

            // 引継ぎパスワード
            field = ReversidText.CreateField(label);
            field.width = InnerWidth;
            field.x     = InnerLeft;
            field.y     = 463;
            field.text  = "引継ぎパスワード";
            mBody_mc.addChild(field);

            field = ReversidText.CreateField(body);
            field.width = InnerWidth;
            field.x     = InnerLeft;
            field.y     = 530;
            field.text  = passcode;
            mBody_mc.addChild(field);
        }

        private void AddNotes(double expire) {
            TextFormat format = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, 36, TextFieldAlign.LEFT, true, 1.4f);

            UnityTTFBitmapTextField text;

            // ※
            text = ReversidText.CreateField(format);
            text.width  = InnerWidth;
            text.x      = InnerLeft;
            text.y      = 680;
            text.text   = "※";
            mBody_mc.addChild(text);

            // テキスト
            text = ReversidText.CreateField(format);
            text.width  = InnerWidth - 40;
            text.height = 500;
            text.x      = InnerLeft + 40;
            text.y      = 680;
            text.text   = "引継ぎパスワードはゲームデータを引継ぐための大切な情報です。メモやスクリーンショット等で必ずお控えください。また第三者へ教えたり、公開などをすると、ゲームデータの引継ぎができなくなります。絶対に開示しないようご注意ください。";
            mBody_mc.addChild(text);

            // The second note gets its own copy of the format, so a change to one note's format
            // cannot reach the other's fields.
            format = format.clone();

            // ※
            text = ReversidText.CreateField(format);
            text.width  = InnerWidth;
            text.x      = InnerLeft;
            text.y      = 1045;
            text.text   = "※";
            mBody_mc.addChild(text);

            // テキスト
            text = ReversidText.CreateField(format);
            text.width  = InnerWidth - 40;
            text.height = 150;
            text.x      = InnerLeft + 40;
            text.y      = 1045;
            text.text   = "この引継ぎパスワードの有効期限は";

            // The expiry is formatted by DateTimeUtils.Format24LongFromUnixTime and appended on a
            // new line after the lead sentence, followed by the closing words.
            string expireString = DateTimeUtils.Format24LongFromUnixTime(expire, true);
            text.text += "\n" + expireString + " です。";
            mBody_mc.addChild(text);
        }

        private void AddButtons() {
            // 閉じるボタン
            AddCloseButton(AlertButtonStyle.LIGHT_BROWN_2, mBody_mc.AsMovieClip("close_btn"), false);
        }
    }
}
