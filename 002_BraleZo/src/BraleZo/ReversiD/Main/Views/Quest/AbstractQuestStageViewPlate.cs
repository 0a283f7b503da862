/*
 * Base class for the sliding panel that lists the stages of a quest area in a two-column,
 * scrolling TableView. Subclasses only supply the art through CreateAsset. The constructor finds
 * the back button and base clip, then Layout derives the panel height, the scale and the cell and
 * table rectangles. The panel is then placed at mCloseY, and only after that is the table built,
 * because it needs the rectangles from Layout. The table asks this class for the cell count, the
 * cell rectangles and the cells through three delegates. Open and Close return their tweens so a
 * caller can chain on completion.
 */
using System;
using UnityEngine;
using UniLinq;
using pumpkin.display;
using pumpkin.events;
using pumpkin.tweener;
using pumpkin.utils;
using SimpleJSON;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.Quest {
    public abstract class AbstractQuestStageViewPlate : AppDisplayObjectContainer {
        /// <summary>
        /// Fraction of the content area height given to the panel. Layout multiplies by it, so it
        /// has to be set before any instance is built, or the panel gets height 0.
        /// </summary>
        public static float PERCENT_HEIGHT_OF_AREA;

        /// <summary>
        /// Gap added to the right of each cell in design units. The table width subtracts it once,
        /// so the last column has no trailing gap.
        /// </summary>
        protected const float MARGIN_RIGHT_PER_CELL = 22;
        protected const int COLUMNS = 2;

        protected Action<ImmutableBattleStageModel> mSelectStageCallback;
        protected Action mCloseCallback;
        protected ImmutableBattleAreaModel mArea;

        protected float mBaseHeight;
        protected float mOpenY;
        protected float mCloseY;
        protected float mResizedTableScale;
        protected Rect mRectPerCell;
        protected Rect mTableRect;

        #region UI Objects

        protected UIButton mBackButton;
        protected TableView mTableView_mc;

        #endregion

        #region UI Assets

        protected MovieClip mBack_btn;
        protected MovieClip mBase_mc;

        #endregion

        /// <summary>
        /// Read once in the constructor, so a change in the status bit does not show until a new
        /// plate is built.
        /// </summary>
        private bool mRequiredLiliaIcon;

        #region Abstracts

        protected abstract MovieClip CreateAsset ();

        #endregion

        public AbstractQuestStageViewPlate(ImmutableBattleAreaModel area, Action<ImmutableBattleStageModel> selectStageCallback, Action closeCallback) {
            mArea = area;
            mSelectStageCallback = selectStageCallback;
            mCloseCallback = closeCallback;

            mRequiredLiliaIcon = LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.QUEST);

            AddChildren ();

            Layout ();

            // The plate starts at the closed position and slides into view only when Open is
            // called.
            y = mCloseY;
            AddTableView ();
        }

        #region Overrides

        public override void Destroy () {
            RemoveTableView ();
            mBackButton.Destroy ();
            mSelectStageCallback = null;
            mCloseCallback = null;
            mArea = null;

            base.Destroy ();
        }

        public TweenerObj Open() {
            return MoveTo (this, 0, mOpenY, 0.2f, 0, true, "easeOutExpo");
        }

        public TweenerObj Close() {
            return MoveTo (this, 0, mCloseY, 0.2f, 0, true, "easeOutExpo");
        }

        public void Reload() {
            mTableView_mc.ReloadVisibleCells ();
        }

        protected override void Layout () {
            base.Layout ();
            Rect rect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;

            // The panel height is a share of the area below the profile header and nav bar.
            mBaseHeight = rect.height * PERCENT_HEIGHT_OF_AREA;
            Scale (mBase_mc, LayoutUtils.SCALE_X);
            mBase_mc.height = mBaseHeight;
            Scale (mBack_btn, LayoutUtils.MIN_SCALE);
            mBack_btn.x = (LayoutUtils.STAGE_W - mBack_btn.width) * 0.5f;

            // The table is designed for a width of 1024. For example, a rect width of 768 gives a
            // scale of 0.75.
            mResizedTableScale = rect.width / 1024f;
            mRectPerCell = QuestStageCell.CELL_RECT;
            // Here is a worked case. If the design cell width were 400, the scaled cell width
            // would be (400 + 22) * 0.75 = 316.5. The table width would then be 316.5 * 2 - 22 *
            // 0.75 = 616.5.
            mRectPerCell.width += MARGIN_RIGHT_PER_CELL;
            mRectPerCell.width *= mResizedTableScale;
            mRectPerCell.height *= mResizedTableScale;

            var marginTop = 10 * mResizedTableScale;
            var marginBottom = 10 * mResizedTableScale;

            rect.y = marginTop;
            rect.height = mBaseHeight - marginTop - marginBottom;
            rect.width = mRectPerCell.width * COLUMNS - MARGIN_RIGHT_PER_CELL * mResizedTableScale;
            mTableRect = rect;
        }

        #region TableView Methods

        private int DelegateNumOfCells() {
            return mArea.StageCount;
        }

        /// <summary>
        /// Cells fill row by row. For example, index 3 gives column 1 and row 1. The shared
        /// mRectPerCell keeps its scaled size and only its position is overwritten here. Because
        /// Rect is a struct, the caller gets a copy.
        /// </summary>
        private Rect DelegateCellRect(int index) {
            var xIndex = index % COLUMNS;
            var yIndex = Mathf.FloorToInt (index / COLUMNS);

            mRectPerCell.x = xIndex * mRectPerCell.width;
            mRectPerCell.y = yIndex * mRectPerCell.height;

            return mRectPerCell;
        }

        private DisplayObject DelegateCreateCell(int index, object reuseCell) {
            QuestStageCell cell = null;
            if (reuseCell == null) {
                // The click handler reads sender.Index when it fires, not when the cell is
                // created. A recycled cell therefore selects the stage it currently shows.
                cell = new QuestStageCell ((sender) => {
                    mSelectStageCallback(mArea[sender.Index]);
                });
                // Scaling is done only when a cell is created, because recycled cells already
                // carry the scale.
                Scale (cell, mResizedTableScale);
            } else {
                cell = reuseCell as QuestStageCell;
            }
            ImmutableBattleStageModel stage = mArea [index];
            cell.Update (stage, stage.Stamina);
            cell.Index = index;
            // The Lilia icon is only shown on the first stage, and only when the quest status bit
            // asks for it.
            cell.LiliaIconEnabled = mRequiredLiliaIcon && index == 0;
            // The cell is flagged when the player's current stamina is below the stage's cost.
            // This is checked again on every create or reuse.
            cell.IsTooShortStamina = UserManager.Instance.User.CurrentStamina < stage.Stamina;
            return cell;
        }

        #endregion

        #endregion

        #region Add Remove

        private void AddChildren() {
            AddAsset (CreateAsset ());

            mBack_btn = AsMovieClip (mAsset_mc, "back_btn");
            mBase_mc = AsMovieClip (mAsset_mc, "base_mc");

            mBackButton = new UIButton (mBack_btn, (sender) => {
                mCloseCallback();
            });
        }

        private void AddTableView() {
            // Any existing table is removed first, so calling this again does not stack two
            // tables.
            RemoveTableView ();

            var marginTop = 10 * mResizedTableScale;

            mTableView_mc = new TableView (mTableRect.width, mTableRect.height, marginTop, marginTop);
            mTableView_mc.x = (LayoutUtils.STAGE_W - mTableRect.width) * 0.5f;
            mTableView_mc.y = mTableRect.y;
            mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
            mTableView_mc.DelegateCellRect = DelegateCellRect;
            mTableView_mc.DelegateCreateCell = DelegateCreateCell;
            mAsset_mc.addChild (mTableView_mc);

            var contentSize = mTableView_mc.ContentSize;
            // The content height is the bottom edge of the last cell's row. With zero stages the
            // index is -1, which C# integer division puts in row 0, so the height is one row.
            contentSize.y = DelegateCellRect (mArea.StageCount - 1).yMax;
            mTableView_mc.ContentSize = contentSize;
            mTableView_mc.ReloadVisibleCells ();
            mTableView_mc.ScrollBarHidden = true;
            mTableView_mc.MaskEnabled = true;
        }

        private void RemoveTableView() {
            if (mTableView_mc != null) {
                mTableView_mc.Destroy ();
                mAsset_mc.removeChild (mTableView_mc);
                mTableView_mc = null;
            }
        }

        #endregion
    }
}
