/*
 * Drives the battle home screen through its lifecycle: Appear registers input and modal events,
 * then runs one serial coroutine sequence under a screen lock. The first run loads bundles and
 * audio, fetches top info and battle status, and shows the pending prompts; later runs use a
 * shorter refresh sequence. Each sequence ends by either pushing the requested sub-screen or
 * building the home view: an additive 3D scene, background, vignette, banner, menu and penalty
 * views. Modal and alert events feed Activate, which gates touch, voice and banner snapping.
 * Disappear and Destroy stop the sequence and polling, unload the scene and unregister the events.
 */
using pumpkin.display;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Logger;
using BraleZo.ReversiD.UGUI;
using BraleZo.ReversiD.Main.Controllers.PvPBattle;
using BraleZo.ReversiD.Main.Events;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Notifications;
using BraleZo.ReversiD.Main.Views.Battle;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
    // バトルホーム画面のコントローラー
    public class BattleTopViewController : AppViewController
    {
        // 初回起動処理が完了しているか
        private bool mIsCompletedAppearTask = false;

        // バトル情報
        private MutableTopInfoModel mTopInfo;

        // 3D
        private BattleTopScene mBattleTopScene;

        // 2D
        private Transform mVignette;
        /// <summary>
        /// View references are filled by the Add* coroutines and cleared in RemoveTopView;
        /// AddTopMenuView waits until the vignette, banner and menu fields are all non-null.
        /// </summary>
        private BattleTopBannerView mTopBannerView;
        private BattleTopMenuView mTopMenuView;
        private BattleTopBackgroundView mTopBgView;

        // PvPペナルティ
        private BattleTopPenaltyView mPenaltyView;

        /// <summary>
        /// Fixes the content id to BATTLE_TOP; CompleteStartAppeerTask compares the requested
        /// destination against this when choosing what to show.
        /// </summary>
        public BattleTopViewController(DisplayObjectContainer container)
            : base(container)
        {
            // StartAppearTask falls back to this value when Appear gets Content.UNKNOWN.
            Content = Content.BATTLE_TOP;
            this.Title = null;
        }

        // 開始
        public override void Appear(
            bool animated,
            Content destinationContent=Content.UNKNOWN,
            INavigationOptions navigationOptions=null
        )
        {
            // The base appear runs first, then the screen's own setup, which relies on the state
            // the base sets up.
            base.Appear(animated, destinationContent, navigationOptions);

            // Forwards only the destination; the animation flag and options are consumed by the
            // base call, and later steps read options through CurrentNavigationOptions.
            Appear(destinationContent);
        }

        // 終了
        public override void Disappear(bool animated)
        {
            // Same shared teardown as Destroy.
            base.Disappear(animated);

            // Calls the private overload, which can run more than once; Destroy calls it again,
            // and each step tolerates already-cleared state.
            Disappear();
        }

        // 消去
        public override void Destroy()
        {
            // Teardown runs before the audio bank is unloaded, so any running sequence is stopped
            // before the audio it loaded is released.
            Disappear();

            // BGM破棄
            AudioUtils.UnloadBank(AudioBankType.MAIN_BATTLE);

            // Base teardown comes last, after the screen has released its own resources.
            base.Destroy();
        }

        /// <summary>
        /// The profile header stays visible on this screen while its shadow is hidden.
        /// </summary>
        public override bool ProfileHeaderHidden() { return false; }
        public override bool ProfileHeaderShadowHidden() { return true; }

        // 開始
        private void Appear(Content destinationContent)
        {
            // Registration happens before the sequence starts so back-key and modal events are
            // handled during the loading prompts.
            RegisterEvents();

            // The main scene background is hidden while this screen's own scene and views are
            // shown; Disappear restores it.
            MainScene.Instance.HiddenBackground = true;

            // 2Dカメラアクティベート
            CameraHelper.ActivateBack2D(true);

            // The end-of-first-play log is sent on each appear while first play is still
            // incomplete, not only once.
            if (!FirstPlayHelper.Completed)
            {
                // first-play終了ログ送信
                FirstPlayHelper.Log(FirstPlayLogId.FIRST_PLAY_END, null, null);
            }

            // UNKNOWN means no specific sub-screen was requested, so the screen's own content
            // (BATTLE_TOP) becomes the destination.
            StartAppearTask(destinationContent != Content.UNKNOWN ? destinationContent : Content);
        }

        // 終了
        private void Disappear()
        {
            // The sequence is stopped before the views are removed so it cannot go on adding views
            // to a scene that RemoveTopView is about to unload.
            StopAppearTask();
            // Also unregisters the battle status handler that AddPenalty may have registered.
            StopBattleStatusPolloing();
            RemoveTopView();

            UnregisterEvents();

            // These undo Appear's background hiding and Activate's touch gating so the next screen
            // starts with touch enabled.
            MainScene.Instance.HiddenBackground = false;
            EnableBackTouch(true);

            // 2Dカメラアクティベート停止
            CameraHelper.ActivateBack2D(false);
        }

        // イベント登録
        private void RegisterEvents()
        {
            // Removing first means a repeated Appear leaves each handler subscribed once; C# event
            // removal is a no-op when the handler is absent.
            UnregisterEvents();

            // Back-key, web view, PvP-ready and alert events are the inputs that drive Activate
            // and the quit prompt.
            HardKeyInputService.Instance.RegisterBackEvent(OnBackHardKeyEvent);
            WebViewController.WebViewEvent += OnWebViewEvent;

            PvPReadyNavigationController.PvPReadyEvent += OnPvPReadyEvent;
            AbstractAlert.AlertEvent += OnAlertEvent;
        }

        // イベント登録解除
        private void UnregisterEvents()
        {
            HardKeyInputService.Instance.UnregisterBackEvent(OnBackHardKeyEvent);
            WebViewController.WebViewEvent -= OnWebViewEvent;

            PvPReadyNavigationController.PvPReadyEvent -= OnPvPReadyEvent;
            AbstractAlert.AlertEvent -= OnAlertEvent;
        }

        // 一時的なバトル情報データを解除
        private void ClearTemporaryBattleInfo()
        {
            // Clears the options that CompleteStartAppeerTask passes on to pushed sub-screens.
            CurrentNavigationOptions = null;
        }

        /// <summary>
        /// Called from the top-info error alert; it restarts from the beginning with the stored
        /// destination, and the full appear sequence is used again if the first one never finished.
        /// </summary>
        private void Retry()
        {
            // mDestinationContent still holds the destination of the failed run because only the
            // default branch of CompleteStartAppeerTask resets it.
            StartAppearTask(mDestinationContent);
        }

        // 初回起動順次タスクを開始
        private void StartAppearTask(Content content)
        {
            // Stored in a field because the sequence steps and Retry read it after this call
            // returns.
            mDestinationContent = content;

            // A running sequence is stopped so two sequences never run at once.
            StopAppearTask();

            // The whole sequence starts locked; individual steps unlock around prompts and lock
            // again when a prompt closes.
            MainScene.Instance.Lock(true);
            // Once the full sequence has finished, later appears only refresh login bonus, top
            // info and battle status.
            mAppearTask = mIsCompletedAppearTask ? CreateUpdateTask() : CreateAppearTask();
            // The routine runs on the shared coroutine runner rather than on this controller.
            UnityUtils.StartCoroutine(mAppearTask);
        }

        // 初回起動タスクを作成
        private Routine CreateAppearTask()
        {
            // Flags are computed once, when the routine is built, so they reflect the state at its
            // start.
            bool isFirstPlay = !FirstPlayHelper.Completed;
            // Message, SNS and channel prompts run only when landing on the plain home screen; for
            // example a VS_CPU_TOP destination skips all of them.
            bool presentGachaChannel = mDestinationContent == Content.BATTLE_TOP;
            bool checkGachaChannelPush = presentGachaChannel;
            // News and the channel reminder are also skipped during first play, while messages and
            // the SNS reminder are not.
            bool checkGachaChannelRequired = presentGachaChannel && !isFirstPlay;
            bool checkRemindSNSLinkRequired = presentGachaChannel;

            // Steps run strictly in order, each waiting for the previous one; top info must be
            // fetched before CompleteStartAppeerTask builds views from mTopInfo.
            return Routine.Serial(
                // とりあえず最新のパラメータを取得
                CheckAssetLastModified(),

                LoadSwfBundles(
                    LinkageSWF.BATTLE_COMMON,
                    LinkageSWF.VS_TOP,
                    LinkageSWF.PVP_BATTLE,
                    isFirstPlay ? LinkageSWF.FIRST_PLAY : null
                ),
                LoadUGUIBundles("battle_top"),
                AssetOperationManager.WaitForOperation(AudioUtils.LoadBank(AudioBankType.MAIN_BATTLE)),

                RegisterUsernameIfRequired(),   // ゲーム内ユーザー名登録

                CheckLoginBonus(),
                CheckMessages(checkGachaChannelPush),   // メッセージ確認
                CheckRemindSNSLink(checkRemindSNSLinkRequired),    // SNS連携リマインド
                RetrieveTopInfo(),              // トップ画面API
                CheckLatestBattleStatus(true),  // 最新の対戦ステータスを確認

                CheckNews(checkGachaChannelRequired),  // お知らせ
                CheckReversiCh(checkGachaChannelRequired), // 召喚リマインド表示

                // 初期表示画面に依存
                CompleteStartAppeerTask(isFirstPlay), // 初期表示

                Routine.Func(() =>
                {
                    // Set only after every earlier step finishes; a sequence stopped or restarted
                    // midway leaves it false, so the next start uses the full sequence again.
                    mIsCompletedAppearTask = true;
                })
            );
        }

        /// <summary>
        /// Finds the most recent scheduled time at or before now in the weekly show-time table
        /// (weekday to list of hours), working in the clock shifted by nine hours. For example,
        /// Wednesday 10:00 with table {Wednesday:[12], Monday:[8,20]}: dif 0 has no hour at or
        /// before 10, Tuesday is absent, dif 2 finds Monday, so the result is Monday 20:00.
        /// </summary>
        private DateTime GetLatestReversiChPresentTime()
        {
            // Uses the API clock, so the result follows server time rather than the device clock.
            double unixtime = APIClock.Instance.Now;
            DateTime currentTimeDT = DateTimeUtils.FromUnixTime(unixtime).AddHours(9);
            Dictionary<DayOfWeek, List<int>> dictShowTime = StaticData.Instance.ReversiChRegularShowTime;

            // Offsetting by 7 keeps (indexOf - dif) non-negative for dif 0..7, so the modulo
            // yields a valid DayOfWeek; e.g. Sunday (0) with dif 3 gives (7-3)%7 = 4, Thursday.
            int indexOf = (int)currentTimeDT.DayOfWeek + 7;
            // These -1 values remain only if no weekday in the table matches; the caller skips
            // this method when the table is empty.
            int showTime = -1;
            int differenceDay = -1;
            // dif runs 0 to 7, eight steps, so every weekday is visited and today's weekday is
            // visited twice.
            for (int dif = 0; dif <= 7; ++dif)
            {
                // 現在の曜日から過去に遡って探索
                DayOfWeek dayOfWeek = (DayOfWeek)((indexOf - dif) % 7);
                // Weekdays without an entry in the table have no shows.
                if (dictShowTime.ContainsKey(dayOfWeek) == false)
                {
                    continue;
                }

                // On the current day only hours already reached count; if none has been reached,
                // the search moves to earlier days, and the same weekday one week back is
                // checked at dif 7.
                if (dif == 0)
                {
                    // 現在時刻以前の表示時刻があれば、最新の値とする
                    // 無い場合は前のデータを探索
                    if (dictShowTime[dayOfWeek].Any(val => currentTimeDT.Hour >= val))
                    {
                        // Largest hour already reached today; with hours [8,12,20] at 13:00 this
                        // gives 12.
                        showTime = dictShowTime[dayOfWeek].Where(val => currentTimeDT.Hour >= val).Max();
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    // 過去の日
                    showTime = dictShowTime[dayOfWeek].Max();
                }

                // 値を格納
                differenceDay = dif;
                // The first match going backwards is the latest one, so the search stops.
                break;
            }

            // Truncated to midnight so whole days and hours can be added exactly.
            DateTime currentDayDT = new DateTime(currentTimeDT.Year, currentTimeDT.Month, currentTimeDT.Day);
            // Moves back differenceDay days and adds the show hour; minutes are always zero.
            return currentDayDT.AddDays(-differenceDay).AddHours(showTime);
        }

        // 召喚リマインド
        protected IEnumerator CheckReversiCh(bool requiredCheck = true)
        {
            // Skipped when not required or when the table is empty, which also keeps
            // GetLatestReversiChPresentTime from running on an empty table.
            if (!requiredCheck || (StaticData.Instance.ReversiChRegularShowTime.Count == 0))
            {
                yield break;
            }

            // The saved check time is shifted by the same nine hours as the present time so the
            // two compare in the same clock.
            DateTime savedTimeDT = DateTimeUtils.FromUnixTime(UserPrefs.ReversiChCheckedTime).AddHours(9);
            DateTime presentTime = GetLatestReversiChPresentTime();

            // Shows the channel only when a scheduled time has passed since the last saved check,
            // e.g. saved Monday 19:00 against latest Monday 20:00 shows it.
            bool checking = presentTime.CompareTo(savedTimeDT) > 0;
            if (checking)
            {
                // Unlocked so the user can interact with the channel; the close callback locks
                // again before the sequence continues.
                MainScene.Instance.Unlock();

                PresentReversiChannel((object param) =>
                {
                    MainScene.Instance.Lock(true);
                    checking = false;
                });
            }

            // Holds the sequence until the channel closes; when nothing is shown, checking is
            // already false and the loop is skipped.
            while (checking)
            {
                yield return null;
            }
        }

        // 復帰時タスクを作成
        private Routine CreateUpdateTask()
        {
            // Captured when the refresh routine is built and passed on to decide between the first
            // navigation panel and the mission modal.
            bool isFirstPlay = !FirstPlayHelper.Completed;

            return Routine.Serial(
                CheckLoginBonus(),      // ログインボーナス
                RetrieveTopInfo(),      // トップ画面API
                CheckLatestBattleStatus(true),  // 最新の対戦ステータスを確認

                CompleteStartAppeerTask(isFirstPlay) // 復帰
            );
        }

        // 初回起動完了
        private IEnumerator CompleteStartAppeerTask(bool firstPlaying)
        {
            // PvP用の通信確立
            ConnectPvP();

            // Unlocked before any navigation so the pushed screen or home view can receive input;
            // ShowBattleTop locks again while it builds.
            MainScene.Instance.Unlock();

            // Chooses the screen to show; every non-default branch pushes another controller and
            // ends without building the home view.
            switch (mDestinationContent)
            {
                // Friend-focus and practice destinations both go to the practice battle top with
                // default options.
                case Content.BATTLE_TOP_WITH_FRIEND_FOCUS:
                    PushPracticeBattleTopViewController();
                    yield break;

                case Content.PRACTICE_BATTLE_TOP:
                    PushPracticeBattleTopViewController();
                    yield break;

                case Content.VS_CPU_TOP:
                    // Forwarding CurrentNavigationOptions passes the caller's options through to
                    // the pushed screen.
                    PushVsCpuTopViewController(Content.UNKNOWN, CurrentNavigationOptions);
                    yield break;

                case Content.VS_PLAYER_TOP:
                    PushVsPlayerTopViewController(Content.UNKNOWN, CurrentNavigationOptions);
                    yield break;

                case Content.QUEST_AREA:
                    PushQuestAreaViewController(CurrentNavigationOptions);
                    yield break;

                case Content.CLASS_MATCH_TOP:
                    PushClassMatchTopViewController();
                    yield break;

                // Only the home view path clears the options and destination, so later refreshes
                // land on the home screen.
                default:
                    // 通常画面だけ表示
                    yield return ShowBattleTop(firstPlaying);
                    CurrentNavigationOptions = null;
                    mDestinationContent = Content.UNKNOWN;
                    break;
            }
        }

        // 最新の対戦ステータスを確認
        private IEnumerator CheckLatestBattleStatus(bool isPolling)
        {
            // 処理途中であるかのチェック
            bool checking = true;

            // During first play no status check is done and the step finishes at once.
            if (FirstPlayHelper.Completed)
            {
                // The callback fires once a status is obtained; the second argument is passed
                // straight to the helper.
                BattleStatusHelper.StartPollingUntilNewStatus((TransitionStatus newStatus) =>
                {
                    // 処理終了
                    checking = false;
                }, 5);
            }
            else
            {
                yield break;
            }

            // 最新ステータスを取得するまで待機
            while (checking)
            {
                yield return null;
            }

            // Every caller passes true, so polling keeps running after the first status until
            // StopBattleStatusPolloing.
            if (!isPolling)
            {
                // ポーリングを終了
                BattleStatusHelper.StopPolling();
            }

            // クエストへ遷移
            if (BattleStatusHelper.StatusToQuest)
            {
                // Resumes the unfinished quest battle and stops the sequence, so nothing after
                // this point runs.
                BattleNavigationHelper.ResumeQuestBattle();

                // 初回起動タスクを解除
                StopAppearTask();

                yield return null;
            }

            // The complete alert takes precedence over the ongoing-penalty alert when both are
            // required.
            if (BattleStatusHelper.HomePenaltyPvPCompleteAlertRequired)
            {
                // APIの結果、対人戦ペナルティが終了した
                checking = true;
                // The displayed flag is set on the helper before the alert opens.
                BattleStatusHelper.IsDisplayedHomePenaltyCompleteAlert = true;

                // 入力可能に
                MainScene.Instance.Unlock();
                // Choosing positive resumes the PvP battle and stops the sequence; the other
                // choice relocks and lets it continue.
                AlertsFactory.CreatePvPPenaltyComplete(CameraHelper.AlertLayer, delegate(IAlert sender, int index)
                {
                    if (sender.IsSelectPositive)
                    {
                        BattleNavigationHelper.ResumePvPBattle();

                        // 初回起動タスクを解除して終了
                        StopAppearTask();
                    }
                    else
                    {
                        MainScene.Instance.Lock(true);
                        checking = false;
                    }
                });
            }
            else if (BattleStatusHelper.HomePenaltyPvPAlertRequired)
            {
                // ホームで対人戦ペナルティ中であることを通知
                checking = true;
                BattleStatusHelper.IsDisplayedHomePenaltyPvPAlert = true;

                // 入力可能に
                MainScene.Instance.Unlock();
                // This alert has one outcome: relock and continue.
                AlertsFactory.CreatePvPPenaltyNow(CameraHelper.AlertLayer, delegate
                {
                    MainScene.Instance.Lock(true);
                    checking = false;
                });
            }

            // アラート確認中まで待機
            while (checking)
            {
                yield return null;
            }
        }

        // ホームシーンロード
        private IEnumerator LoadBattleTopScene()
        {
            // The scene is loaded once; a later call is a no-op while mBattleTopScene is set.
            if (mBattleTopScene != null)
            {
                yield break;
            }

            // Unloading unused assets before the additive load frees memory from earlier screens.
            Resources.UnloadUnusedAssets();

            // Additive mode keeps the main scene loaded alongside the home scene.
            AsyncOperation operation = SceneManager.LoadSceneAsync("BattleTop", LoadSceneMode.Additive);
            while (!operation.isDone)
            {
                yield return null;
            }

            Scene scene = SceneManager.GetSceneByName("BattleTop");
            // Requires the scene's first root object to carry the BattleTopScene component.
            mBattleTopScene = scene.GetRootGameObjects()[0].GetComponent<BattleTopScene>();
        }

        // ホームシーン破棄
        private void UnloadBattleTopScene()
        {
            // Cleared before unloading so LoadBattleTopScene will load it again next time.
            mBattleTopScene = null;
            SceneManager.UnloadScene("BattleTop");
        }

        // トップメニュービューを追加
        private IEnumerator AddTopMenuView()
        {
            // The three views load in parallel; each sets its field only once it is fully set up.
            UnityUtils.StartCoroutine(AddVignette());
            UnityUtils.StartCoroutine(AddBannerView());
            UnityUtils.StartCoroutine(AddMenuView());

            // Completion is detected by polling the fields, so a view whose creation never
            // finishes keeps this step waiting.
            while (mVignette == null || mTopBannerView == null || mTopMenuView == null)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 周辺減光を追加する。
        /// </summary>
        /// <returns>コルーチン利用。</returns>
        private IEnumerator AddVignette()
        {
            // All three 2D views are parented under the scene's 2D content; sibling indices 1, 2
            // and 3 order them vignette, banner, menu.
            CreateViewOperation operation = UGUIView.Create("battle_top", "BattleTopVignette", mBattleTopScene.Content2D);
            while (operation.keepWaiting)
            {
                yield return null;
            }

            Transform vignette = operation.GetView<Transform>();
            vignette.SetSiblingIndex(1);

            mVignette = vignette;
        }

        /// <summary>
        /// 対戦ペナルティを追加する。
        /// </summary>
        /// <returns>コルーチン利用。</returns>
        private IEnumerator AddPenalty()
        {
            // A penalty view is shown when a penalty is active or when the status already allows
            // resuming PvP.
            bool isPvPPenalty = BattleStatusHelper.IsPvPPenalty;
            bool isPvPPenaltyResuming = BattleStatusHelper.StatusToPvP;
            bool required = isPvPPenalty || isPvPPenaltyResuming;

            if (required)
            {
                // Seconds left until the battle end time on the API clock, truncated to int when
                // passed to Setup.
                double leftTime = BattleStatusHelper.BattleEndTime - APIClock.Instance.Now;

                CreateViewOperation operation = UGUIView.Create("battle_top", "BattleTopPenaltyView", mBattleTopScene.Content2D);
                while (operation.keepWaiting)
                {
                    yield return null;
                }

                BattleTopPenaltyView view = operation.GetView<BattleTopPenaltyView>();

                // The first callback resumes the PvP battle; the second opens the alert about the
                // AI battle penalty.
                view.Setup(isPvPPenalty, (int)leftTime, delegate()
                {
                    BattleNavigationHelper.ResumePvPBattle();
                }, delegate()
                {
                    AlertsFactory.CreatePvPPenaltyBattleAI(CameraHelper.AlertLayer, null);
                });

                mPenaltyView = view;

				// Listens for status changes from the polling started in CheckLatestBattleStatus;
				// StopBattleStatusPolloing removes this handler.
				BattleStatusHelper.RegisterEvent(OnBattleStatusChanged);
            }
        }

		private void OnBattleStatusChanged(object sender, BattleStatusEventArgs args)
		{
			// Once PvP may resume, polling stops and the penalty view is told the penalty has
			// ended.
			if (BattleStatusHelper.StatusToPvP)
			{
				//終わったら止める必要あり
				StopBattleStatusPolloing();

				//バトルが許可されているなのに、ペナルティを表示していたらおかしい
				if (mPenaltyView != null)
				{
					mPenaltyView.EndPanalty();
				}
				else
				{
					Debug.LogError("logic error.mPenaltyViewがnullであるのはそもそもおかしい");
				}
			}

		}

		// バナービューを追加
		private IEnumerator AddBannerView()
        {
            // Banner list and tap handling both need mTopInfo, so this view relies on
            // RetrieveTopInfo having finished.
            CreateViewOperation operation = UGUIView.Create("battle_top", "BattleTopBannerView", mBattleTopScene.Content2D);
            while (operation.keepWaiting)
            {
                yield return null;
            }

            BattleTopBannerView view = operation.GetView<BattleTopBannerView>();
            view.transform.SetSiblingIndex(2);
            view.Setup(
                delegate(ITopBanner banner)
                {
                    // Notice banners open by transition type: external browser, modal web view, or
                    // an in-app jump where ContentUrl names the target; other transition types do
                    // nothing.
                    switch (banner.Type)
                    {
                    case TopBannerType.NOTICE:
                        if (banner.TransitionType == TopBannerTransitionType.BROWSER)
                        {
                            Application.OpenURL(banner.ContentUrl);
                        }
                        else if (banner.TransitionType == TopBannerTransitionType.WEBVIEW)
                        {
                            base.PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW, banner.ContentUrl, null);
                        }
                        else if (banner.TransitionType == TopBannerTransitionType.TRANSITION)
                        {
                            MainSceneHelper.JumpToContent(base.mView_mc.stage, banner.ContentUrl);
                        }
                        break;
                    case TopBannerType.GACHA:
                        // The gacha tab is selected only when a tab bar controller exists.
                        if (base.TabBarController != null)
                        {
                            base.TabBarController.Select(TabContent.GACHA, Content.UNKNOWN, null);
                        }
                        break;
                    case TopBannerType.TRAINING_MATCH_INCENTIVE:
                        base.PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW, banner.ContentUrl, null);
                        break;
                    case TopBannerType.CUP:
                    {
                        NavigationOptions navigationOptions = new NavigationOptions();
                        // For cup banners ContentUrl carries the battle id handed to the
                        // player-vs-player screen.
                        navigationOptions.BattleId = banner.ContentUrl;
                        PushVsPlayerTopViewController(Content.UNKNOWN, navigationOptions);
                        break;
                    }
                    }
                }
            );

            // The list is filtered by the current API clock time, so banners are chosen at
            // creation time.
            List<ITopBanner> banners = mTopInfo.GetBannerList(APIClock.Instance.Now);
            view.UpdateBanners(banners);

            mTopBannerView = view;
        }

        // メニュービューを追加
        private IEnumerator AddMenuView()
        {
            CreateViewOperation operation = UGUIView.Create("battle_top", "BattleTopMenuView", mBattleTopScene.Content2D);
            while (operation.keepWaiting)
            {
                yield return null;
            }

            BattleTopMenuView view = operation.GetView<BattleTopMenuView>();
            view.transform.SetSiblingIndex(3);
            // Callbacks are passed in this order: news web view, channel, gift box, mission, vs
            // CPU top, vs player top.
            view.Setup(
                delegate
                {
                    base.PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW_NEWS, null, null);
                },
                delegate
                {
                    base.PresentReversiChannel(null);
                },
                new UnityAction(PresentGiftBoxModalViewController),
                delegate
                {
                    // The mission modal opens without the force-display check, so a menu tap
                    // always opens it.
                    UnityUtils.StartCoroutine(PresentMissionModalViewController(false));
                },
                delegate
                {
                    PushVsCpuTopViewController(Content.UNKNOWN, null);
                },
                delegate
                {
                    PushVsPlayerTopViewController(Content.UNKNOWN, null);
                }
            );

            // The navigation button is activated only while not all of its items are complete.
            if (!LiliaNavHelper.IsAllCompleted)
            {
                view.ActivateLiliaNavButton(delegate
                {
                    ShowLiliaNavMainPanel();
                });
            }
            // Badge and new-state icons come from mTopInfo; the mission and gift modals call
            // UpdateIcons again after changing those values.
            view.UpdateIcons(mTopInfo);

            mTopMenuView = view;
        }

        // 背景3Dビューを追加
        private IEnumerator AddBgView()
        {
            // The background component is attached to the scene's 3D content, and RemoveTopView
            // destroys it.
            mTopBgView = mBattleTopScene.Content3D.gameObject.AddComponent<BattleTopBackgroundView>();
            // The callback given to Setup plays a system sound and opens the favorite modal.
            yield return UnityUtils.StartCoroutine(mTopBgView.Setup(mBattleTopScene.CenterArea, mBattleTopScene.Camera3D, new UnityAction(delegate
            {
                AudioManager.PlayAudioEvent("sfx_sys002");
                PresentFavoriteModalViewController();
            })));
        }

        // トップ画面ビューを破棄
        private void RemoveTopView()
        {
            // Only the banner and background views get an explicit Destroy; the vignette, menu and
            // penalty views are only dereferenced here.
            if (mTopBannerView != null)
            {
                mTopBannerView.Destroy();
                mTopBannerView = null;
            }

            mVignette = null;
            mTopMenuView = null;
            mPenaltyView = null;

            if (mTopBgView != null)
            {
                mTopBgView.Destroy();
                mTopBgView = null;
            }

            // Unloads the home scene even if the views were never built; LoadBattleTopScene
            // reloads it on the next ShowBattleTop.
            UnloadBattleTopScene();
        }

        // バトルステータスポーリング停止
        private void StopBattleStatusPolloing()
        {
			// Unregistering together with stopping polling means no status change can reach a
			// removed penalty view.
			BattleStatusHelper.UnregisterEvent(OnBattleStatusChanged);
            BattleStatusHelper.StopPolling();
        }

        // cpu対戦トップに遷移
        private void PushVsCpuTopViewController(
            Content destinationContent=Content.UNKNOWN,
            INavigationOptions navigationOptions=null
        )
        {
            // The sub-screen receives the same top info instance, so changes it makes are visible
            // here.
            VsCpuTopViewController vsCpu = new VsCpuTopViewController(mContainer_mc, mTopInfo);
            NavigationController.PushViewController(vsCpu, destinationContent, navigationOptions);
        }

        // player対戦トップに遷移
        private void PushVsPlayerTopViewController(
            Content destinationContent=Content.UNKNOWN,
            INavigationOptions navigationOptions=null
        )
        {
            VsPlayerTopViewController vsPlayer = new VsPlayerTopViewController(mContainer_mc, mTopInfo);
            NavigationController.PushViewController(vsPlayer, destinationContent, navigationOptions);
        }

        // クラスマッチ対戦トップに遷移
        private void PushClassMatchTopViewController()
        {
            // Class match has no controller of its own; it is the player-vs-player top with
            // CLASS_MATCH_TOP as the destination.
            PushVsPlayerTopViewController(Content.CLASS_MATCH_TOP, null);
        }

        // 練習対戦に遷移
        private void PushPracticeBattleTopViewController(PvPReadyType type=PvPReadyType.UNKNOWN)
        {
            // フレンドPvPトップに遷移
            NavigationOptions options = new NavigationOptions();
            // Defaults to UNKNOWN; every call in this class passes no type.
            options.PvPReadyType = type;

            PushVsPlayerTopViewController(Content.PRACTICE_BATTLE_TOP, options);
        }

        // クエストエリア選択に遷移
        private void PushQuestAreaViewController(INavigationOptions options=null)
        {
            // VS CPU画面
            PushVsCpuTopViewController(Content.QUEST_AREA, options);
        }

        // 初回に押し出されるトップ画面系の結果メッセージ
        private IEnumerator PresentResultMessageList()
        {
            // Nothing to show when the list is absent or holds no messages.
            if (mTopInfo.ResultMessageList == null || mTopInfo.ResultMessageList.IsEmptyMessage)
            {
                yield break;
            }

            bool wating = true;
            ResultMessageListModel messages = mTopInfo.ResultMessageList;
            // Read before the close callback clears the list, so the class match refetch below
            // still sees it.
            ImmutableClassMatchLastSeasonResultModel lastSeasonResult = messages.ClassMatchLastSeasonResult;

            ResultMessagesViewController.Create(messages, (Content toContent) =>
            {
                // Closing clears the messages, relocks and restores the background and 2D camera
                // that the message screen changed.
                mTopInfo.ClearResultMessageList();
                MainScene.Instance.Lock(true);
                MainScene.Instance.HiddenBackground = true;
                CameraHelper.ActivateBack2D(true);
                wating = false;
            });

            while (wating)
            {
                yield return null;
            }

            // After a final season result, class match info is fetched again before continuing.
            if (lastSeasonResult != null)
            {
                // 最終結果の遷移時はクラスマッチの再取得
                yield return RetrieveClassMatchInfo();
            }
        }

        private IEnumerator RetrieveClassMatchInfo()
        {
            ImmutableClassMatchInfoModel info = null;
            // Repeats until a result arrives; each failure shows a retry alert, and closing it
            // sets apiError so a new request is sent.
            while (true)
            {
                MainScene.Instance.Lock(true);
                // Reset on each pass so the wait below only ends on this request's outcome.
                info = null;
                ClassMatchInfoAPI api = new ClassMatchInfoAPI(UserManager.Instance.Session);
                APIError apiError = null;
                api.RegisterCallback(
                    delegate(AppAPI sender, ImmutableClassMatchInfoModel classMatchInfo) {
                        info = classMatchInfo;
                        // The result also updates the stock-reward and season-end local
                        // notification values.
                        LocalNotification<ClassMatchStockMaxNotification>.Instance.StockReward = info.StockReward;
                        LocalNotification<ClassMatchSeasonNotification>.Instance.SeasonBattleToTime = info.Status.SeasonReport.SeasonBattleToTime;
                    },
                    delegate(AppAPI sender, APIError error) {
                        MainScene.Instance.Unlock();
                        AlertsFactory.CreateAPIError(
                            CameraHelper.AlertLayer,
                            error,
                            delegate(IAlert alert, int index) {
                                apiError = error;
                            },
                            "リトライ");
                    });
                api.Send();

                // Waits until the request succeeds or its error alert has been closed.
                while (info == null && apiError == null)
                {
                    yield return null;
                }

                if (info != null)
                {
                    break;
                }
            }
            // The status from the successful response is applied to the user.
            UserManager.Instance.ChangeClassMatchStatus(info.Status);
        }

        // 初回起動時にユーザー名登録画面へ遷移
        private IEnumerator RegisterUsernameIfRequired()
        {
            // Skipped unless the first-play helper requires a username.
            bool completed = !FirstPlayHelper.RequiredRegisterUsername;
            if (completed)
            {
                yield break;
            }

            // The callback runs once a name is set; it records first-play completion and relocks.
            RegisterUsername(delegate
            {
                completed = true;
                AdLogger.SendCompleteFirstPlay();
                MainScene.Instance.Lock(true);
            });

            while (!completed)
            {
				// Waits frame by frame until the callback sets completed.
				yield return false;
            }
           
			//キーボードを表示しているとロックが解除され入力ができてしまうので再度ロック。
            MainScene.Instance.Lock(true);
        }

        // ユーザー名登録
        private void RegisterUsername(Action completeCallback)
        {
            // Unlocked so the name input can be used.
            MainScene.Instance.Unlock();

            InputUsernameController.CreateWithTerms(CameraHelper.AlertLayer, delegate(bool changed, string newUsername)
            {
                // When the dialog closes without a change it reopens, so the user cannot leave
                // without registering a name.
                if (!changed)
                {
                    RegisterUsername(completeCallback);
                }
                else
                {
                    completeCallback();
                }
            });
        }

        // newメッセージのフラグを見て、skipフラグが無いものはモーダルを開く
        private IEnumerator CheckMessages(bool required)
        {
            if (!required)
            {
                yield break;
            }

            // Declared before assignment so the completion callback can refer to the controller
            // and destroy it.
            MessagesController controller = null;
            controller = new MessagesController(mView_mc, delegate(Content nextContent)
            {
                // Only the friend request list destination switches tabs; other destinations just
                // close the messages.
                if (nextContent == Content.FRIEND_REQUEST_LIST)
                {
                    TabBarController.Select(TabContent.MENU, nextContent);
                }
                controller.Destroy();
                MainScene.Instance.Lock(true);
            });

            controller.Appear(false);

            // Waits on the controller's Completed flag rather than on the callback.
            while (!controller.Completed)
            {
                yield return null;
            }
        }

        // SNS連携リマインド
        private IEnumerator CheckRemindSNSLink(bool required)
        {
            // Shown only when required and the user's reminder flag is set.
            if (!required || !UserManager.Instance.User.RemindSNSLink)
            {
                yield break;
            }

            // waiting is never cleared in this method; the panel callback marks the reminder as
            // read, calls StopAppearTask and switches to the device change menu tab.
            bool waiting = true;

            MainScene.Instance.Unlock();
            LiliaChangeDevicePanelViewController.Create(CameraHelper.AlertLayer, delegate
            {
                StopAppearTask();
                UserManager.Instance.ReadRemindSNSLink();
                TabBarController.Select(TabContent.MENU, Content.WEBVIEW_CHANGE_DEVICE_MENU);
            });

            while (waiting)
            {
                yield return null;
            }
        }

        // TopInfoの取得
        private IEnumerator RetrieveTopInfo()
        {
            // Locked while fetching; the error path unlocks so the retry alert can be used.
            MainScene.Instance.Lock(true);

            // On error an alert is shown and closing it restarts the sequence.
            bool retrieving = true;

            TopInfoAPICache api = new TopInfoAPICache();
            api.Retrieve(
                delegate(MutableTopInfoModel info) {
                    // Stored for later steps; banner, menu, mission and gift logic all read this
                    // instance.
                    mTopInfo = info;

                    // Mission notification and gift expiry times are fed to local notifications
                    // from the response.
                    LocalNotification<MissionRewardNotification>.Instance.Required = mTopInfo.MissionInfo.IsNotification;
                    LocalNotification<GiftExpiredNotification>.Instance.ClosestExpireTime = mTopInfo.GiftBoxInfo.ClosestExpireTime;

                    // Only success clears the flag; on error the loop below keeps waiting until
                    // Retry replaces this sequence.
                    retrieving = false;
                },
                delegate(APIError apiError) {
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, delegate(IAlert alert, int index) {
                        Retry();
                    }, "リトライ");
                });

            // apiによるデータ取得が終わるまで待つ
            while (retrieving)
            {
                yield return null;
            }

            // 配布報酬があれば反映
            UserManager.Instance.MergeDistRewards(mTopInfo.DistRewards, true);
            mTopInfo.ClearDistRewards();

            // BGMアセット取得
            string targetBgm = mTopInfo.CupBgm ? "mus017" : "mus014";
            var stopAndPlayBgm = AudioUtils.StopAndPlayBGM(targetBgm);
            yield return UnityUtils.StartCoroutine(stopAndPlayBgm);

            // Result messages are shown only after top info and BGM are ready.
            yield return UnityUtils.StartCoroutine(PresentResultMessageList());
        }

        // ホーム画面を表示
        private IEnumerator ShowBattleTop(bool firstPlaying)
        {
            // Locked while building; unlocked after the penalty view, before the first modal
            // prompts.
            MainScene.Instance.Lock(true);

            // 3Dビュー追加
            yield return UnityUtils.StartCoroutine(LoadBattleTopScene());

            // Input is gated off during construction; later modals toggle it back.
            Activate(false);
            // 準備が終わるまで3Dカメラを無効化
            mBattleTopScene.EnableCameras(false);

            // The background comes first because the menu and favorite steps use mTopBgView.
            yield return UnityUtils.StartCoroutine(AddBgView());    // 背景
            yield return UnityUtils.StartCoroutine(AddTopMenuView());    // メニュー類

            // 対戦ペナルティ
            yield return UnityUtils.StartCoroutine(AddPenalty());

            MainScene.Instance.Unlock();

            // リリカナビモーダル
            bool firstLiliaNavRequired = firstPlaying && LiliaNavHelper.IsValidUser;
            if (firstLiliaNavRequired)
            {
                yield return UnityUtils.StartCoroutine(ShowFirstLiliaNav(firstLiliaNavRequired));
            }
            else
            {
                // ミッション
                yield return UnityUtils.StartCoroutine(PresentMissionModalViewController(true));
            }

            // 編成キャラの反映
            yield return UnityUtils.StartCoroutine(OnUpdateFavorite());
            // When the favorite tutorial is pending, the menu shows its tutorial state.
            if (TutorialHelper.RequiredFavoriteNavigation)
            {
                mTopMenuView.UpdateFavoriteTutorial();
            }

            // 3Dカメラを有効化
            mBattleTopScene.EnableCameras();
        }

        // 初プレイ後の「はじめてのリリカナビ起動時」かどうかに応じて導入表示を行う
        private IEnumerator ShowFirstLiliaNav(bool required)
        {
            // The caller already checks required; this guard only matters for other callers.
            if (!required)
            {
                yield break;
            }

            bool wating = true;
            // Disabled while the panel is open; its close callback re-enables and ends the wait.
            Activate(false);
            LiliaNavMainPanelViewController controller = LiliaNavMainPanelViewController.Create(
                CameraHelper.ModalLayer,
                () => {
                    Activate(true);
                    wating = false;
                },
                0.1f);
            // Opens the panel in its post-first-play mode, with 0.1 passed to Create where the
            // menu button passes 0.
            controller.ShowWhenCompletedFirstPlay();

            while (wating)
            {
                yield return null;
            }
        }

        // リリカナビ導入用のパネルを開く
        private void ShowLiliaNavMainPanel()
        {
            // Same panel opened from the menu button; it is not awaited, so the close callback
            // only re-enables the screen.
            Activate(false);
            LiliaNavMainPanelViewController controller = LiliaNavMainPanelViewController.Create(
                CameraHelper.ModalLayer,
                () => {
                    Activate(true);
                },
                0f);
            controller.ShowNormal();
        }

        // ミッションを強制表示するか
        private bool ForceDisplayMissionRequired()
        {
            // Delegates to the mission helper with the current top info; the result is the same
            // boolean.
            if (!MissionHelper.ForceDisplayRequired(mTopInfo))
            {
                return false;
            }

            return true;
        }

        // ミッション開く
        private IEnumerator PresentMissionModalViewController(bool forceDisplayCheck=false)
        {
            // With the check on and no forced display needed, nothing opens.
            if (forceDisplayCheck && !ForceDisplayMissionRequired())
            {
                yield break;
            }

            if (forceDisplayCheck)
            {
                // A forced display records its time before the modal opens.
                MissionHelper.SaveLastForceDisplayTime();
            }

            Activate(false);
            bool waiting = true;

            MissionModalNavigationController.Create(forceDisplayCheck, delegate(IMission selectedMission, int newBadgeCount)
            {
                // ホームトップのフラグを弄る
                mTopInfo.MissionInfo.ChangeNew(false);
                if (newBadgeCount >= 0)
                {
                    mTopInfo.MissionInfo.ChangeBadge(newBadgeCount);
                }

                Activate(true);

                // 再描画指示
                if (mTopMenuView != null)
                {
                    // Icons are redrawn only if the menu view exists, since the modal can close
                    // after the view is removed.
                    mTopMenuView.UpdateIcons(mTopInfo);
                }

                waiting = false;
            });

            while (waiting)
            {
                yield return null;
            }
        }

        // プレゼントボックスモーダルを開く
        private void PresentGiftBoxModalViewController()
        {
            // The gift box modal is not awaited; screen state is updated from its close callback.
            Activate(false);

            GiftBoxModalNavigationController.Create(delegate(int newBadgeCount)
            {
                // ホームトップのフラグを弄る
                mTopInfo.GiftBoxInfo.ChangeNew(false);
                // As with missions, a negative count keeps the current badge.
                if (newBadgeCount >= 0)
                {
                    mTopInfo.GiftBoxInfo.ChangeBadge(newBadgeCount);
                }

                Activate(true);

                // 再描画指示
                if (mTopMenuView != null)
                {
                    mTopMenuView.UpdateIcons(mTopInfo);
                }
            });
        }

        // 編成モーダルを開く
        private void PresentFavoriteModalViewController()
        {
            Activate(false);

            // Opening the modal marks the favorite tutorial step as progressed, ignoring the
            // result and error callbacks.
            if (TutorialHelper.RequiredFavoriteNavigation)
            {
                mTopMenuView.UpdateFavoriteTutorial(false);
                UserManager.Instance.ProgressTutorialStatus(
                    TutorialStatusBit.FAVORITE_NAVIGATION,
                    "1",
                    result => { },
                    error => { });
            }

            // The background character is hidden while the modal is open and shown again on close
            // unless the favorites changed.
            mTopBgView.ShowChara(false);
            FavoriteModalNavigationController.Create(delegate(bool isUpdated)
            {
                Activate(true);

                if (isUpdated)
                {
                    // When favorites changed, the saved favorite card id is overwritten and the
                    // cards are rebuilt from the user's current favorites.
                    UserPrefs.SaveFavoriteCardUqId(string.Empty);
                    UnityUtils.StartCoroutine(OnUpdateFavorite());
                }
                else
                {
                    mTopBgView.ShowChara(true);
                }
            });
        }

        // 編成更新時の処理
        private IEnumerator OnUpdateFavorite()
        {
            // Does nothing before the background view exists or after RemoveTopView.
            if (mTopBgView == null)
            {
                yield break;
            }

            MainScene.Instance.Lock(true);
            Activate(false);

            // Rebuilds the background cards from a copy of the user's favorite list while input is
            // locked.
            yield return UnityUtils.StartCoroutine(mTopBgView.UpdateCards(UserManager.Instance.User.Favorite.ToList()));

            Activate(true);
            MainScene.Instance.Unlock();
        }


        // ハードキーバックイベント
        private void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args)
        {
            // Ignored unless the navigation state allows a back action.
            if (!HardKeyBackable.BackableMainSceneNavigation(NavigationController))
            {
                return;
            }

            // At the navigation root, back asks to quit; a positive answer locks input and quits
            // the application.
            if (NavigationController.IsTop)
            {
                AlertsFactory.CreateConfirmAppQuit(CameraHelper.AlertLayer, "逆転オセロニア", delegate(IAlert alert, int index)
                {
                    if (alert.IsSelectPositive)
                    {
                        MainScene.Instance.Lock(true);
                        ApplicationMain.Instance.Quit();
                    }
                });
            }
        }

        // WebViewイベント
        private void OnWebViewEvent(object sender, WebViewEventArgs args)
        {
            // The three event handlers share one rule: the screen is inactive while the web view,
            // PvP-ready modal or alert is shown.
            Activate(!args.IsAppear);
        }

        // PvPReadyイベント
        private void OnPvPReadyEvent(object sender, PvPReadyEventArgs args)
        {
            Activate(!args.IsAppear);
        }

        // Alertイベント
        private void OnAlertEvent(object sender, AlertEventArgs args)
        {
            Activate(!args.IsAppear);
        }

        // 切り替え
        private void Activate(bool isActive)
        {
            // Any open web view, mission, gift, favorite, alert or PvP-ready modal overrides the
            // request, so Activate(true) still leaves the screen inactive while one remains open.
            if (MainSceneHelper.ExistedWebView ||
                MissionModalNavigationController.Presented ||
                GiftBoxModalNavigationController.Presented ||
                FavoriteModalNavigationController.Presented ||
                MainSceneHelper.ExistedAlert ||
                MainSceneHelper.AppearedPvPReadyModal)
            {
                isActive = false;
            }

            // Touch, background voice and banner snapping follow the same flag; views not yet
            // built are skipped.
            EnableBackTouch(isActive);

            if (mTopBgView != null)
            {
                mTopBgView.VoiceEnabled = isActive;
            }

            if (mTopBannerView != null)
            {
                mTopBannerView.SnapEnabled = isActive;
            }
        }

        // 背景タッチ切り替え
        private void EnableBackTouch(bool enable)
        {
            // The 2D back touch and the 3D scene raycast are switched together; the raycast part
            // is skipped when no scene is loaded.
            CameraHelper.EnableBack2DTouch(enable);

            if (mBattleTopScene != null)
            {
                mBattleTopScene.RaycastEnabled = enable;
            }
        }
    }
}
