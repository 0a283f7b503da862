/*
 * Drives the player-versus-player battle list, which a right swipe replaces with the solo-play
 * list. Each appearance fetches the PvP status and loads the player battle model once. It then
 * routes by destination: class match top, practice battle top, a battle id from the navigation
 * options, or the list itself with a maintenance overlay when needed. During maintenance the
 * destination and options are cleared before routing. Picking an area dispatches on its event
 * type: colosseums are pushed directly, while cups and BW matches check the schedule, fetch their
 * info and check the schedule again before pushing. API failures go through OnAPIError, which
 * unlocks the screen and pops this controller once the alert is closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using pumpkin.display;

using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Utils;

using BattleAreaModel_List = System.Collections.Generic.List<BraleZo.ReversiD.Main.Models.BattleAreaModel>;
using StringList = System.Collections.Generic.List<string>;

namespace BraleZo.ReversiD.Main.Controllers.Battle {
// type definitions
public class VsPlayerTopViewController : AbstractBattleListViewController, ISwipableViewController {
// public, internal
	public VsPlayerTopViewController(DisplayObjectContainer container, MutableTopInfoModel topInfoModel)
		: base(container)
	{
		this.Content = Content.VS_PLAYER_TOP;
		this.Title = "逆転バトル";
		mTopInfoModel = topInfoModel;
	}

	private bool IsPvPMaintenance
	{
		get {
			// A status that hasn't arrived yet counts as not in maintenance.
			return mPvPStatus != null && mPvPStatus.IsMaintenance;
		}
	}

	public AppViewController CreateNextSwipeViewController()
	{
		return new VsCpuTopViewController(mContainer_mc, mTopInfoModel);
	}

	public GestureType GetUsableGestureType()
	{
		return GestureType.SWIPE_TO_RIGHT;
	}

	public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
	{
		base.Appear(animated, destinationContent, navigationOptions);
		StartAppearTask();
	}

	public override void Disappear(bool animated)
	{
		// The overlay is removed before the base class hides the view. A later appearance starts
		// without it, and AddViews decides again whether it is needed.
		RemoveMaintenanceView();
		base.Disappear(animated);
	}

	public override void Destroy()
	{
		base.Destroy();
	}

	public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
	{
		return NavigationBarTitleIcon.VS_PLAYER;
	}

	public override NavigationBarStyle PreferredNavigationBarStyle()
	{
		return NavigationBarStyle.RED;
	}

// protected
	protected override bool IsPvP
	{
		get {
			return true;
		}
	}

	protected override void CompleteAppearTask()
	{
		base.CompleteAppearTask();
		// During maintenance, RetrievePvPStatus resets mDestinationContent to UNKNOWN, which sends
		// control to the default branch.
		switch (mDestinationContent) {
		case Content.CLASS_MATCH_TOP:
			PushClassMatchTopViewController();
			break;
		case Content.PRACTICE_BATTLE_TOP:
			PushPracticeBattleTopViewController(CurrentNavigationOptions);
			break;
		default:
			if (CurrentNavigationOptions.BattleId != null)
			{
				NavigateBattleDetailIfPossible(CurrentNavigationOptions.BattleId, CurrentNavigationOptions);
			}else{
				AddViews();
			}
			break;
		}
	}

	protected override void AddViews()
	{
		base.AddViews();
		// Runs after the base views exist, so the overlay is added to mView_mc after them.
		AddMaintenanceViewIfRequired();
	}

	protected override AppDisplayObjectContainer CreateListHeaderView()
	{
		var campaignMessages = mVsPlayerModel.GetPvPCampaignMessageList();
		mHeader_mc = new VsPlayerTopViewHeader(mDisplayTime, mVsPlayerModel.ClassMatchInfo.Status.SeasonReport, mActiveClassMatchBonusList, campaignMessages, ()=> {
			PushPracticeBattleTopViewController(null);
		}, ()=> {
			PushClassMatchTopViewController();
		});
		// The campaign flag is set true only when there is at least one message. A null or empty
		// list sets it false.
		if(mTopInfoModel != null){
			mTopInfoModel.ChangeExistsPvPCampaign(campaignMessages != null && campaignMessages.Count > 0);
		}

		return mHeader_mc;
	}

	protected override List<BattleAreaModel> GetActiveBattleAreaList()
	{
		// The time is captured once, so the bonus list built here and the header built in
		// CreateListHeaderView use the same moment.
		mDisplayTime = APIClock.Instance.Now;
		mVsPlayerModel.UpdateAll();
		mActiveClassMatchBonusList = mVsPlayerModel.ClassMatchInfo.ClassMatchBonus.CreateNewList(mDisplayTime);
		return mVsPlayerModel.GetEventListInSession<BattleAreaModel>();
	}
	
	protected override void UpdateCell(BattleAreaCell cell)
	{
		base.UpdateCell(cell);

		if (cell.TargetArea.IsDairyColosseum)
		{
			cell.LiliaIconEnabled = LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.DAIRY_COLOSSEUM);
		}

		// The flag icon and the Lilia icon are mutually exclusive: the flag shows only when the
		// Lilia icon is off.
		cell.SetFlagIconVisibility(!cell.LiliaIconEnabled);
	}

	protected override void UpdateTimmingSync()
	{
		base.UpdateTimmingSync();
		mHeader_mc.Update();
	}

	protected override void NavigateBattleDetail(BattleAreaModel battleArea, INavigationOptions navigationOptons = null)
	{
		// Colosseums open straight away, cups and BW matches go through a schedule check first,
		// and any other type only logs an error.
		if (battleArea.EventAreaType == BattleEventAreaType.COLOSSEUM)
		{
			PushColosseumViewController(battleArea, navigationOptons);
		}else if (battleArea.EventAreaType == BattleEventAreaType.CUP)
		{
			CheckCupSchedule(battleArea);
		}else if (battleArea.EventAreaType == BattleEventAreaType.BWMATCH)
		{
			CheckBWMatchSchedule(battleArea as BWMatchAreaModel);
		}else{
			Debug.LogError("Invalid battleArea: " + battleArea);
		}
	}

//==============================================================================
// private, private static

	private double mDisplayTime;
	private VsPlayerModel mVsPlayerModel;
	private ImmutableBonusListModel mActiveClassMatchBonusList;
	private ImmutablePvPBattleStatusModel mPvPStatus;
	private VsPlayerTopViewHeader mHeader_mc;
	private MaintenanceView mMaintenanceView_mc;

	private void StartAppearTask()
	{
		MainScene.Instance.Lock();
		mAppearTask = Routine.Serial(
			RetrievePvPStatus(),
			RetrieveVsData(),
			Routine.Func(CompleteAppearTask)
		);
		UnityUtils.StartCoroutine(mAppearTask);
	}
	
	private IEnumerator RetrievePvPStatus()
	{
		bool retrieving = true;
		var api = new PvPBattleStatusAPI();
		// Unlike the battle model, the status is fetched on every appearance, so maintenance that
		// starts between visits is picked up.
		api.RegisterCallback((AppAPI sender, ImmutablePvPBattleStatusModel status)=> {
			mPvPStatus = status;
			retrieving = false;
		}, (AppAPI sender, APIError apiError)=> {
			OnAPIError(apiError);
		});
		api.Send();

		// On error, retrieving stays true and the routine never reaches RetrieveVsData.
		// OnAPIError's alert pops the controller instead.
		while (retrieving) { yield return null; }

		if (IsPvPMaintenance)
		{// メンテナンス中はメンテ画面のみ表示
			// Clearing these keeps CompleteAppearTask out of the class match and practice branches
			// while PvP is under maintenance.
			CurrentNavigationOptions = null;
			mDestinationContent = Content.UNKNOWN;
		}		
	}
	
	private IEnumerator RetrieveVsData()
	{
		// The model is cached after the first fetch, and later appearances reuse it without
		// calling the API.
		if (mVsPlayerModel != null) {
			yield break;
		}
		var apiCache = new VsPlayerAPICache();
		apiCache.Retrieve((VsPlayerModel vsPlayer)=> {
			mVsPlayerModel = vsPlayer;
			apiCache.Destroy();
		}, (APIError apiError)=> {
			OnAPIError(apiError);
			apiCache.Destroy();
		});

		while (mVsPlayerModel == null) { yield return null; }
	}

	private void AddMaintenanceViewIfRequired()
	{
		if (!IsPvPMaintenance)
		{
			RemoveMaintenanceView();
			return;
		}

		// If the overlay is already shown there is nothing to do, so repeated AddViews calls don't
		// stack overlays.
		if (mMaintenanceView_mc != null)
		{
			return;
		}

		mMaintenanceView_mc = new MaintenanceView(mPvPStatus.MaintenanceMessage, "＜プレイヤー対戦 メンテナンス＞", 800f);
		mView_mc.addChild(mMaintenanceView_mc);
		// Sized to the list's content rect, so the overlay occupies the area where the battle list
		// sits.
		mMaintenanceView_mc.SetContentRect(GetListViewContentRect(), true);
	}

	private void RemoveMaintenanceView()
	{
		if (mMaintenanceView_mc != null)
		{
			mMaintenanceView_mc.Destroy();
			mMaintenanceView_mc = null;
		}
	}

	private void PushClassMatchTopViewController()
	{
		var controller = new ClassMatchTopViewController(mContainer_mc);
		NavigationController.PushViewController(controller, Content.UNKNOWN, null);
	}

	private void PushPracticeBattleTopViewController(INavigationOptions options = null)
	{
		var controller = new PracticeBattleTopViewController(mContainer_mc, mVsPlayerModel);
		NavigationController.PushViewController(controller, Content.UNKNOWN, options);
	}

	private void PushColosseumViewController(BattleAreaModel area, INavigationOptions navigationOptions = null)
	{
		var controller = new ColosseumViewController(mContainer_mc, mVsPlayerModel, area);
		NavigationController.PushViewController(controller, Content.UNKNOWN, navigationOptions);
	}

	private void CheckCupSchedule(BattleAreaModel area)
	{
		var schedule = BattleAreaHelper.GetScheduleNow(area);
		// An area with no current schedule gets the inactive-event alert instead of a server
		// request.
		if (schedule == null) {
			ShowDeactiveAlert(area);
			return;
		}

		RetrieveCupInfo();
	}

	private void RetrieveCupInfo()
	{
		// The Lock taken here is released in the success callback before the next screen is
		// pushed, and in OnAPIError on failure.
		MainScene.Instance.Lock();
		var api = new CupInfoAPI(UserManager.Instance.Session);
		api.RegisterCallback((AppAPI sender, CupInfoModel cupInfo)=> {
			MainScene.Instance.Unlock();
			PushCupTermViewController(cupInfo);
		}, (AppAPI sender, APIError apiError)=> {
			OnAPIError(apiError);
		});
		api.Send();
	}

	private void PushCupTermViewController(CupInfoModel cupInfo)
	{
		// The schedule is checked again against the area returned in the cup info, because the
		// event may have ended while the request was in flight.
		var schedule = BattleAreaHelper.GetScheduleNow(cupInfo.BattleArea);
		if (schedule == null) {
			ShowDeactiveAlert(cupInfo.BattleArea);
			return;
		}

		var controller = AbstractCupTermViewController.Create(mContainer_mc, cupInfo);
		if (controller != null) {
			NavigationController.PushViewController(controller, Content.UNKNOWN, null);
		} else {
			Debug.LogError("Invalid cupinfo:" + cupInfo);
		}
	}

	private void CheckBWMatchSchedule(BWMatchAreaModel bwMatchArea)
	{
		var schedule = BattleAreaHelper.GetScheduleNow(bwMatchArea);
		if (schedule == null) {
			ShowDeactiveAlert(bwMatchArea);
			return;
		}

		// The cached info is used only during the BATTLE term when the area's team is still
		// unknown. For example, the same area in the BATTLE term with a known team, or in any
		// other term, gets a fresh BWMatchInfoAPI request.
		bool useCache = schedule.Term == BattleScheduleTerm.BATTLE
			&& bwMatchArea.Team == BWMatchTeam.UNKNOWN;
		RetrieveBWMatchInfo(bwMatchArea, useCache);
	}

	private void RetrieveBWMatchInfo(BWMatchAreaModel area, bool useCache)
	{
		// Released in either success callback before the term screen is pushed, or in OnAPIError
		// on failure.
		MainScene.Instance.Lock();
		if (useCache) {
			var apiCache = new BWMatchInfoAPICache(area.Id);
			apiCache.Retrieve((BWMatchInfoModel bwMatchInfo)=> {
				MainScene.Instance.Unlock();
				PushBWMatchTermViewController(bwMatchInfo, area);
				apiCache.Destroy();
			}, (APIError apiError) => {
				OnAPIError(apiError);
				apiCache.Destroy();
			});
		} else {
			var api = new BWMatchInfoAPI(UserManager.Instance.Session);
			api.RegisterCallback((AppAPI sender, BWMatchInfoModel bwmatchInfo)=> {
				MainScene.Instance.Unlock();
				PushBWMatchTermViewController(bwmatchInfo, area);
			}, (AppAPI sender, APIError apiError)=> {
				OnAPIError(apiError);
			});
			api.Send(area.Id);
		}
	}

	private void PushBWMatchTermViewController(BWMatchInfoModel info, BWMatchAreaModel bannerArea)
	{
		var schedule = BattleAreaHelper.GetScheduleNow(info.BattleArea);
		if (schedule == null) {
			ShowDeactiveAlert(info.BattleArea);
			return;
		}
		// bannerArea is the area tapped in the list, passed alongside the fetched info. A null
		// controller from Create is only logged.
		var controller = AbstractBWMatchTermViewController.Create(mContainer_mc, info, bannerArea);
		if (controller != null) {
			NavigationController.PushViewController(controller, Content.UNKNOWN, null);
		} else {
			Debug.LogError("Invalid bwMatch info:" + info);
		}
	}
	
	private void ShowDeactiveAlert(BattleAreaModel eventArea)
	{
		AlertsFactory.CreateDeactiveEvent(CameraHelper.AlertLayer, eventArea.Name);
	}

	private void OnAPIError(APIError apiError) {
		MainScene.Instance.Unlock();
		// Closing the alert pops this controller, so each failure path routed here leaves the
		// screen.
		var alert = AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (IAlert currentAlert, int index)=> {
			NavigationController.PopViewController();
		}, "閉じる");
	}

}
}
