/*
 * Shows a tabbed list of battle helpers and hands the one the player picks back to the caller
 * through the callback given to the constructor. Each appearance loads the helper and tribe-cell
 * SWF bundles, fetches the helper list if it isn't already held, and then builds the tab strip and
 * the list view, in that order, because the list is placed below the tab. Switching tabs maps the
 * tab index to a tribe and stores it in mTribe. Every cell callback then reads mHelperList[mTribe]
 * at its cell index.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using pumpkin.display;
using pumpkin.events;

using UnityEngine;

using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

using ListView_Helper = BraleZo.ReversiD.Views.ListView<BraleZo.ReversiD.Main.Views.HelperCell>;

namespace BraleZo.ReversiD.Main.Controllers.Battle {
// type definitions
public class SelectHelperViewController : AbstractBattleDetailViewController {
// public, internal

	public SelectHelperViewController(DisplayObjectContainer container, BattleAreaModel area, Action<ImmutableBattleHelperModel> selectCallback)
		: base(container, Content.SELECT_BATTLE_HELPER, area)
	{
		this.Title = "助っ人選択";
		// A cell's select action calls this with the helper at that cell. A null callback makes
		// selecting do nothing.
		mSelectCallback = selectCallback;
	}

	public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
	{
		base.Appear(animated, destinationContent, navigationOptions);
		StartAppearTask();
	}

	public override void Disappear(bool animated)
	{
		base.Disappear(animated);
	}

	public override void Destroy()
	{
		mHelperList = null;
		base.Destroy();
	}

	public override bool ProfileHeaderHidden()
	{
		return true;
	}

// protected
	protected override void AddViews()
	{
		this.AddTab();
		AddListView();
	}

	protected override void RemoveViews()
	{
		RemoveTab();
		RemoveListView();
	}

//==============================================================================
// private, private static

	private const float TEXT_MARGIN_TOP = 80f;
	private const float TAB_TOP_MARGIN = 50f;
	private const float TAB_LEFT_MARGIN = 14f;
	private const int TAB_LIST_COUNT = 3;

	private Action<ImmutableBattleHelperModel> mSelectCallback;
	private ImmutableBattleHelperListModel mHelperList;
	private TabView mTabView_mc;
	private ListView_Helper mListView_mc;
	private Tribe mTribe = Tribe.GOD;

	private void StartAppearTask()
	{
		MainScene.Instance.Lock();
		// The three steps run one after another: bundles first, then the helper list, then the
		// views. The view builders index mHelperList and need it to be set.
		mAppearTask = Routine.Serial(
			LoadSwfBundles(LinkageSWF.HELPER, LinkageSWF.CARD_TRIBE_CELL),
			RetrieveHelpers(),
			Routine.Func(()=> {
				MainScene.Instance.Unlock();
				this.AddViews();
			})
		);
		UnityUtils.StartCoroutine(mAppearTask);
	}
	
	private IEnumerator RetrieveHelpers()
	{
		// A list fetched on an earlier appearance is reused, so returning to this screen skips the
		// API.
		if (mHelperList != null) {
			yield break;
		}
		MainScene.Instance.Lock();

		var apiCache = new BattleHelperAPICache();
		apiCache.Retrieve((ImmutableBattleHelperListModel helpers)=> {
			mHelperList = helpers;
			apiCache.Destroy();
		}, (APIError apiError)=> {
			// On failure the screen is unlocked before the alert appears, and closing the alert
			// pops this controller off the navigation stack.
			MainScene.Instance.Unlock();
			var alert = AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (IAlert currentAlert, int index)=> {
				NavigationController.PopViewController();
			}, "閉じる");
			apiCache.Destroy();
		});

		// Polls once per frame until the success callback stores the list, which keeps the serial
		// routine from reaching AddViews early.
		while (mHelperList == null) { yield return null; }
	}

	private void AddTab()
	{
		RemoveTab();
		var view = LinkageSWF.CreateMovieClip(LinkageSWF.HELPER, "HelperTabView");
		// Example: with a scale of 0.5, the helper text sits 40 units below the top of the content
		// rect. The tab sits 25 units below the text and 7 units left of the rect's edge.
		var rect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;

		MovieClip helperText 
		 	= view.getChildByName<MovieClip>("HelperText");
		helperText.scaleX 
			= helperText.scaleY
		 	= LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
		helperText.x = rect.x + rect.width * 0.5f;
		helperText.y = rect.y + TEXT_MARGIN_TOP * helperText.scaleY;
		mView_mc.addChild(helperText);

		MovieClip tab 
			 = view.getChildByName<MovieClip>("HelperTab");
		mTabView_mc = new TabView(tab, TAB_LIST_COUNT, (TabView sender, int newIndex)=> {
			UpdateHeader(newIndex);
		});
		mTabView_mc.scaleX 
			= mTabView_mc.scaleY
			= LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
		mTabView_mc.x = rect.x - TAB_LEFT_MARGIN * mTabView_mc.scaleX;
		mTabView_mc.y = helperText.y + TAB_TOP_MARGIN * helperText.scaleY;

		mTabView_mc.UpdateBaseLayerToTop();
		// Index 0 matches the initial mTribe of GOD, so the highlighted tab and the list contents
		// agree on first display.
		mTabView_mc.Update(0);
		mView_mc.addChild(mTabView_mc);
	}

	private void RemoveTab()
	{
		if (mTabView_mc != null) {
			mTabView_mc.Destroy();
			mView_mc.removeChild(mTabView_mc);
			mTabView_mc = null;
		}
	}

	private void UpdateHeader(int index)
	{
		// mTribe must change before the cell count does, because UpdateCell reads
		// mHelperList[mTribe] for each visible cell.
		mTribe = IndexToTribe(index);
		List<ImmutableBattleHelperModel> helperModels = mHelperList[mTribe];

		mTabView_mc.Update(index);
		mListView_mc.UpdateCellCount(helperModels.Count);
		mListView_mc.ScrollToTop();
	}

	private void AddListView()
	{
		RemoveListView();
		List<ImmutableBattleHelperModel> helperModels = mHelperList[mTribe];

		// The list starts at the tab's bottom edge (its y plus BaseHeight), so AddTab has to run
		// before this.
		Rect rect =	LayoutUtils.CalculateContentRect(
			mTabView_mc.y + mTabView_mc.BaseHeight,
			LayoutUtils.TAB_BAR_H);
		mListView_mc = new ListView_Helper(null, CreateCell, UpdateCell);
		mListView_mc.UpdateTableRect(rect, 0, 30, 30, 0);
		mListView_mc.UpdateCellCount(helperModels.Count);
		mListView_mc.MaskEnabled = true;
		mView_mc.addChild(mListView_mc);
	}
	
	private void RemoveListView()
	{
		if (mListView_mc != null) {
			mListView_mc.Destroy();
			mView_mc.removeChild(mListView_mc);
			mListView_mc = null;
		}
	}

	private HelperCell CreateCell()
	{
		var cell = new HelperCell((sender, isLongTouch)=> 
		{
			// The isLongTouch flag is not consulted. This action opens the detail view for a
			// mutable copy of the helper's card.
			var helperModel = mHelperList[mTribe][sender.Index];
			var cardModel = helperModel.HelperCard.CopyAsMutableCardModel();
			PresentOthersCardDetail(cardModel, null);
		}, (sender) => 
		{
			if (mSelectCallback != null) {
				ImmutableBattleHelperModel helperModel = mHelperList[mTribe][sender.Index];
				mSelectCallback(helperModel);
			}
		});

		if (!string.IsNullOrEmpty(mArea.StageSelectClick)) {
			cell.SetSelectionSe(mArea.StageSelectClick);
		}

		return cell;
	}

	private void UpdateCell(HelperCell cell)
	{
		var helperModel = mHelperList[mTribe][cell.Index];
		cell.Update(helperModel);
	}

	/// <summary>
	/// Maps tab positions 0, 1 and 2 to GOD, DEMON and DRAGON. Any other index logs an error and
	/// yields Tribe.UNKNOWN.
	/// </summary>
	private Tribe IndexToTribe (int index) 
	{
		Tribe tribe = Tribe.UNKNOWN;
		switch(index) {
			case 0:
				tribe = Tribe.GOD;
				break;
			case 1:
				tribe = Tribe.DEMON;
				break;
			case 2:
				tribe = Tribe.DRAGON;
				break;
			default:
				Debug.LogError("indexに対応したtribeがありません");
				break;
		}
		return tribe;
	}
}
}
