/*
 * Builds the screen for entering another player's ID directly. It has an input field, a footer
 * with confirm and back buttons, and a button that shows the current user's own ID. Each edit to
 * the field re-checks validity to enable or disable confirm. Focus changes either move the asset
 * to y 0 or rerun Layout. Confirm closes the keyboard and then hands the field's Id to the search
 * callback.
 */
namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
    using pumpkin.display;
    using pumpkin.events;
    using pumpkin.text;
    using pumpkin.utils;
    using System;
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Assets;
    using BraleZo.ReversiD.Main.Models;
    using BraleZo.ReversiD.UIControls;
    using BraleZo.ReversiD.Utils;
    using BraleZo.ReversiD.Views;

    public class SearchFriendDirectView : AppDisplayObjectContainer
    {
        public SearchFriendDirectView(Action<string> searchCallback, Action backCallback, Action selectPlayerIdCallback)
        {
            // The button handlers call these fields directly with no null check, so a null
            // argument throws when its button is pressed.
            this.mConfirmCallback = searchCallback;
            this.mBackCallback = backCallback;
            this.mSelectPlayerIdCalblack = selectPlayerIdCallback;
            this.AddChildren();
            this.Layout();
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public override void Destroy()
        {
            this.mConfirmCallback = null;
            this.mBackCallback = null;
            this.mBackButton.Destroy();
            this.mBackButton = null;
            this.mConfirmButton.Destroy();
            this.mConfirmButton = null;
            this.mPlayerIdButton.Destroy();
            this.mPlayerIdButton = null;
            // The change handler is detached before the field is destroyed. Destroy dereferences
            // all three buttons and the field unchecked, as the constructor leaves them set.
            this.mInputField_mc.InputTextChangeEvent -= new EventHandler<InputTextChangeEventArg>(this.OnTextChanged);
            this.mInputField_mc.Destroy();
            this.mInputField_mc = null;
            this.mFooter_mc = null;
            base.Destroy();
        }

        /// <summary>
        /// 代理人ID
        /// </summary>
        public string FriendId
        {
            // Passes straight through to the input view's Id, the same value that confirm sends to
            // the search callback.
            get { return mInputField_mc.Id; }
            set { mInputField_mc.Id = value; }
        }

        /// <summary>
        /// レイアウト
        /// </summary>
        protected override void Layout()
        {
            base.Layout();
            // The footer is stretched to the stage width, then pinned to the bottom edge using its
            // height after fitting.
            LayoutUtils.FitToStageWidth(mFooter_mc);
            mFooter_mc.y = LayoutUtils.STAGE_H - mFooter_mc.height;

            var rect = LayoutUtils.RECT_EXCLUDE_PVP_NAV_BAR;
            // The input block is scaled against a 1024-wide design, so a content rect 768 wide
            // gives a scale of 0.75.
            var scale = rect.width / 1024f;

            Scale(mInput_mc, scale);
            mInput_mc.x = (LayoutUtils.STAGE_W - mInput_mc.width) * 0.5f;
            // Centres the block vertically in the content rect above the footer. With rect.y 100,
            // rect.height 900, footer 120 and block 300, y = (900 - 120 - 300) / 2 + 100 = 340.
            mInput_mc.y = (rect.height - mFooter_mc.height - mInput_mc.height) * 0.5f + rect.y;
        }

        /// <summary>
        /// 子要素を追加する
        /// </summary>
        private void AddChildren()
        {
            // The asset is loaded from the PvP ready library by this class's name. The helpers
            // below look up named children inside it, so it has to be added first.
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_READY, GetType().Name));
            this.AddFooter();
            this.AddInputField();
            this.AddPlayerId();
        }

        private void AddFooter()
        {
            mFooter_mc = AsMovieClip(mAsset_mc, "footer_mc");

            var confirmBtn_mc = AsMovieClip(mFooter_mc, "confirm_btn");
            mConfirmButton = new UIShiftDownButton(confirmBtn_mc, (UIButton sender) =>
            {
                mInputField_mc.CloseKeyboard();
                mConfirmCallback(mInputField_mc.Id);
            });
            // Confirm starts disabled and is enabled only by OnTextChanged once the field reports
            // Valid.
            mConfirmButton.Enabled = false;

            var backBtn_mc = AsMovieClip(mFooter_mc, "back_btn");
            mBackButton = new UIShiftDownButton(backBtn_mc, (UIButton sender) =>
            {
                mInputField_mc.CloseKeyboard();
                mBackCallback();
            });
        }

        private void AddInputField()
        {
            mInput_mc = AsMovieClip(mAsset_mc, "input_mc");

            var field_mc = AsMovieClip(mInput_mc, "field_mc");
            mInputField_mc = new InputUserIdView(field_mc);
            mInput_mc.addChild(mInputField_mc);

            var textFormat = this.mInputField_mc.InputField.textFormat;
            textFormat.color = ReversidText.COLOR_BROWN_ULTRA_LIGHT;
            this.mInputField_mc.InputField.textFormat = textFormat;

            this.mInputField_mc.InputTextChangeEvent += OnTextChanged;
            this.mInputField_mc.InputTextFocusEvent += OnTextFocus;

            // A click anywhere on this view clears stage focus, which takes focus away from the
            // input field.
            this.addEventListener(MouseEvent.CLICK, (CEvent e) =>
            {
                stage.focus = null;
            });
        }

        private void AddPlayerId()
        {
            var playerId_mc = AsMovieClip(mInput_mc, "playerId_btn");
            this.mPlayerIdButton = new UIShiftDownButton(playerId_mc, (UIButton sender) =>
            {
                this.mSelectPlayerIdCalblack();
            });

            // The user's own display ID is drawn centred in the number font at size 50, at a fixed
            // offset inside the button clip. Tapping the button runs mSelectPlayerIdCalblack.
            var format = ReversidText.CreateFormat(ReversidText.FONT_NUMBER, ReversidText.COLOR_YELLOW_LIGHT, 50, TextFieldAlign.CENTER, false, 1.2f);
            var playerIdField = ReversidText.CreateField(format);
            playerIdField.text = UserManager.Instance.User.DisplayUserUqId;
            playerIdField.x = 645f;
            playerIdField.y = 5f;
            playerId_mc.addChild(playerIdField);
        }

        /// <summary>
        /// 代理人ID入力中の時のイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="args">引数(IDの文字数が規定を超えているかの真偽値)</param>
        private void OnTextChanged(object sender, InputTextChangeEventArg args)
        {
            // Re-evaluated on every text change, so confirm turns off again as soon as the text
            // stops being Valid.
            this.mConfirmButton.Enabled = this.mInputField_mc.Valid;
        }

        /// <summary>
        /// 代理人ID入力フォーカスを当てた時のイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="args">引数(フォーカスを当て、フォーカスが外れたことを真とした真偽値)</param>
        private void OnTextFocus(object sender, InputTextFocusEventArg args)
        {
            // While the field has focus, the whole asset sits at y 0. When focus leaves, Layout is
            // rerun to restore the normal positions.
            if (args.IsFocus)
            {
                this.mAsset_mc.y = 0;
            }
            else
            {
                Layout();
            }
        }

        /// <summary>検索時の処理</summary>
        private Action<string> mConfirmCallback;
        /// <summary>戻る押下時の処理</summary>
        private Action mBackCallback;
        /// <summary>「あなたの仲間になってくれる方へ」押下時の処理</summary>
        private Action mSelectPlayerIdCalblack;
        /// <summary>検索ボタン</summary>
        private UIShiftDownButton mConfirmButton;
        /// <summary>戻るボタン</summary>
        private UIShiftDownButton mBackButton;
        /// <summary>あなたの仲間になってくれる方へボタン</summary>
        private UIShiftDownButton mPlayerIdButton;
        /// <summary>入力内容の背景</summary>
        private MovieClip mInput_mc;
        /// <summary>入力内容のフィールド</summary>
        private InputUserIdView mInputField_mc;
        /// <summary>フッター</summary>
        private MovieClip mFooter_mc;
    }
}
