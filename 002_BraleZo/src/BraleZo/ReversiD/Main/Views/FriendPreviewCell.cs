/*
 * Provides a FriendCell variant for previewing a friend that keeps only the upper part of the
 * cell. It passes no select or helper callback to the base class. After the base builds its
 * children, it hides the cell button, the helper row and the disabled overlay. It also lets the
 * caller recolor the piece on the leader card thumbnail.
 */
using System;
using pumpkin.events;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Views
{
    /// <summary>
    /// フレンドプレビューセル
    /// </summary>
    public class FriendPreviewCell : FriendCell
    {
        /// <summary>
        /// フレンドプレビューセルを生成し、初期化を行う
        /// </summary>
        public FriendPreviewCell() : this(null)
        {
            //NOP
        }

        /// <summary>
        /// フレンドプレビューセルを生成し、初期化を行う
        /// </summary>
        /// <param name="leaderCardCallback">カード選択処理を行ったときに呼ばれるコールバック処理</param>
        public FriendPreviewCell(Action<ITableCell> leaderCardCallback) : base(leaderCardCallback, null)
        {

        }

        /// <summary>
        /// サムネイルの駒の色更新
        /// </summary>
        public void UpdateThumbnailPieceColor(bool toWhite)
        {
            // mThumb_mc is created by Update, so this must only be called after Update.
            mThumb_mc.UpdatePieceColor(toWhite);
        }

        protected override void AddChildren()
        {
            // This override runs inside FriendCell's constructor. HideFooter must follow
            // base.AddChildren, because that call creates the clips it hides.
            base.AddChildren();
            HideFooter();
        }

        /// <summary>
        /// 下部領域の非表示
        /// </summary>
        private void HideFooter()
        {
            // Each clip is checked for null, because the asset may lack it; for example,
            // mHelper_mc is null without a "helper_mc" area.
            if (mCell_btn != null)
            {
                mCell_btn.visible = false;
            }

            if (mHelper_mc != null)
            {
                mHelper_mc.visible = false;
            }

            if (mDisabled_mc != null)
            {
                mDisabled_mc.visible = false;
            }
        }
    }
}
