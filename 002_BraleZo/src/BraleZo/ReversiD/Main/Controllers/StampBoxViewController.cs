/*
 * Shows the user's stamps in a grid under a header with an owned/total count and a filter button.
 * The stamp list is the set's stamps run through the current filter list. Each grid cell reads
 * mStampList at its own index, so any filter change rebuilds the list and resets the cell count.
 * Appear builds the views in a one-step routine under a scene lock, and Disappear tears them down
 * along with the filter modal and any stamp detail. Virtual hooks for the list, the margin, views
 * and selection let a subclass reuse the grid.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class StampBoxViewController : AbstractStampChangeViewController
	{
		private BoxHeader mHeader;
		private GridView<StampBoxThumbnail> mStampBoxView;

		/// <summary>
		/// A thumbnail's Index points into this list, so the list must be rebuilt before the grid's
		/// cell count changes.
		/// </summary>
		protected List<StampModel> mStampList;
		private MultiFilterViewController mFilterViewController;
		private StampFilterInfoList mFilterInfoList;

		public StampBoxViewController(DisplayObjectContainer container, StampSetModel stampSet) : base(container, stampSet)
		{
			// The filter list must exist before UpdateStampList, which filters through it. Both
			// calls are virtual, so a subclass override already runs here, before the subclass
			// constructor body.
			UpdateStampFilterInfoList();
			UpdateStampList();

			Content = Content.STAMP_BOX;
			Title = "所持スタンプ";
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			NavigationController.NavigationBar.HiddenDetail = true;
			StartAppearTask();
		}

		public override void Disappear(bool animated)
		{
			// The routine is stopped before the views are removed, so a pending appear step cannot
			// add views after the screen has left.
			StopAppearTask();
			RemoveViews();
			DestroyFilterController();
			StampDetailViewController.Dissmiss();
			base.Disappear(animated);
		}

		public override bool PreferredNavigationBarShadowHidden ()
		{
			return true;
		}

		protected override bool ContentNavigationBarShadowRequired()
		{
			return true;
		}

		protected virtual void UpdateStampFilterInfoList()
		{
			mFilterInfoList = StampFilterFactory.Create(mStampSet, null);
		}

		protected virtual void UpdateStampList()
		{
			mStampList = mFilterInfoList.Filter(mStampSet.StampList);
		}

		protected virtual float GetMarginBottom()
		{
			return 0;
		}

		/// <summary>
		/// An owned stamp opens its detail view. Any other stamp shows a how-to-get alert, but only
		/// when it has HowToGet data.
		/// </summary>
		protected virtual void OnSelectStamp(StampBoxThumbnail thumb)
		{
			StampModel stamp = mStampList[thumb.Index];

			if(stamp.IsGet)
			{
				StampDetailViewController.Create(mStampList[thumb.Index]);
			}
			else
			{
				// どのように取得するか
				CreateAlert_HowToGet(stamp);
			}
		}

		/// <summary>
		/// A long touch gets the same handling here. Subclasses can override it apart from the
		/// normal touch.
		/// </summary>
		protected virtual void OnLongSelectStamp(StampBoxThumbnail thumb)
		{
			StampModel stamp = mStampList[thumb.Index];

			if(stamp.IsGet)
			{
				StampDetailViewController.Create(mStampList[thumb.Index]);
			}
			else
			{
				// どのように取得するか
				CreateAlert_HowToGet(stamp);
			}
		}

		protected virtual void UpdateStampThumbnail(StampBoxThumbnail thumb)
		{
			StampModel stamp = mStampList[thumb.Index];
			thumb.UpdateStamp(stamp);
		}

		/// <summary>
		/// Only the cell count is passed on. Cell contents come through DelegateUpdateCell, which
		/// is UpdateStampThumbnail.
		/// </summary>
		protected void UpdateStampBoxView()
		{
			if(mStampBoxView != null)
			{
				mStampBoxView.UpdateCellCount(mStampList.Count);
			}
		}

		// Appear

		private void StartAppearTask()
		{
			StopAppearTask();
			MainScene.Instance.Lock();
			// The routine has a single step, which unlocks the scene and then builds the views.
			mAppearTask = Routine.Serial(Routine.Func(()=>{
				MainScene.Instance.Unlock();
				AddViews();
			}));
			UnityUtils.StartCoroutine(mAppearTask);
		}

		// View

		protected virtual void AddViews()
		{
			AddHeader();
			AddStampBoxView();
		}

		protected virtual void RemoveViews()
		{
			RemoveHeader();
			RemoveStampBoxView();
		}

		private void AddHeader()
		{
			mHeader = new BoxHeader();
			mView_mc.addChild(mHeader);
			// Placed one pixel above the navigation bar height, so the header overlaps the bar by
			// a pixel.
			mHeader.y = LayoutUtils.NAV_BAR_H - 1;

			MovieClip stampIcon = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_ICON, "Icon_Stamp");
			mHeader.addChild(stampIcon);
			float padding = 10;
			stampIcon.x = stampIcon.y = padding;
			// The left label shows the owned stamp count against the set's total.
			mHeader.UpdateLeftLabel(mStampSet.GetStampCount(), mStampSet.GetStampTotalCount());
			mHeader.AddFilterButton(OnSelectFilter);
			UpdateHeader();
		}

		private void RemoveHeader()
		{
			if(mHeader != null)
			{
				mHeader.Destroy();
				mView_mc.removeChild(mHeader);
				mHeader = null;
			}
		}

		private void UpdateHeader()
		{
			// The button shows as active only when a filter list exists and at least one filter in
			// it is checked.
			mHeader.UpdateFilterButton(mFilterInfoList != null && mFilterInfoList.IsExistCheckedFilter());
		}

		// Filter

		private void OnSelectFilter()
		{
			// Any earlier modal is closed first. On completion, the list and grid are rebuilt only
			// if the filter state changed. The header is refreshed and the modal destroyed in
			// either case.
			DestroyFilterController();
			mFilterViewController = new MultiFilterViewController(CameraHelper.ModalLayer, mFilterInfoList);
			mFilterViewController.Appear(true);
			mFilterViewController.CompleteCallback = ()=>{
				if(mFilterViewController.IsUpdatedState())
				{
					UpdateStampList();
					UpdateStampBoxView();
				}
				UpdateHeader();
				DestroyFilterController();
			};
		}

		private void DestroyFilterController()
		{
			if(mFilterViewController != null)
			{
				mFilterViewController.Disappear(true);
				mFilterViewController.Destroy();
				mFilterViewController = null;
			}
		}

		// StampBox

		private void AddStampBoxView()
		{
			mStampBoxView = new GridView<StampBoxThumbnail>(3);
			mStampBoxView.DelegateCreateCell = CreateStampThumbnail;
			mStampBoxView.DelegateUpdateCell = UpdateStampThumbnail;
			// The grid runs from the header's bottom edge, not counting its shadow, down to the
			// tab bar plus GetMarginBottom. A subclass can use that margin to leave room for its
			// own panel.
			Rect frame = LayoutUtils.CalculateContentRect(mHeader.y + mHeader.HeightExludeShadow, LayoutUtils.TAB_BAR_H + GetMarginBottom());
			mStampBoxView.UpdateTableRect(frame, 48, 48, 60);
			// Inserted at index 0, so the grid sits beneath the header and any views added before
			// it.
			mView_mc.addChildAt(mStampBoxView, 0);
			UpdateStampBoxView();
		}

		private void RemoveStampBoxView()
		{
			if(mStampBoxView != null)
			{
				mStampBoxView.Destroy();
				mView_mc.removeChild(mStampBoxView);
				mStampBoxView = null;
			}
		}

		private StampBoxThumbnail CreateStampThumbnail()
		{
			// IsLongTouch decides whether a touch goes to OnLongSelectStamp or to OnSelectStamp.
			var cell = new StampBoxThumbnail(t=>{
				if(t.IsLongTouch)
				{
					OnLongSelectStamp(t as StampBoxThumbnail);
				}
				else
				{
					OnSelectStamp(t as StampBoxThumbnail);
				}
			});
			cell.ShowTabNum = true;
			return cell;
		}

		// Alert

		private void CreateAlert_HowToGet(StampModel stamp)
		{
			if(stamp.HowToGet == null)
			{
				return;
			}
			AlertsFactory.CreateHowToGetThisStamp(CameraHelper.AlertLayer, stamp.HowToGet);
		}
	}
}
