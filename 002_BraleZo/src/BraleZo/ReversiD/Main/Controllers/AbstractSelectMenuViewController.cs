/*
 * Builds a full-screen select menu: on appear it either builds the views at once or locks the main
 * scene, loads the select-menu SWF bundle and then builds them. The views are a header, a footer,
 * a table view between them and a dark background. Footer buttons and the back key feed three
 * public callbacks. Subclasses supply the cell count, cell rectangles and cell displays through
 * the abstract Delegate methods, which the table view calls back. ReloadVisibleCells measures the
 * content from the last cell's rectangle and centres a short list by setting mStartCellY, which
 * subclass cell rectangles add. Views are rebuilt on every appear and torn down on Disappear and
 * Destroy.
 */
using System.Collections.Generic;
using System;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers
{
	public abstract class AbstractSelectMenuViewController : AppViewController, IHardKeyBackable
	{
		/// <summary>
		/// Unscaled header height; AddViews multiplies it by the header's horizontal scale to get
		/// the strip cut from the top of the table area.
		/// </summary>
		private const float PSD_HEADER_HEIGHT = 104;
		/// <summary>
		/// Unscaled footer height, scaled the same way and cut from the bottom of the table area.
		/// </summary>
		private const float PSD_FOOTER_HEIGHT = 140;

		/// <summary>
		/// Fired by the footer buttons; Cancel fires the completion path when CompleteCallback is
		/// set and the close path otherwise, and Destroy clears all three.
		/// </summary>
		public System.Action CloseCallback;
		public System.Action ResetCallback;
		public System.Action CompleteCallback;

		public SelectMenuFooterType FooterType { get; set; }
		/// <summary>
		/// When true, AddViews runs immediately, without locking the scene or loading the bundle.
		/// </summary>
		public bool CanSkipLoadAssets { get; set; }

		/// <summary>
		/// Area between header and footer in view coordinates, set in AddViews; its height decides
		/// whether the list is centred.
		/// </summary>
		protected Rect mTableRect;
		/// <summary>
		/// Scaled cell template centred horizontally in the table; subclasses overwrite its y and
		/// height for each cell.
		/// </summary>
		protected Rect mCellPerRect;
		/// <summary>
		/// The header's scaleX after it is stretched to the view width, reused to size cells so
		/// rows match the header.
		/// </summary>
		protected float mResizedScale;
		/// <summary>
		/// Extra top offset for every cell; zero unless the content is shorter than the table.
		/// </summary>
		protected float mStartCellY;

		protected TableView mTableView_mc;
		protected BackgroundView mBg_mc;
		protected SelectMenuHeader mHeader_mc;
		protected SelectMenuFooter mFooter_mc;
		/// <summary>
		/// Tap target on the table's draggable base, so a tap on empty table area cancels the menu.
		/// </summary>
		private UIButton mTableBgButton;

		public AbstractSelectMenuViewController(DisplayObjectContainer container)
			: base(container)
		{
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			// The base appear runs first, then the views are built, possibly after an asynchronous
			// bundle load.
			base.Appear(animated, destinationContent, navigationOptions);
			// テーブルビューの設定
			StartAppearTask();
		}

		public override void Disappear(bool animated)
		{
			// Views are removed here because AddViews recreates them on the next appear.
			RemoveViews();
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			RemoveViews();

			// イベント
			CloseCallback = null;
			// Dropping the handlers stops a later footer tap or back key from reaching the owner.
			ResetCallback = null;
			CompleteCallback = null;

			// ハードキー
			HardKeyInputService.Instance.UnregisterOneShot(this);

			base.Destroy();
		}

		/// <summary>
		/// 表示されているセルをリロードする
		/// </summary>
		public void ReloadVisibleCells()
		{
			// Validate runs before anything is shown, so a subclass can throw on bad menu data;
			// before AddViews the table is null and nothing else happens.
			Validate();
			if (mTableView_mc == null) return;

			// Reset so that DelegateCellRect yields unpadded positions while the content height is
			// measured.
			mStartCellY = 0;

			var size = DelegateNumOfCells();
			if (size == 0)
			{
				mTableView_mc.visible = false;
				return;
			}
			mTableView_mc.visible = true;

			var contentSize = mTableView_mc.ContentSize;
			// Content height is the bottom of the last cell; for example three 100-high cells give
			// 300.
			contentSize.y = DelegateCellRect(size - 1).yMax;
			mTableView_mc.ContentSize = contentSize;
			mTableView_mc.MaskEnabled = false;
			mTableView_mc.ScrollBarHidden = true;

			// Example: a table 800 high and content 300 high gives mStartCellY = 250, so the list
			// sits in the vertical middle; taller content starts at 0.
			if (contentSize.y < mTableRect.height)
			{
				mStartCellY = (mTableRect.height - contentSize.y) * 0.5f;
			}
			mTableView_mc.ReloadVisibleCells();
		}

		public virtual void OnTapHardKeyBackButton()
		{
			// The back key behaves like a tap on the table background.
			Cancel();
		}

		protected virtual void OnSelectClose()
		{
			if (CloseCallback != null) CloseCallback();
		}
		protected virtual void OnSelectReset()
		{
			if (ResetCallback != null) ResetCallback();
		}
		protected virtual void OnSelectComplete()
		{
			if (CompleteCallback != null) CompleteCallback();
		}
		protected virtual void OnViewAdded()
		{
			// The one-shot back key is registered only once the views exist; Destroy unregisters
			// it.
			HardKeyInputService.Instance.RegisterOneShot(this);
		}

		/// <summary>
		/// Called by ReloadVisibleCells, and by the list setter in SelectMenuViewController, before
		/// cells are laid out.
		/// </summary>
		protected abstract void Validate();
		protected abstract DisplayObject CreateTitleIconAt(int index);
		protected abstract int GetRightIconsCountAtIndex(int index);
		protected abstract List<DisplayObject> CreateRightIconListAtIndex(int index);
		protected abstract MovieClip CreateRightIconButtonAtIndex(int index);

		/// <summary>
		/// Bound to the table view in AddViews; the table calls them to count, place and build
		/// cells.
		/// </summary>
		protected abstract int DelegateNumOfCells();
		protected abstract Rect DelegateCellRect(int index);
		protected abstract DisplayObject DelegateCreateCell(int index, object reuseCell);

		private void StartAppearTask()
		{
			if (CanSkipLoadAssets)
			{
				AddViews();
				return;
			}
			// The scene stays locked while the bundle loads; AddViews unlocks it.
			MainScene.Instance.Lock(true);
			// Serial routine: the bundle load finishes before AddViews builds anything that uses
			// its assets.
			mAppearTask = Routine.Serial(
				LoadSwfBundles(new string[][] {
					LinkageSWF.COMMON_SELECT_MENU,
				}),
				Routine.Func(AddViews)
			);
			UnityUtils.StartCoroutine(mAppearTask);
		}

		private void AddViews()
		{
			// Clearing first keeps a repeated appear from stacking duplicate headers, footers or
			// tables.
			RemoveViews();

			MainScene.Instance.Unlock();

			var viewRect = LayoutUtils.CalculateContentRect(0, 0);

			// ヘッダー
			mHeader_mc = new SelectMenuHeader();
			mView_mc.addChild(mHeader_mc);
			mHeader_mc.width = viewRect.width;
			// Copying scaleX keeps the header's aspect ratio after its width is set.
			mHeader_mc.scaleY = mHeader_mc.scaleX;
			mHeader_mc.Title = Title;
			mHeader_mc.x = viewRect.x;

			// フッター
			mFooter_mc = new SelectMenuFooter(FooterType);
			mView_mc.addChild(mFooter_mc);
			mFooter_mc.ResetCallback = OnSelectReset;
			mFooter_mc.CloseCallback = OnSelectClose;
			mFooter_mc.CompleteCallback = OnSelectComplete;
			mFooter_mc.width = viewRect.width;
			mFooter_mc.scaleY = mFooter_mc.scaleX;
			mFooter_mc.x = viewRect.x;
			// Anchors the footer to the bottom edge using its scaled height.
			mFooter_mc.y = viewRect.height - mFooter_mc.height;

			mResizedScale = mHeader_mc.scaleX;

			// Example: a header scaleX of 1.5 gives a header strip of 156 and, at the same footer
			// scale, a footer strip of 210.
			var headerHeight = PSD_HEADER_HEIGHT * mHeader_mc.scaleX;
			var footerHeight = PSD_FOOTER_HEIGHT * mFooter_mc.scaleX;

			// テーブルビュー
			mTableRect = new Rect(viewRect);
			mTableRect.y += headerHeight;
			mTableRect.height -= headerHeight + footerHeight;

			mCellPerRect = SelectMenuCell.CELL_RECT;
			mCellPerRect.width = mCellPerRect.width * mResizedScale;
			mCellPerRect.height = mCellPerRect.height * mResizedScale;
			// Centres cells horizontally in the table width.
			mCellPerRect.x = (mTableRect.width - mCellPerRect.width) * 0.5f;

			mTableView_mc = new TableView(mTableRect.width, mTableRect.height);
			mTableView_mc.x = mTableRect.x;
			mTableView_mc.y = mTableRect.y;
			mTableView_mc.DelegateNumOfCells = DelegateNumOfCells;
			mTableView_mc.DelegateCellRect = DelegateCellRect;
			mTableView_mc.DelegateCreateCell = DelegateCreateCell;
			// Index 0 places the table under the header and footer; the background added at index
			// 0 later goes under the table.
			mView_mc.addChildAt(mTableView_mc, 0);
			// Lays out the first cells and runs Validate now that the table exists.
			ReloadVisibleCells();

			// 背景Layout
			mBg_mc = new BackgroundView(BackgroundStyle.BLACK, 0.9f, true);
			mView_mc.addChildAt(mBg_mc, 0);

			// Replaced on every AddViews; RemoveTableView destroys the previous one.
			mTableBgButton = new UIButton(mTableView_mc.DraggableBaseView, sender =>
			{
				Cancel();
			});
			mTableBgButton.PressedColor = Color.white;

			// Runs last, so subclasses see all views in place.
			OnViewAdded();
		}

		private void RemoveViews()
		{
			// The table and its background button are torn down together.
			RemoveTableView();

			if (mHeader_mc != null)
			{
				mHeader_mc.Destroy();
				mView_mc.removeChild(mHeader_mc);
				mHeader_mc = null;
			}

			if (mFooter_mc != null)
			{
				mFooter_mc.Destroy();
				mView_mc.removeChild(mFooter_mc);
				mFooter_mc = null;
			}
		}

		private void RemoveTableView()
		{
			if (mTableView_mc != null)
			{
				mTableView_mc.Destroy();
				mView_mc.removeChild(mTableView_mc);
				mTableView_mc = null;
			}
			if (mTableBgButton != null)
			{
				mTableBgButton.Destroy();
				mTableBgButton = null;
			}
		}

		/// <summary>
		/// A dismissal counts as completion when a completion handler is set, so an owner gets its
		/// selection even if the user taps outside.
		/// </summary>
		private void Cancel()
		{
			if (CompleteCallback != null)
			{
				OnSelectComplete();
			}
			else
			{
				OnSelectClose();
			}
		}
	}
}
