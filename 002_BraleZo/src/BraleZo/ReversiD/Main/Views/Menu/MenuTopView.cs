/*
 * Builds the scrollable top-level menu as a table view and reports the chosen entry through a
 * callback. The constructor runs a fixed sequence: it computes the layout, fills the ordered entry
 * list, creates the table, and then lays it out. The table pulls its row count, row rectangles and
 * cells from the three Delegate methods, and all of them read the same entry list. When a banner
 * model is given, the banner is added as a table item above the rows, and a border entry is put at
 * the front of the list.
 */
using System;
using System.Collections.Generic;

using Unity = UnityEngine;
using pumpkin.events;
using pumpkin.display;


using BraleZo.ReversiD;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;

using BraleZo.ReversiD.Main.Models;

using BraleZo.ReversiD.UIControls;

namespace BraleZo.ReversiD.Main.Views.Menu
{
	public class MenuTopView
		: BraleZo.ReversiD.Views.AppDisplayObjectContainer
	{
		/// <summary>
		/// Last vertical scroll position reported by the table's scroll callback.
		/// </summary>
		public float ScrollY { get; private set; }

		// Callback
		private Action<Content> mSelectedCallback;

		/// <summary>
		/// Optional banner data. When null, no banner is shown and rows start higher.
		/// </summary>
		private ImmutableMenuTopBannerModel mTopBanner;
		
		/// <summary>
		/// Ordered menu rows as (content, linkage name) pairs, in display order. Pairs keyed by
		/// Content.UNKNOWN are border separators, not selectable entries.
		/// </summary>
		private List<KeyValuePair<Content, string>> mMenus;
		
		// Rectangle
		private Unity.Rect mContentRect;
		
		/// <summary>
		/// Y of the first row: (banner height or 0, plus 15) times the scale.
		/// </summary>
		private float mCellStartOffsetY;
		private float mResizedScale;
		
		// Rectangle
		private Unity.Rect mRectPerCell;
		
		// Menu
		private MenuTopBanner mTopBanner_mc;
		
		/// <summary>
		/// Table that renders mMenus. It is rebuilt by AddTableView and released by
		/// RemoveTableView.
		/// </summary>
		private TableView mTableView_mc;
		
		public MenuTopView(
			Unity.Rect contentRect,
			float resizedScale,
			ImmutableMenuTopBannerModel banner,
			Action<Content> selectedCallback
		)
		{
			mContentRect = contentRect;
			mResizedScale = resizedScale;
			mTopBanner = banner;

			mSelectedCallback = selectedCallback;

			// The layout must run before AddChildren, because the table's content size is read
			// from DelegateCellRect, which depends on mCellStartOffsetY and mRectPerCell.
			InitLayoutInfo();
			InitMenus();
			AddChildren();
			Layout();
		}
		
		public override void Destroy()
		{
			// This also destroys the banner, so only the list and callback references remain to be
			// dropped here.
			RemoveTableView();
			mMenus = null;
			mSelectedCallback = null;
			
			base.Destroy();
		}
		
		public void ScrollTo(float toY)
		{
			mTableView_mc.ScrollY = toY;
		}
		
		public void Update()
		{
			mTableView_mc.ReloadVisibleCells();
		}
		
		private int DelegateNumOfCells()
		{
			return mMenus.Count;
		}
		
		/// <summary>
		/// Returns the rectangle for row index by adding up the heights of all earlier rows.
		/// Borders use BORDER_SIZE.y and menus use CELL_SIZE.y, both scaled. For example, with rows
		/// [menu, border, menu], index 2 gets y = CELL.y + BORDER.y + offset. The cost grows
		/// linearly with index. The shared mRectPerCell is mutated and returned, keeping the x and
		/// width set in InitLayoutInfo.
		/// </summary>
		private Unity.Rect DelegateCellRect(int index)
		{
			float cellSizeY = 0f;
			mRectPerCell.y = 0f;

			for (int i = 0; i <= index; ++ i)
			{
				Content content = mMenus[i].Key;
				cellSizeY = (content == Content.UNKNOWN)
					? MenuCell.BORDER_SIZE.y * mResizedScale
					: MenuCell.CELL_SIZE.y * mResizedScale;
				
				// The current row's own height is left out of y but kept in cellSizeY for the
				// height.
				if (i < index)
				{
					mRectPerCell.y += cellSizeY;
				}
			}

			mRectPerCell.y += mCellStartOffsetY;

			mRectPerCell.height = cellSizeY;
			return mRectPerCell;
		}
		
		/// <summary>
		/// A new cell is scaled once when created, while a reused cell keeps its scale. Either way,
		/// its index and entry are replaced.
		/// </summary>
		private DisplayObject DelegateCreateCell(int index, object reuseCell)
		{
			MenuCell cell = null;
			
			if (reuseCell == null)
			{
				// callback genelation
				cell = new MenuCell(sender =>
				{
					// The cell's entry is read when clicked, not when the cell is created, so a
					// reused cell reports whatever entry it currently shows.
					mSelectedCallback(cell.Menu.Key);
				});

				Scale(cell, mResizedScale);
			}
			else
			{
				// reuse
				cell = reuseCell as MenuCell;
			}
			
			// update contents
			cell.Index = index;
			cell.Update(mMenus[index]);
			return cell;
		}
		
		private void AddChildren()
		{
			AddAsset();
			AddTableView();
		}
		
		/// <summary>
		/// Rebuilds the table, centred horizontally on the stage. The banner border is inserted
		/// before the content height is measured, so the height includes it.
		/// </summary>
		private void AddTableView()
		{
			RemoveTableView();
			
			float padding_y = 20f * mResizedScale;
			float innerPadding_y = 20f * mResizedScale;
			
			mTableView_mc = new TableView(mContentRect.width, mContentRect.height, padding_y, innerPadding_y);
			
			mTableView_mc.x = (LayoutUtils.STAGE_W - mContentRect.width) * 0.5f;
			mTableView_mc.y = mContentRect.y;
			
			// callback
			mTableView_mc.ScrollCallback = y =>
			{
				ScrollY = y;
			};
			
			// delegate
			mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
			mTableView_mc.DelegateCellRect = DelegateCellRect;
			mTableView_mc.DelegateCreateCell = DelegateCreateCell;
			
			mAsset_mc.addChild(mTableView_mc);
			
			// topBanner
			if (mTopBanner != null)
			{
				AddTopBanenr();
				// Puts a border at index 0 so that a separator sits directly below the banner.
				AddBorder(true);
			}
			
			Unity.Vector2 contentSize = mTableView_mc.ContentSize;
			// Content height is the bottom edge of the last row.
			contentSize.y = DelegateCellRect(mMenus.Count - 1).yMax;
			mTableView_mc.ContentSize = contentSize;
			mTableView_mc.ReloadVisibleCells();
		}
		
		private void RemoveTableView()
		{
			RemoveMenuTopBanner();
			
			if (mTableView_mc != null)
			{
				mTableView_mc.Destroy();
				mAsset_mc.removeChild(mTableView_mc);
				mTableView_mc = null;
			}
		}
		
		private void InitLayoutInfo()
		{
			// Example: banner height 100 and scale 0.5 give (100 + 15) × 0.5 = 57.5.
			float cellStartOffsetY = mTopBanner == null ? 0f : mTopBanner.Height;
			cellStartOffsetY += 15f;
			cellStartOffsetY *= mResizedScale;
			mCellStartOffsetY = cellStartOffsetY;

			float cellSize_x, cellSize_y;

			cellSize_x = MenuCell.CELL_SIZE.x * mResizedScale;
			cellSize_y = MenuCell.CELL_SIZE.y * mResizedScale;

			// Horizontal inset that centres a scaled cell within the content width.
			float padding = (mContentRect.width - cellSize_x) * 0.5f;
			mRectPerCell = new Unity.Rect(padding, 0f, cellSize_x, cellSize_y);
		}

		/// <summary>
		/// Builds the menu in display order. Some entries appear only when their ApplicationUtils
		/// flag is on. Each AddBorder call inserts a separator row between groups.
		/// </summary>
		private void InitMenus()
		{
			mMenus = new List<KeyValuePair<Content, string>>();

			AddMenu(Content.USER_INFO, "MenuCellLabel_UserInfo");
			if (ApplicationUtils.EnabledChangeDevice)
				AddMenu(Content.WEBVIEW_CHANGE_DEVICE_MENU, "MenuCellLabel_ChangeDevice");

			AddBorder();
			AddMenu(Content.REFERENCE, "MenuCellLabel_PictureBook");
			AddMenu(Content.FAVORITE, "MenuCellLabel_Favorite");

			AddBorder();
			AddMenu(Content.FRIEND_LIST, "MenuCellLabel_Friends");
			AddMenu(Content.FRIEND_REQUEST_LIST, "MenuCellLabel_FriendRequests");
			AddMenu(Content.FRIEND_APPLY, "MenuCellLabel_FriendApply");

			AddBorder();
			AddMenu(Content.GIFTBOX, "MenuCellLabel_GiftBox");
			AddMenu(Content.MESSAGES, "MenuCellLabel_Messages");

			AddBorder();
			if (ApplicationUtils.EnanbledPurchaseStarPiece)
				AddMenu(Content.PURCHASE_STAR_PIECE, "MenuCellLabel_StarPiece");
			AddMenu(Content.RECOVERY_STAMINA, "MenuCellLabel_StaminaRecovery");
			AddMenu(Content.ADD_MAX_BOX_SLOT, "MenuCellLabel_AddMaxBoxSlot");

			AddBorder();
			AddMenu(Content.WEBVIEW_NEWS, "MenuCellLabel_News");
			AddMenu(Content.WEBVIEW_REVERSI_CHANNEL, "MenuCellLabel_GyakutenChannel");

			AddBorder();
			AddMenu(Content.WEBVIEW_INTRODUCE_CAMPAIGN, "MenuCellLabel_IntroduceCampaign");

			AddBorder();
			AddMenu(Content.CONTACT, "MenuCellLabel_Contact_2");
			AddMenu(Content.REQUEST, "MenuCellLabel_Request");

			AddBorder();
			AddMenu(Content.WEBVIEW_HELP, "MenuCellLabel_Help");
			AddMenu(Content.WEBVIEW_RULE, "MenuCellLabel_Rule");
			AddMenu(Content.WEBVIEW_PRIVACY_POLICY, "MenuCellLabel_Pp");
			AddMenu(Content.WEBVIEW_LAW, "MenuCellLabel_Law");
			AddMenu(Content.WEB_SITE, "MenuCellLabel_Website");
			AddMenu(Content.TWITTER, "MenuCellLabel_Twitter");
			AddMenu(Content.LINE, "MenuCellLabel_Line");
			AddMenu(Content.WIKI, "MenuCellLabel_Wiki");
			AddMenu(Content.WEBVIEW_COPYRIGHTS, "MenuCellLabel_Copyrights");

			AddBorder();
			AddMenu(Content.TITLE, "MenuCellLabel_BackTitle");
		}

		/// <summary>
		/// toFirst puts the entry at the top of the list instead of appending it.
		/// </summary>
		private void AddMenu(Content content, string linkageName, bool toFirst = false)
		{
			var menu = new KeyValuePair<Content, string>(content, linkageName);
			if (toFirst)
			{
				mMenus.Insert(0, menu);
			}
			else
			{
				mMenus.Add(menu);
			}
		}

		private void AddBorder(bool toFirst = false)
		{
			AddMenu(Content.UNKNOWN, "MenuCell_Border", toFirst);
		}

		/// <summary>
		/// The banner is scaled before its width is read, so the centring uses the scaled width.
		/// Tapping it reports WEBVIEW_MENU_BANNER.
		/// </summary>
		private void AddTopBanenr()
		{
			mTopBanner_mc = new MenuTopBanner(mTopBanner);
			mTableView_mc.AddItem(mTopBanner_mc);
			Scale(mTopBanner_mc, mResizedScale);

			mTopBanner_mc.x = (mContentRect.width - mTopBanner_mc.width) * 0.5f;

			UIShiftDownButton.Create(
				mTopBanner_mc,
				sender => mSelectedCallback(Content.WEBVIEW_MENU_BANNER)
			);
		}

		private void RemoveMenuTopBanner()
		{
			if (mTopBanner_mc != null)
			{
				mTopBanner_mc.Destroy();
				mTopBanner_mc = null;
			}
		}
	}
}
