/*
 * Shows a friend model as a scrolling table of FriendCell rows in the area below the navigation
 * bar, with a placeholder shown instead when the list is empty. The constructor scales one cell
 * rectangle by the layout scale, builds the placeholder and the table, and points the table's
 * count, rectangle and cell-creation delegates at this view. Each cell press calls the selection
 * callback with this view, the cell's index and a flag that tells which of the cell's two handlers
 * fired. Subclasses replace the placeholder and the cell type through the virtual factory methods.
 */
using System;
using UnityEngine;
using pumpkin.display;

using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Assets;

// 統一性・見通しをよくして、使いまわせるようにするため
// レイアウトに関しては、基準内に収まらないセルは、仕様範囲内で修正することで合意済み
namespace BraleZo.ReversiD.Main.Views.Friend
{
    public class FriendListView : AppDisplayObjectContainer
    {
        /// <summary>
        /// Called as (view, index, true) from a cell's first handler and as (view, index, false)
        /// from its second; FriendRequestListView passes null here and its cells do not use it.
        /// </summary>
        protected Action<FriendListView, int, bool> fpt;

        protected float mResizedScale;
        // End Of Field

        ImmutableFriendListModel	mFriendList;

        Rect                        mContentRect;

        /// <summary>
        /// Shared template for every row, with the same size and x for all rows; DelegateCellRect
        /// rewrites only y for each index.
        /// </summary>
        Rect                        mCellPerRect;

        TableView mTableView_mc;  

        MovieClip					mEmpty_mc;
        // End Field

        public FriendListView(ImmutableFriendListModel friendList, Action<FriendListView, int, bool> selectedCallback)
        {
            mFriendList = friendList;
            fpt = selectedCallback;

            //
            // 表示サイズによって、領域とセルの倍率が変わる
            //

            // コンテンツ領域 NAVBARを除いた領域に
            mContentRect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
            mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;

            // Cellの初期化
            mCellPerRect = FriendCell.CELL_RECT;
            {
                // Scales the cell and centres it in the content width; a cell 500 wide at scale
                // 1.2 becomes 600 wide, and in a content area 640 wide it gets x 20.
                mCellPerRect.width = mCellPerRect.width * mResizedScale;
                mCellPerRect.height = mCellPerRect.height * mResizedScale;
                mCellPerRect.x = (mContentRect.width - mCellPerRect.width) * 0.5f;
            }
            // End Of Cell Init

            // 初期化
            AddChildren();
            // Layout needs mEmpty_mc, so it runs after AddChildren has created it.
            Layout();
            // End Of Init
        }

        public override void Destroy()
        {
            RemoveTable();
            mFriendList = null;
            fpt = null;
            base.Destroy();
        }


        /// <summary>
        /// リストがあるフレンドリスト限定
        /// </summary>
        /// <param name="userId">User identifier.</param>
        public virtual void Remove(ulong userId)
        {
            // The userId is not used here; the table re-reads mFriendList, so it shows whatever
            // the model holds when this is called.
            ReloadTable();
        }

        int DelegateNumOfCells()
        {
            return mFriendList.Count;
        }

        Rect DelegateCellRect(int index)
        {
            // CALCULATE RECT FOR PER CELL
            mCellPerRect.y = index * mCellPerRect.height;
            return mCellPerRect;
        }

        DisplayObject DelegateCreateCell(int index, object reuseCell)
        {
            FriendCell cell = null;
            if (reuseCell == null) {
                cell = CreateFriendCell();
            } else {
                // A reused cell keeps its handlers and its scale; only its index and its friend
                // data are refreshed below.
                cell = reuseCell as FriendCell;
            }

            // The index is stored on the cell so that its handlers report the row it currently
            // shows.
            cell.Index = index;
            var friend = mFriendList[index];
            cell.Update(friend);
            return cell;
        }


        protected override void Layout ()
        {
            // # 中央
            Scale(mEmpty_mc, LayoutUtils.MIN_SCALE);
            // Centres the placeholder horizontally and places it at 48% of the stage height.
            mEmpty_mc.x = LayoutUtils.STAGE_W * 0.5f;
            mEmpty_mc.y = LayoutUtils.STAGE_H * 0.48f;
            // End Of 中央

            base.Layout ();
        }

        protected virtual MovieClip CreateEmpty()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.FRIEND, "EmptyFriend");
        }

        protected virtual FriendCell CreateFriendCell()
        {
            // Both handlers forward to fpt, which must be set for presses to work; the bool tells
            // the two handlers apart.
            FriendCell cell = new FriendCell(
                (sender)=>{ fpt(this,sender.Index,true); },
                (sender)=>{ fpt(this,sender.Index,false);}
            );
            Scale(cell,mResizedScale);
            return cell;
        }

        /// <summary>
        /// # 子オブジェクトの追加
        /// </summary>
        void AddChildren()
        {
            AddAsset(null);
            // The placeholder must exist before AddTableView runs, because the table's first
            // reload sets the placeholder's visibility.
            AddEmpty();
            AddTableView();
        }

        /// <summary>
        /// テーブルの追加
        /// </summary>
        void AddTableView()
        {
            mTableView_mc = new TableView(
                mContentRect.width,
                mContentRect.height,
                (30f * mResizedScale),
				(30f * mResizedScale),
                0
                );

            mTableView_mc.x = mContentRect.x;
            mTableView_mc.y = mContentRect.y;
            mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
            mTableView_mc.DelegateCellRect = DelegateCellRect;
            mTableView_mc.DelegateCreateCell = DelegateCreateCell;

            mAsset_mc.addChild(mTableView_mc);
			
            ReloadTable();
        }

        void ReloadTable()
        {
            Vector2 content = mTableView_mc.ContentSize;
            // The content height is the bottom of the last row, so 5 friends with rows 120 tall
            // give 600. With no friends, index -1 gives y -120 and yMax 0.
            content.y = DelegateCellRect(mFriendList.Count - 1).yMax;
            mTableView_mc.ContentSize = content;
            mTableView_mc.ReloadVisibleCells();

            mEmpty_mc.visible = (mFriendList.Count == 0);
        }

        void RemoveTable()
        {
            if(mTableView_mc != null) {
                mTableView_mc.Destroy();
                mAsset_mc.removeChild(mTableView_mc);
                mTableView_mc = null;     
            }
        }

        void AddEmpty()
        {
            RemoveEmpty();

            mEmpty_mc = CreateEmpty();
            mAsset_mc.addChild (mEmpty_mc);
            mEmpty_mc.visible = false;
        }

        void RemoveEmpty()
        {
            if (mEmpty_mc != null) {
                mAsset_mc.removeChild(mEmpty_mc);
                mEmpty_mc = null;
            }
        }
    }
}
