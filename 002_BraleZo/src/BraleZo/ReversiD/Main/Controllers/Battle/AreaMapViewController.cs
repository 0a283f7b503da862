/*
 * Loads the additive "AreaMap" Unity scene, finds its AreaMapMain component and wraps it as a view
 * controller that turns the map on and off in step with Appear, Disappear and Destroy. The
 * constructor only starts an initialization coroutine. Inited becomes true and the init callback
 * fires only when that coroutine ends, so owners must wait for Inited before calling StartAreaMap,
 * ZoomOut, LockAreaView or EnableAreaMapInteraction, which use the map directly. Map events come
 * back through listeners: scrolling refreshes the previous/next indicators of a QuestAreaView
 * overlay, and scroll or zoom transitions lock and unlock touch input. StartAreaMap picks the area
 * to select from the battle recorded in BattleHelper and MainBattleBridge, then resets that
 * record.
 */
using System.Collections;
using BraleZo.ReversiD.AreaMap;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.Quest;
using BraleZo.ReversiD.Prefs;
using pumpkin.display;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;


namespace BraleZo.ReversiD.Main.Controllers.Battle
{
    /// <summary>
    ///     クエストAreaの ViewController
    /// </summary>
    public class AreaMapViewController : AppViewController
    {
        // ==================================================
        //
        //  Properties
        //
        // ==================================================

        private ImmutableBattleAreaListModel mQuestList;
        /// <summary>
        /// Invoked once, at the very end of InitializeAreaMap, after Inited is already true.
        /// </summary>
        private System.Action mInitCallback;
        /// <summary>
        /// Receives the area number from the map's will-zoom-in event, after this controller has
        /// locked the overlay and map input.
        /// </summary>
        private System.Action<int> mSelectQuestAreaCallback;

        /// <summary>
        ///     マップ本体のMonoBehavior
        /// </summary>
        private AreaMapMain mAreaMap;

        /// <summary>
        /// Indicator overlay built by AddAreaView after the map has loaded, so it is null until
        /// initialization reaches that step.
        /// </summary>
        private QuestAreaView mAreaView_mc;

        /// <summary>
        /// Owners poll this flag rather than rely on the init callback; it is set only at the end
        /// of InitializeAreaMap.
        /// </summary>
        public bool Inited { get; private set; }

        // ==================================================
        //
        //  Public
        //
        // ==================================================

        public AreaMapViewController(DisplayObjectContainer container,
            ImmutableBattleAreaListModel quests, System.Action initCallback, System.Action<int> selectQuestAreaCallback) :
            base(container)
        {
            mQuestList = quests;
            mInitCallback = initCallback;
            mSelectQuestAreaCallback = selectQuestAreaCallback;
            // Returns before the scene loads, so mAreaMap is null until the coroutine has found
            // it.
            UnityUtils.StartCoroutine(InitializeAreaMap());
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN,
            INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            // The null checks here and in Disappear and Destroy cover calls that arrive while the
            // scene is still loading.
            if (mAreaMap != null)
            {
                mAreaMap.SetActive(true);
            }
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);

            if (mAreaMap != null)
            {
                mAreaMap.SetActive(false);
            }
        }

        public override void Destroy()
        {
            if (mAreaMap != null)
            {
                mAreaMap.Destroy();
            }

            // Teardown runs map first, then the overlay, then the base controller that owns
            // mView_mc.
            RemoveAreaView();
            base.Destroy();
        }

        public void StartAreaMap()
        {
            // Input is turned back on before the initial selection, since QuestAreaController
            // disables it right after initialization.
            EnableAreaMapInteraction(true);
            StartScroll();
        }

        /// <summary>
        ///     クエストAreaの選択解除
        /// </summary>
        public void ZoomOut()
        {
            mAreaMap.UnSelectArea();
        }

        /// <summary>
        ///     一時的にAreaMapへのタッチ操作を禁止
        /// </summary>
        public void LockAreaView(bool locked)
        {
            // Overlay lock and map input are always switched together, with map input set to the
            // inverse of the lock.
            mAreaView_mc.Locked = locked;
            EnableAreaMapInteraction(!locked);
        }

        /// <summary>
        ///     ドラッグによるスクロールやタッチを無効にする
        /// </summary>
        /// <param name="enable">If set to <c>true</c> enable.</param>
        public void EnableAreaMapInteraction(bool enable)
        {
            mAreaMap.inputEnabled = enable;
        }

        public void BackToTop()
        {
            ZoomOut();
        }

        /// <summary>
        ///     ScrollToArea:Complete に渡すエリア番号を取得
        /// </summary>
        /// <returns>The scrolled target area no.</returns>
        /// <param name="clearedAreaCount">Cleared area count.</param>
        public int GetScrolledTargetAreaNo(int clearedAreaCount)
        {
            // Example: 3 areas cleared gives nextArea 4. After a quest battle for area 2 the
            // result is 2, unless WasReturnedFromClearingArea holds, when it falls back to 4. With
            // no quest battle before, it is 4.
            int nextArea = clearedAreaCount + 1;

            // クエストバトルによりAreaMapが呼ばれた場合、バトル対象クエストのAreaを表示
            int scrollAreaNo = BattleHelper.WasQuestJustBefore ? BattleHelper.QuestNoJustBefore : nextArea;

            if (WasReturnedFromClearingArea)
            {
                scrollAreaNo = nextArea;
            }

            return scrollAreaNo;

        }
        // ==================================================
        //
        //  Private
        //
        // ==================================================

        private bool WasReturnedFromClearingArea
        {
            get
            {
                // True only when a quest battle preceded, it was won, that quest's area is now
                // cleared, and BattleHelper.WasClearedQuestJustBefore is false.
                if (!BattleHelper.WasQuestJustBefore)
                {
                    return false;
                }

                if (!WasReturnedFromWinBattle)
                {
                    return false;
                }

                var questNoBefore = BattleHelper.QuestNoJustBefore;
                var questArea = mQuestList.GetAreaByNoIfQuestBattle(questNoBefore);
                // A quest number with no matching area yields null here and the property returns
                // false.
                return questArea != null && questArea.IsCleared && !BattleHelper.WasClearedQuestJustBefore;
            }
        }

        /// <summary>
        /// Unlike the property above, this does not look at the battle result; it only requires a
        /// preceding quest battle whose area exists and is not cleared.
        /// </summary>
        private bool WasReturnedFromProgressArea
        {
            get
            {
                if (!BattleHelper.WasQuestJustBefore)
                {
                    return false;
                }

                var questNoBefore = BattleHelper.QuestNoJustBefore;
                var questArea = mQuestList.GetAreaByNoIfQuestBattle(questNoBefore);
                return questArea != null && !questArea.IsCleared;
            }
        }

        private bool WasReturnedFromWinBattle => MainBattleBridge.QuestResult == BattleResult.WIN;

        private void StartScroll()
        {
            // First branch: the flag from BattleHelper wins over everything else and selects the
            // previous quest's area with the flag false.
            if (BattleHelper.WasClearedQuestJustBefore)
            {
                mAreaMap.SelectArea(BattleHelper.QuestNoJustBefore, false);
            }
            else if (WasReturnedFromWinBattle && WasReturnedFromProgressArea) {
                var area = mQuestList.ProgressArea;
                // Areas with a single stage are not selected at all, leaving the map where it is.
                if (area != null && area.StageCount > 1) {
                    mAreaMap.SelectArea(area.No, true);
                }
            }
            else
            {
                ScrollLastArea();
            }

            // Runs after every branch, including the one that selects nothing.
            BattleHelper.ResetBattleJustBefore();
        }

        private void ScrollLastArea()
        {
            // Example: 3 cleared of max 5 selects area 4; 5 cleared of 5 shows the limit alert and
            // selects area 5. A count above max also takes the else branch.
            int clearedAreaCount = mQuestList.ClearedAreaCount;
            int max = mQuestList.MaxAreaCount;
            if (clearedAreaCount < max)
            {
                mAreaMap.SelectArea(clearedAreaCount + 1, false);
            }
            else
            {
                AlertAreaLimit();
                mAreaMap.SelectArea(clearedAreaCount, false);
            }
        }

        private void AlertAreaLimit()
        {
            int max = mQuestList.MaxAreaCount;
            // Storing max makes the alert appear once per MaxAreaCount value; if max later grows
            // to 6 and all 6 are cleared, it shows again.
            if (UserPrefs.ClearedQuestAllAreasCount != max)
            {
                Debug.Log("<color=magenta>現在公開されているクエストは全てクリアしました。アップデートをお待ち下さい</color>");
                AlertsFactory.CreateAreaLimit(CameraHelper.AlertLayer);
                UserPrefs.ClearedQuestAllAreasCount = max;
            }
        }

        private IEnumerator InitializeAreaMap()
        {
            // AreaMapをAddScene
            AsyncOperation async = SceneManager.LoadSceneAsync("AreaMap", LoadSceneMode.Additive);
            // Yielding the AsyncOperation waits for the additive load to finish, so the Find below
            // can see the scene's objects.
            yield return async;

            // Requires the loaded scene to hold an object named "AreaMap" with an AreaMapMain
            // component.
            mAreaMap = GameObject.Find("AreaMap").GetComponent<AreaMapMain>();
            // Waits for the map's own setup with the quest list and this view container before any
            // listener is attached.
            yield return UnityUtils.StartCoroutine(mAreaMap.Initialize(mQuestList, mView_mc));

            // ヘッダー描画エリアを考慮
            var layouter = mAreaMap.GetComponent<AreaMapLayouter>();
            layouter.bannerHeight = 0;

            // The overlay must exist before OnAreaMapScroll runs, because that handler uses it
            // without a null check.
            AddAreaView();

            // Setup listeners to UI.
            mAreaMap.onScroll.AddListener(OnAreaMapScroll);
            mAreaMap.onWillScrollToArea.AddListener(OnWillScrollToArea);
            mAreaMap.onDidScrollToArea.AddListener(OnDidScrollToArea);
            mAreaMap.onWillZoomInArea.AddListener(OnWillZoomInArea);
            mAreaMap.onDidZoomOutArea.AddListener(OnDidZoomOutArea);

            // Called once by hand so the indicators match the starting position before any scroll
            // event arrives.
            OnAreaMapScroll();

            if (mAreaMap.firstAreaLabel != null &&
                LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.QUEST))
            {
                // Icon sits at offset 130, -20 inside the first area's label, and only when that
                // label exists and the helper asks for it.
                var icon_mc = new LiliaIcon();
                icon_mc.x = 130;
                icon_mc.y = -20;
                mAreaMap.firstAreaLabel.addChild(icon_mc);
            }
            Inited = true;
            mInitCallback();
        }

        private void AddAreaView()
        {
            // Removing first lets repeated calls replace the overlay instead of stacking a second
            // one.
            RemoveAreaView();
            mAreaView_mc = new QuestAreaView((isPrevIndicator) =>
            {
                if (isPrevIndicator)
                {
                    mAreaMap.ScrollToPrevArea();
                }
                else
                {
                    mAreaMap.ScrollToNextArea();
                }
            });
            mView_mc.addChild(mAreaView_mc);
        }

        private void RemoveAreaView()
        {
            if (mAreaView_mc != null)
            {
                mAreaView_mc.Destroy();
                mView_mc.removeChild(mAreaView_mc);
                mAreaView_mc = null;
            }
        }

        /// <summary>
        ///     AreaMapのScroll開始から終了まで何度も呼ばれる
        /// </summary>
        private void OnAreaMapScroll()
        {
            // Passes the map's ability to move left and right so the overlay can update its
            // indicators.
            mAreaView_mc.UpdateAreaMapState(mAreaMap.canMoveLeft, mAreaMap.canMoveRight);
        }

        /// <summary>
        ///     エリア間の移動開始直前に呼ばれる
        /// </summary>
        /// <param name="areaId"></param>
        private void OnWillScrollToArea(int areaId)
        {
            // Touch stays locked for the whole move; OnDidScrollToArea releases it.
            LockAreaView(true);
        }

        /// <summary>
        ///     エリア間の移動完了時に呼ばれる
        /// </summary>
        /// <param name="areaId"></param>
        private void OnDidScrollToArea(int areaId)
        {
            LockAreaView(false);
        }

        /// <summary>
        ///     ステージ選択画面表示直前に呼ばれる
        /// </summary>
        /// <param name="areaId"></param>
        private void OnWillZoomInArea(int areaId)
        {
            // Locking happens before the callback so the map cannot be touched while the owner
            // opens the stage list; OnDidZoomOutArea unlocks.
            LockAreaView(true);
            mSelectQuestAreaCallback(areaId);
        }

        /// <summary>
        ///     ステージ選択画面が閉じられた直後に呼ばれる
        /// </summary>
        private void OnDidZoomOutArea()
        {
            LockAreaView(false);
        }
    }
}
