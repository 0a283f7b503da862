/*
 * Shows the mission screen and turns the player's actions on it into server calls. Appear runs a
 * serial routine that loads the mission asset bundle, fetches the mission list, then builds the
 * view, with the main scene locked until the view is added. After that, the view's callbacks drive
 * the flow: switching tabs, opening a mission's link, claiming a reward or swapping a mission.
 * Each of those server calls locks the scene again and unlocks it in its success or error handler.
 * The mission list model is shared by every step and is updated locally after each successful call
 * before the view is reloaded.
 */
using System.Collections;
using pumpkin.events;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Notifications;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class MissionViewController : AppViewController
	{
		/// <summary>
		/// Passed to MissionHelper.GetStartDisplayMissionType to choose the first tab shown.
		/// </summary>
		private bool mForceDisplay;
		/// <summary>
		/// Called at most once, because Dismiss clears it after the first call.
		/// </summary>
		private System.Action<IMission, int> mDismissCallback;

		// Data
		private MutableMissionTypeListModel mMissionTypeList;

		// Views
		private MissionView mMissionView_mc;

		public MissionViewController(pumpkin.display.DisplayObjectContainer container, bool forceDisplay, System.Action<IMission, int> dismissCallback) : base(container)
		{
			Content = Content.MISSION;
			Title = "ミッション";

			mForceDisplay = forceDisplay;
			mDismissCallback = dismissCallback;
		}

		public override NavigationBarStyle PreferredNavigationBarStyle()
		{
			return NavigationBarStyle.PINK;
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
			return NavigationBarTitleIcon.MISSION;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			// Every appearance reloads the bundle and refetches the list, so the data shown is
			// never reused from an earlier visit.
			StartAppearTask();
		}

		public override bool PreferredNavigationBarShadowHidden()
		{
			return true;
		}

		public override void Disappear(bool animated)
		{
			StopAppearTask();
			RemoveMissionView();
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			RemoveMissionView();
			base.Destroy();
		}

		/// <summary>
		/// Returns -1 while the mission list has not loaded yet, so callers can tell "no data"
		/// apart from a count of zero.
		/// </summary>
		public int GetTotalBadge()
		{
			var badge = mMissionTypeList != null ? mMissionTypeList.GetTotalBadge() : -1;
			return badge;
		}

		protected override bool ContentNavigationBarShadowRequired()
		{
			return true;
		}



		private void StartAppearTask()
		{
			MainScene.Instance.Lock();
			// Stopping any earlier routine first keeps two load sequences from running at once and
			// adding two views.
			StopAppearTask();
			mAppearTask = Routine.Serial
				(
					LoadSwfBundles(BraleZo.ReversiD.Assets.LinkageSWF.MISSION),
					RetrieveMissionList(),
					Routine.Func(() => 
						{
							// Unlocking happens only here, after both earlier steps finish; on
							// failure, OnAPIError unlocks instead.
							MainScene.Instance.Unlock();
							AddMissionView();
						})
				);
			UnityUtils.StartCoroutine(mAppearTask);
		}

		private IEnumerator RetrieveMissionList()
		{
			// Only the success callback clears this flag, so the loop below ends only on success;
			// the error path calls StopAppearTask instead.
			bool waiting = true;
			var api = new MissionListAPI(UserManager.Instance.Session);
			api.RegisterCallback(
					(sender, list) => 
					{
						waiting = false;
						mMissionTypeList = list;
						mMissionTypeList.UpdateAvailableMissions(APIClock.Instance.Now);
						// The beginner notification stays on only while some beginner mission is
						// unfinished.
						LocalNotification<MissionBeginnerNotification>.Instance.Required = !mMissionTypeList.IsAllBeginnerMissionsCompleted();
					},
					(sender, apiError) =>
					{
						OnAPIError(apiError);
					}
				);
			api.Send();
			while(waiting){yield return null;}
		}

		private void AddMissionView()
		{
			RemoveMissionView();
			mMissionView_mc = new MissionView(mMissionTypeList,
					// onBeforeSelectTab:
					(beforeIndex, currentIndex) => 
					{ 
						SelectTab(beforeIndex, currentIndex);
					},
					// onClose:
					() => 
					{ 
						Dismiss(null);
					},
					// onSelectMission:
					(mission) =>
					{
						SelectMission(mission);
					},
					// onSelectCharacter:
					(card) =>
					{
						PresentOthersCardDetail(card.CopyAsMutableCardModel(), null);
					},
					// onSelectChangeMission:
					(mission) =>
					{
						SelectChangeMission(mission);
					}
				);
			mView_mc.addChild(mMissionView_mc);

			var startDisplayMissionType = MissionHelper.GetStartDisplayMissionType(mForceDisplay, mMissionTypeList);
			// -1 as the earlier index tells SelectTab there is no previous tab to mark as read.
			SelectTab(-1, (int)startDisplayMissionType);
		}

		private void RemoveMissionView()
		{
			if(mMissionView_mc != null)
			{
				mMissionView_mc.Destroy();
				mView_mc.removeChild(mMissionView_mc);
				mMissionView_mc = null;
			}
		}

		/// <summary>
		/// A null mission means the screen closed without picking a mission to jump to.
		/// </summary>
		private void Dismiss(IMission selectedMission)
		{
			if(mDismissCallback != null)
			{
				mDismissCallback(selectedMission, GetTotalBadge());
				mDismissCallback = null;
			}
		}

		private void Reload(bool scrollToTop = false)
		{
			// Index 0 is treated as the beginner tab here.
			bool isBeginnerMission = mMissionView_mc.SelectedIndex == 0;
			// Once the last beginner mission is done, the view moves on to the next tab and turns
			// the beginner notification off, and the tab is not reloaded.
			if(isBeginnerMission && mMissionTypeList.IsAllBeginnerMissionsCompleted())
			{
				SelectTab(mMissionView_mc.SelectedIndex, mMissionView_mc.SelectedIndex + 1);
				LocalNotification<MissionBeginnerNotification>.Instance.Required = false;
				return;
			}
			mMissionView_mc.Reload(scrollToTop);
		}

		private void SelectTab(int beforeIndex, int currentIndex)
		{
			// The tab being left is marked read locally, so its "new" state clears when the user
			// switches away.
			if(beforeIndex >= 0)
			{
				var beforeType = MissionHelper.GetMissionTypeByIndex(beforeIndex);
				var beforeMissionType = mMissionTypeList.GetMissionType(beforeType);
				if(beforeMissionType.IsNew()) 
				{
					beforeMissionType.ReadMissions();
				}
			}

			var currentType = MissionHelper.GetMissionTypeByIndex(currentIndex);
			var currentMissionType = mMissionTypeList.GetMissionType(currentType);

			MissionHelper.SaveLastDisplayMissionType(currentType);

			mMissionView_mc.Select(currentIndex);

			// The server is told that a tab with new missions has been seen; nothing waits for a
			// reply.
			if(currentMissionType.IsNew()) 
			{
				var api = new MissionCheckMissionAPI(UserManager.Instance.Session);
				api.Send(currentMissionType.Type);	
			}
		}

		private void SelectMission(IMission mission)
		{
			// The schedule is checked against the API clock before the mission's status is looked
			// at.
			if(mission.IsInSession(APIClock.Instance.Now) == false)
			{
				ShowOutOfScheduleAlert();
				return;
			}

			var status = mission.Status;
			switch(status)
			{
				// Missions in progress lead to their goal, and achieved ones claim a reward; any
				// other status is only logged.
				case MissionStatus.PROGRESS:
					MoveToMission(mission);
					break;
				case MissionStatus.ACHIEVE:
					ReceiveMissionReward(mission);
					break;
				default:
					UnityEngine.Debug.LogError("Invalid status call: " + mission.Status);
					break;
			}
		}

		private void MoveToMission(IMission mission)
		{
			// A mission with no link does nothing when tapped.
			if(mission.Link == null)
			{
				return;
			}

			// Special move
			if(mission.Link.IndexOf("link_to:") >= 0)
			{
				MoveToLink(mission);
				return;
			}

			// Common move
			Dismiss(mission);
			MainSceneHelper.JumpToTabContent(mission.Link);
			return;
		}

		private void MoveToLink(IMission mission)
		{
			MainScene.Instance.Lock();
			var api = new MissionClearMissionAPI(UserManager.Instance.Session);
			api.RegisterCallback(
				(sender, updatedMission) => 
				{
					MainScene.Instance.Unlock();
					// The prefix's length is cut from the start, so "link_to:abc" becomes "abc",
					// and then the session is added as a "session" parameter.
					var linkUrl = mission.Link.Substring("link_to:".Length);
					var url = UrlUtils.BuildUrl(linkUrl, "session", UserManager.Instance.Session.Session);
					UnityEngine.Application.OpenURL(url);

					// The mission is cleared in the local model from the server's reply, and the
					// view is reloaded without scrolling.
					mMissionTypeList.ClearMission(updatedMission);
					Reload(false);
				},
				(sender, apiError) =>
				{
					OnAPIError(apiError);
				});
			api.Send(mission);
		}

		private void SelectChangeMission(IMission mission)
		{
			ConfirmChangeMission(mission);
		}

		private void ReceiveMissionReward(IMission mission)
		{
			MainScene.Instance.Lock();
			var api = new MissionReceiveRewardAPI(UserManager.Instance.Session);
			api.RegisterCallback(
					(sender, result) => 
					{
						OnReceiveMissionRewardSuccess(mission, result);
					},
					(sender, apiError) =>
					{
						OnAPIError(apiError);
					}
				);
			api.Send(mission);
		}

		private void OnReceiveMissionRewardSuccess(IMission source, ImmutableReceiveMissionRewardModel result)
		{
			MainScene.Instance.Unlock();

			// Merge
			UserManager.Instance.MergeDistRewards(result.DistRewards, true);
			// The bool from ReceiveReward becomes Reload's scrollToTop argument.
			var isReceived = mMissionTypeList.ReceiveReward(source, result);
			Reload(isReceived);

			// Notification
			LocalNotification<MissionRewardNotification>.Instance.Required = mMissionTypeList.GetBadgeExceptTotal() > 0;

			AlertsFactory.CreateReceiveMissionReward(CameraHelper.AlertLayer, source.Reward.DetailName, null);
		}

		private void ConfirmChangeMission(IMission source)
		{
			AlertsFactory.CreateComfirmChangeMission(CameraHelper.AlertLayer,
					(sender, index) =>
					{
						// The swap request is sent only when the positive button is chosen;
						// cancelling does nothing.
						if(sender.IsSelectPositive) ChangeMission(source);
					});
		} 

		private void ChangeMission(IMission source)
		{
			MainScene.Instance.Lock();
			var api = new MissionChangeMissionAPI(UserManager.Instance.Session);
			api.RegisterCallback(
					(sender, newMission) => 
					{
						OnChangeMissionSuccess(source, newMission);
					},
					(sender, apiError) =>
					{
						OnAPIError(apiError);
					}
				);
			api.Send(source);
		}

		private void OnChangeMissionSuccess(IMission targetMission, MutableMissionModel newMission)
		{
			MainScene.Instance.Unlock();
			// The old mission is replaced locally with the one the server returned, so no full
			// refetch is needed.
			mMissionTypeList.ChangeMission(targetMission, newMission);
			Reload();
		}

		private void OnAPIError(APIError apiError)
		{
			// Every locking path ends up here on failure, so the scene is always unlocked, and any
			// running load routine is stopped as well.
			MainScene.Instance.Unlock();
			StopAppearTask();
			// Out-of-schedule errors show the schedule alert instead of the generic one, and the
			// screen stays open.
			if(apiError.Status == APIStatus.ERRORS_MISSION_OUTOFSCHEDULE)
			{
				ShowOutOfScheduleAlert();
				return;
			}
			AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, 
					(alert, index) => 
					{
						Dismiss(null);
					},
					"閉じる");
		}

		private void ShowOutOfScheduleAlert()
		{
			AlertsFactory.CreateMissionOutOfSchedule(CameraHelper.AlertLayer,
					(alert, index) => 
					{
						// Closing this alert runs Disappear and then Appear, which removes the
						// view and restarts the full load with fresh data.
						Disappear(true);
						Appear(true, Content.UNKNOWN, null);
					});
		}
	}
}
