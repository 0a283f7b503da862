/*
 * Drives the solo-play battle list, which a left swipe replaces with the player-versus-player
 * list. Appearing with QUEST_AREA as the destination pushes the quest list straight away.
 * Otherwise it waits briefly and loads the CPU battle model once. It then either jumps to the
 * battle named in the navigation options or adds the views. The header and the area list are built
 * from that model, and picking an area pushes that area's stage list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;

using BattleAreaModel_List = System.Collections.Generic.List<BraleZo.ReversiD.Main.Models.BattleAreaModel>;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers.Battle {
// type definitions
public class VsCpuTopViewController : AbstractBattleListViewController, ISwipableViewController {
// public, internal
	public VsCpuTopViewController(DisplayObjectContainer container, MutableTopInfoModel topInfo)
		: base(container)
	{
		this.Content = Content.VS_CPU_TOP;
		this.Title = "ソロプレイ";
		mTopInfoModel = topInfo;
	}

	public AppViewController CreateNextSwipeViewController()
	{
		return new VsPlayerTopViewController(mContainer_mc, mTopInfoModel);
	}

	public GestureType GetUsableGestureType()
	{
		return GestureType.SWIPE_TO_LEFT;
	}

	public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
	{
		base.Appear(animated, destinationContent, navigationOptions);
		// This path pushes the quest list without loading the CPU model, skipping StartAppearTask
		// entirely.
		if (destinationContent == Content.QUEST_AREA) {
			PushQuestListViewController(navigationOptions);
		}else{
			StartAppearTask();
		}
	}

	public override void Disappear(bool animated)
	{
		base.Disappear(animated);
	}

	public override void Destroy()
	{
		base.Destroy();
	}

	public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
	{
		return NavigationBarTitleIcon.VS_CPU;
	}

	public override NavigationBarStyle PreferredNavigationBarStyle()
	{
		return NavigationBarStyle.LIGHT_BLUE;
	}

// protected
	protected override bool IsPvP
	{
		get {
			return false;
		}
	}

	protected override AppDisplayObjectContainer CreateListHeaderView()
	{
		// The header's quest action pushes the quest list with no navigation options.
		mHeader_mc = new VsCpuTopViewHeader(mVsCpuModel.QuestBonusList, ()=> {
			PushQuestListViewController(null);
		});
		return mHeader_mc;
	}

	protected override BattleAreaModel_List GetActiveBattleAreaList()
	{
		// UpdateAll runs before the in-session event list is read, each time the list is rebuilt.
		mVsCpuModel.UpdateAll();
		return mVsCpuModel.GetEventListInSession<BattleAreaModel>();
	}

	protected override void CompleteAppearTask()
	{
		base.CompleteAppearTask();
		// A BattleId in the navigation options takes the jump-to-battle path instead of building
		// the list views.
		if (CurrentNavigationOptions.BattleId != null)
		{
			NavigateBattleDetailIfPossible(CurrentNavigationOptions.BattleId, CurrentNavigationOptions);
		}else{
			AddViews();
		}
	}

	protected override void UpdateTimmingSync()
	{
		base.UpdateTimmingSync();
		// Relies on CreateListHeaderView having already assigned mHeader_mc.
		mHeader_mc.Update();
	}

	protected override void NavigateBattleDetail(BattleAreaModel battleArea, INavigationOptions navigationOptons = null)
	{
		PushSelectBattleStageListViewController(battleArea, navigationOptons);
	}

//==============================================================================
// private, private static

	private VsCpuModel mVsCpuModel;
	private VsCpuTopViewHeader mHeader_mc;

	private void StartAppearTask()
	{
		MainScene.Instance.Lock();
		mAppearTask = Routine.Serial(
			Routine.Wait(0.1f),
			RetrieveVsData(),
			Routine.Func(CompleteAppearTask)
		);
		UnityUtils.StartCoroutine(mAppearTask);
	}
	
	private IEnumerator RetrieveVsData()
	{
		// The model is kept after the first fetch, so later appearances skip the API.
		if (mVsCpuModel != null) {
			yield break;
		}
		var apiCache = new VsCpuAPICache();
		apiCache.Retrieve((VsCpuModel vsModel)=> {
			mVsCpuModel = vsModel;
			apiCache.Destroy();
		}, (APIError apiError)=> {
			// On failure the screen is unlocked, and closing the alert pops this controller. The
			// loop below keeps waiting because mVsCpuModel stays null.
			MainScene.Instance.Unlock();
			var alert = AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (IAlert currentAlert, int index)=> {
				NavigationController.PopViewController();
			}, "閉じる");
			apiCache.Destroy();
		});

		while (mVsCpuModel == null) { yield return null; }
	}

	private void PushQuestListViewController(INavigationOptions options = null)
	{
		var vc = new QuestListViewController(mContainer_mc);
		NavigationController.PushViewController(vc, Content.UNKNOWN, options);
	}
}
}
