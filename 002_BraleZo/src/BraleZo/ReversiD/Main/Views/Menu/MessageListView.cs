/*
 * Shows a message list as a table of same-height rows and reports the tapped row's index through a
 * callback. Layout comes from the shared tab/nav-bar rectangle and scale in LayoutUtils. Each
 * row's rectangle is a scaled MessageCell.CELL_RECT plus a 5-unit gap, centred horizontally. The
 * table pulls its count, rectangles and cells from the Delegate methods, and all of them read the
 * immutable message model.
 */
using System;

using Unity = UnityEngine;
using pumpkin.events;
using pumpkin.display;

using BraleZo.ReversiD;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;

using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Views.Menu
{
	public class MessageListView
		: AppDisplayObjectContainer
	{
		protected Action<int> mSelectedCallback;
		private ImmutableMessageListModel mMessageList;
		
		private float mResizedScale;
		
		// Rectangle
		private Unity.Rect mContentRect;
		
		// Rectangle
		private Unity.Rect mCellPerRect;
		
		// Container
		private TableView mTableView_mc;
		
		public MessageListView(ImmutableMessageListModel messages, Action<int> selectedCallback)
		{
			mMessageList = messages;
			
			mSelectedCallback = selectedCallback;
			
			// init layout info
			mContentRect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
			mResizedScale = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
			
			// Row pitch is the scaled cell height plus a scaled 5-unit gap between rows.
			mCellPerRect = MessageCell.CELL_RECT;
			mCellPerRect.width = mCellPerRect.width * mResizedScale;
			mCellPerRect.height = mCellPerRect.height * mResizedScale;
			mCellPerRect.height += 5f * mResizedScale;
			mCellPerRect.x = (mContentRect.width - mCellPerRect.width) * 0.5f;
			
			AddChildren();
			Layout();
		}
		
		public override void Destroy()
		{
			RemoveTable();
			
			mMessageList = null;
			mSelectedCallback = null;
			
			base.Destroy();
		}
		
		private int DelegateNumOfCells()
		{
			return mMessageList.Count;
		}
		
		private Unity.Rect DelegateCellRect(int index)
		{
			// With equal rows, y is simply index × pitch. For example, a pitch of 105 puts index 3
			// at y = 315.
			mCellPerRect.y = index * mCellPerRect.height;
			return mCellPerRect;
		}
		
		private DisplayObject DelegateCreateCell(int index, object reuseCell)
		{
			MessageCell cell = null;
			
			if (reuseCell == null)
			{
				// callback genelation
				cell = CreateMessageCell();
			}
			else
			{
				// reuse
				cell = reuseCell as MessageCell;
			}
			
			// update contents
			cell.Index = index;
			
			// A reused cell is refreshed with the message at its new index, so its stored Index
			// matches the data it shows.
			var data = mMessageList[index];
			cell.Update(data);
			
			return cell;
		}

		protected override void Layout()
		{
			base.Layout();
		}

		/// <summary>
		/// Subclasses can override this to supply a different cell. The callback reads sender.Index
		/// at tap time, so reused cells report their current row.
		/// </summary>
		protected virtual MessageCell CreateMessageCell()
		{
			var messageCell = new MessageCell(sender =>
			{
				mSelectedCallback(sender.Index);
			});

			Scale(messageCell, mResizedScale);
			return messageCell;
		}

		private void AddChildren()
		{
			AddAsset();

			AddTableView();
		}

		private void AddTableView()
		{
			mTableView_mc = new TableView(
				mContentRect.width, mContentRect.height,
				30f * mResizedScale, 30f * mResizedScale
			);

			mTableView_mc.x = mContentRect.x;
			mTableView_mc.y = mContentRect.y;

			// delegate
			mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
			mTableView_mc.DelegateCellRect = DelegateCellRect;
			mTableView_mc.DelegateCreateCell = DelegateCreateCell;

			mAsset_mc.addChild(mTableView_mc);
			
			ReloadTable();
		}

		private void ReloadTable()
		{
			Unity.Vector2 contentSize = mTableView_mc.ContentSize;
			// Content height is Count × pitch. With an empty list, index -1 gives y = -pitch and
			// yMax = 0, so the height is 0.
			contentSize.y = DelegateCellRect(mMessageList.Count - 1).yMax;
			mTableView_mc.ContentSize = contentSize;
			mTableView_mc.ReloadVisibleCells();
		}

		private void RemoveTable()
		{
			if (mTableView_mc != null)
			{
				mTableView_mc.Destroy();
				mAsset_mc.removeChild(mTableView_mc);
				mTableView_mc = null;
			}
		}
	}
}
