/*
 * Lists the event areas that are in session and opens the detail screen for the one the user
 * picks. Appear refreshes the events from the battle list, then either opens the event held in the
 * static ReservedEventId or builds the list after a short locked delay. Opening an event picks one
 * of three paths: colosseum, cup or normal event. The cup path first checks the schedule, removes
 * the list and asks the server for cup info before pushing a cup term screen. Whenever an event
 * cannot be opened, the flow alerts the user, resets BattleHelper's pending battle and rebuilds
 * the list if it is gone. The scroll position is saved on Disappear and restored when the list is
 * rebuilt.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.Battle;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
    /// <summary>
    /// イベントエリア一覧画面ViewController
    /// </summary>
    public class EventAreaListViewController : AppViewController
    {
        /// <summary>
        /// Static, so another screen can set it before this one appears. Appear consumes it, and
        /// PushEventDetailViewControllerIfExists sets it back to null.
        /// </summary>
        public static string ReservedEventId = null;

        // ===========================================================
        // Fields
        // ===========================================================

        private MutableBattleListModel mBattleList;
        /// <summary>
        /// Refreshed by UpdateEventList on each Appear and after a failed cup request.
        /// </summary>
        private List<MutableBattleAreaModel> mEventList;
        private EventAreaListView mAreaListView_mc;
        /// <summary>
        /// Starts at float.MaxValue, which is what ScrollTo gets the first time. After that it
        /// holds the position saved in Disappear.
        /// </summary>
        private float mScrollY = float.MaxValue;

        // ===========================================================
        // Constructor
        // ===========================================================

        public EventAreaListViewController(DisplayObjectContainer container, MutableBattleListModel battleList)
            : base(container)
        {
            this.Content = Content.EVENT_AREA_LIST;
            this.Title = "イベント";

            mBattleList = battleList;
        }

        // ===========================================================
        // Methods from SuperClasses
        // ===========================================================

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // The list must be refreshed first, because both branches below look events up in
            // mEventList.
            UpdateEventList();
            if (HasPreservedEvent)
            {
                var id = ReservedEventId;
                // A reserved event skips the list entirely. The list is built later only if that
                // event cannot be opened.
                PushEventDetailViewControllerIfExists(id);
            }
            else
            {
                StartAppearTask();
            }
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);

            if (mAreaListView_mc != null)
            {
                // Read before RemoveAreaListView destroys the view, so the next build can restore
                // it.
                mScrollY = mAreaListView_mc.ScrollY;
            }
            RemoveAreaListView();
        }

        public override void Destroy()
        {
            RemoveAreaListView();

            base.Destroy();
        }

        public override bool ProfileHeaderHidden()
        {
            return false;
        }

        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            return NavigationBarStyle.PURPLE;
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.EVENT;
        }


        // ===========================================================
        // Methods
        // ===========================================================

        private bool HasPreservedEvent
        {
            get
            {
                return ReservedEventId != null;
            }
        }

        private void StartAppearTask()
        {
            // The lock is held through a two-fixed-step wait and released right before the list is
            // built.
            MainScene.Instance.Lock(true); // Drawコールが全て終わるまでUnlockしてはいけない
            mAppearTask = Routine.Serial(
                Routine.Wait(Time.fixedDeltaTime * 2f),
                Routine.Func(() => { // appearは処理が行われている間に各クラスのupdateが行われると不具合が起こりやすいので、コルーチンで少し遅らせて処理する
                    MainScene.Instance.Unlock();
                    AddAreaListViewIfRequired();
                })
                );
            UnityUtils.StartCoroutine(mAppearTask);
        }

        private void AddAreaListViewIfRequired()
        {
            // Keeps the list from being added twice. Several failure paths call this while the
            // list may still be attached.
            if (mAreaListView_mc != null)
            {
                return;
            }

            // Filters the events a second time by the current session check, so an event that
            // ended after UpdateEventList is not shown.
            List<ImmutableBattleAreaModel> events = new List<ImmutableBattleAreaModel>();
            mEventList.ForEach(area => {
                bool validated = EventBattleHelper.IsEventInSessionNow(area);
                if (validated)
                {
                    events.Add(area);
                }
            });

            mAreaListView_mc = new EventAreaListView(events, index => {
                // The index refers to the filtered events list, not mEventList, so it is mapped
                // through events to get the Id.
                PushEventDetailViewControllerIfExists(events[index].Id);
            });
            mView_mc.addChild(mAreaListView_mc);
            mAreaListView_mc.ScrollTo(mScrollY);
        }

        private void RemoveAreaListView()
        {
            if (mAreaListView_mc != null)
            {
                mAreaListView_mc.Destroy();
                mView_mc.removeChild(mAreaListView_mc);
                mAreaListView_mc = null;
            }
        }

        private void PushEventDetailViewControllerIfExists(string eventId)
        {
            MutableBattleAreaModel eventArea = null;
            // Matches the Id, or a colosseum's short Id. If several entries match, the last one in
            // the list wins. If none match, eventArea stays null.
            mEventList.ForEach(e => {
                if (e.Id == eventId)
                {
                    eventArea = e;
                }
                else if (e.IsColosseum && e.ColosseumShortId == eventId)
                {
                    eventArea = e;
                }
            });

            // A null eventArea is passed here as well, and the else branch below handles a null
            // name.
            bool validated = EventBattleHelper.IsEventInSessionNow(eventArea);
            if (validated)
            {
                if (eventArea.IsColosseum)
                {
                    PushColosseumViewController(eventArea);
                }
                else if (eventArea.IsCup)
                {
                    // Cups are not pushed directly; their schedule is checked first.
                    CheckCupSchedule(eventArea);
                }
                else
                {
                    PushNormalEventViewController(eventArea);
                }
            }
            else
            {
                var eventName = eventArea != null ? eventArea.Name : null;
                AlertsFactory.CreateDeactiveEvent(CameraHelper.AlertLayer, eventName);
                BattleHelper.ResetBattleJustBefore();
                // Rebuilds the list so the user is not left on an empty screen after the alert.
                AddAreaListViewIfRequired();
            }

            // Runs on every path, so a reserved Id is used at most once.
            ClearPreservedEventId();
        }

        private void ClearPreservedEventId()
        {
            ReservedEventId = null;
        }

        private void PushNormalEventViewController(MutableBattleAreaModel eventArea)
        {
            EventStageListViewController viewController = new EventStageListViewController(mContainer_mc, eventArea);
            NavigationController.PushViewController(viewController);
        }

        private void PushColosseumViewController(MutableBattleAreaModel eventArea)
        {
            ColosseumViewController viewController = new ColosseumViewController(mContainer_mc, eventArea);
            NavigationController.PushViewController(viewController);
        }

        private void CheckCupSchedule(MutableBattleAreaModel eventArea)
        {
            ImmutableBattleScheduleModel schedule = EventBattleHelper.GetScheduleNow(eventArea);
            // Exits before the server call when no schedule is active now.
            if (schedule == null)
            {
                ShowCupDeactiveAlert(eventArea);
                return;
            }

            // The list is removed before the request. Every failure path after this rebuilds it.
            RemoveAreaListView();
            RetrieveCupInfo();
        }

        private void RetrieveCupInfo()
        {
            // Stays locked during the request. The error path and each failure branch in
            // PushCupTermViewController unlock it.
            MainScene.Instance.Lock(true);
            CupInfoAPI api = new CupInfoAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, cupInfo) => {
                // Distributed rewards are merged into the user, then cleared from the cup info
                // before it is passed on.
                UserManager.Instance.MergeDistRewards(cupInfo.DistRewards, true);
                cupInfo.ClearDistRewards();

                PushCupTermViewController(cupInfo);
            }, (sender, apiError) => {
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "閉じる");
                BattleHelper.ResetBattleJustBefore();
                // The event list is refreshed before rebuilding, since the failure may mean the
                // event has changed.
                UpdateEventList();
                AddAreaListViewIfRequired();
            });
            api.Send();
        }

        private void PushCupTermViewController(CupInfoModel cupInfo)
        {
            // Checks again with the server's area, because the schedule can end between the local
            // check and the reply.
            ImmutableBattleScheduleModel schedule = EventBattleHelper.GetScheduleNow(cupInfo.BattleArea);
            if (schedule == null)
            {
                MainScene.Instance.Unlock();
                ShowCupDeactiveAlert(cupInfo.BattleArea);
                AddAreaListViewIfRequired();
                return;
            }

            // Create picks the cup term screen from the cup info. It returns null for info it
            // cannot handle, which is logged, and the list is rebuilt.
            AbstractCupTermViewController viewController = AbstractCupTermViewController.Create(mContainer_mc, cupInfo);
            if (viewController != null)
            {
                NavigationController.PushViewController(viewController);
            }
            else
            {
                Debug.LogError("Invalid cupinfo:" + cupInfo);
                MainScene.Instance.Unlock();
                AddAreaListViewIfRequired();
            }
        }

        private void ShowCupDeactiveAlert(ImmutableBattleAreaModel eventArea)
        {
            BattleHelper.ResetBattleJustBefore();
            AlertsFactory.CreateDeactiveEvent(CameraHelper.AlertLayer, eventArea.Name);
        }

        private void UpdateEventList()
        {
            // Keeps only the events in session according to the battle list, then updates each one
            // and sets the BGM from the whole list.
            mEventList = mBattleList.GetEventListInSession<MutableBattleAreaModel>();
            mEventList.ForEach(eventArea => {
                eventArea.UpdateAll();
            });
            AudioUtils.PlayBGM(EventBattleHelper.GetEventBGM<MutableBattleAreaModel>(mEventList));
        }
    }
}
