/*
 * Provides a FriendCell variant for incoming friend requests. It loads the "FriendRequestCell"
 * asset and, in place of the single cell button, adds yes and no buttons. Each button reports this
 * cell together with true or false to a two-argument select callback. The base class receives a
 * null select callback, so the single-button selection path is not wired. Enabled is redefined to
 * drive both buttons.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views
{
    /// <summary>
    /// フレンド申請セル
    /// </summary>
    public class FriendRequestCell : FriendCell
    {

        /// <summary>
        /// Assigned only after the base constructor has finished, so it is still null while
        /// AddButton runs. The button lambdas read it at tap time, so they see the assigned value.
        /// </summary>
        private Action<ITableCell, bool> mSelectCallback;

        private UIShiftDownButton mYesButton;
        private UIShiftDownButton mNoButton;

        /// <summary>
        /// フレンド申請セルを生成し、初期化を行う
        /// </summary>
        public FriendRequestCell() : this(null, null, null)
        {
            //NOP
        }

        /// <summary>
        /// フレンド申請セルを生成し、初期化を行う
        /// </summary>
        /// <param name="leaderCareSelectCallback">カード選択処理を行ったときに呼ばれるコールバック処理</param>
        /// <param name="selectCallback">選択処理を行ったときに呼ばれるコールバック処理</param>
        /// <param name="helperCardCallback">かばん持ちカード選択処理を行ったときに呼ばれるコールバック処理</param>
        public FriendRequestCell(Action<ITableCell> leaderCareSelectCallback,
            Action<ITableCell, bool> selectCallback,
            Action<ITableCell, ImmutableCardModel> helperCardCallback)
            : base(leaderCareSelectCallback, null, helperCardCallback)
        {
            mSelectCallback = selectCallback;
        }

        /// <summary>
        /// ボタンのアクティブ状態
        /// </summary>
        public override bool Enabled
        {
            // Reports the yes button's state; the setter changes both buttons and leaves the
            // inherited cell button and overlay untouched.
            get { return mYesButton.Enabled; }
            set
            {
                mYesButton.Enabled = value;
                mNoButton.Enabled = value;
            }
        }

        /// <summary>
        /// 情報の更新を行う
        /// </summary>
        /// <param name="friend">フレンド情報</param>
        /// <param name="isLastHighestClass">リストに表示されるクラス情報にランクマッチの最高クラスを使用するか</param>
        public override void Update(ImmutableFriendModel friend, bool isLastHighestClass = true)
        {
            // Forwards to FriendCell.Update without changes.
            base.Update(friend, isLastHighestClass);
        }

        protected override MovieClip CreateAsset()
        {
            // Selected by the virtual CreateAsset call in FriendCell.AddChildren.
            return LinkageSWF.CreateMovieClip(LinkageSWF.FRIEND, "FriendRequestCell");
        }

        /// <summary>
        /// Replaces the base AddButton, so mButton and mCell_btn are never set for this cell.
        /// </summary>
        protected override void AddButton()
        {
            var yesButton_mc = mAsset_mc.AsMovieClip("yes_btn");
            // mSelectCallback is null with the parameterless constructor, in which case a tap on
            // either button does nothing.
            mYesButton = new UIShiftDownButton(yesButton_mc, sender => { if (mSelectCallback != null) mSelectCallback(this, true); });

            var noButton_mc = mAsset_mc.AsMovieClip("no_btn");
            // The no button passes false; the yes button passes true.
            mNoButton = new UIShiftDownButton(noButton_mc, sender => { if (mSelectCallback != null) mSelectCallback(this, false); });
        }
    }
}
