/*
 * Shows the quest area map and the stage list of a chosen area. The first Appear loads the quest
 * SWF bundles and builds an AreaMapViewController behind a black mask with the main scene locked;
 * later Appears reuse the loaded map, show it again and reconnect PvP. Zooming into an area
 * creates a QuestStageViewController over the map; closing it, or the back hard key, destroys it
 * and zooms the map out. Choosing a stage runs the base stamina check, which either pushes deck
 * selection or restores PvP. The stage controller's presence also decides whether Android back may
 * pop this screen.
 */
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
    /// <summary>
    ///     クエスト選択フロア「クエスト」の ViewController
    /// </summary>
    public class QuestAreaController : AbstractBattleStepViewController
    {
        // ==================================================
        //
        //  Properties
        //
        // ==================================================

        private ImmutableBattleAreaListModel mQuestList;
        /// <summary>
        /// Non-null only while a stage list is shown; at most one exists because
        /// AddStageViewController removes the old one first.
        /// </summary>
        private QuestStageViewController mStageViewController;

        private AreaMapViewController mAreaMapViewController;
        private BackgroundView mBlackMask_mc;
        /// <summary>
        /// Created in the constructor and handed to AreaMapViewController as its container.
        /// </summary>
        private DisplayObjectContainer mAreaLabelContainer_mc;

        // ==================================================
        //
        //  Public
        //
        // ==================================================

        public QuestAreaController(DisplayObjectContainer container, ImmutableBattleAreaListModel quests) : base(
            container)
        {
            this.Content = Content.QUEST_AREA;
            Title = "クエスト";
            mQuestList = quests;

            mAreaLabelContainer_mc = new AppDisplayObjectContainer();
            mView_mc.addChild(mAreaLabelContainer_mc);
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN,
            INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            // A null task means loading has not started; otherwise map and bundles are reused.
            if (mAppearTask == null)
            {
                StartAppearTask();
            }
            else
            {
                // ResourceLoad済みで再表示される場合
                mAreaMapViewController.Appear(animated, destinationContent, null);
                ConnectPvP();
            }

            // Background stays hidden while this screen is visible and is restored in Disappear
            // and Destroy.
            MainScene.Instance.HiddenBackground = true;

            // Back handler is registered per Appear and unregistered in both Disappear and
            // Destroy.
            HardKeyInputService.Instance.RegisterBackEvent(OnBackHardKeyEvent);
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);

            if (mAreaMapViewController != null)
            {
                mAreaMapViewController.Disappear(animated);
            }

            MainScene.Instance.HiddenBackground = false;

            HardKeyInputService.Instance.UnregisterBackEvent(OnBackHardKeyEvent);
        }

        public override void Destroy()
        {
            // Map and stage list are torn down before the base class, which owns mView_mc.
            DestroyAreaMap();
            RemoveStageViewController();
            RemoveBlackMask();
            MainScene.Instance.HiddenBackground = false;
            HardKeyInputService.Instance.UnregisterBackEvent(OnBackHardKeyEvent);
            base.Destroy();
        }

        /// <summary>
        ///     中央描画のAreaMapへのタッチを無効化
        /// </summary>
        public void LockAreaMap(bool locked)
        {
            if (mAreaMapViewController != null)
            {
                mAreaMapViewController.LockAreaView(locked);
            }
        }

        /// <summary>
        ///     AndroidBackButton でこの画面をPopできるか
        /// </summary>
        /// <returns></returns>
        public override bool BackableByAndroidBackButton()
        {
            // Returns true only when no stage list is open, so back closes the stage list first.
            return mStageViewController == null;
        }

        /// <summary>
        ///     マイページのProfileヘッダーを表示するか
        /// </summary>
        /// <returns></returns>
        public override bool ProfileHeaderHidden()
        {
            return false;
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.QUEST;
        }

        // ==================================================
        // 
        //  Private
        // 
        // ==================================================

        private void StartAppearTask()
        {
            MainScene.Instance.Lock(true);
            // Any earlier routine is stopped before the new one is stored.
            StopAppearTask();

            AddBlackMask();
            // Steps run in order: bundles, map setup, mask removal, then Complete; the mask stays
            // until the map is ready.
            mAppearTask = Routine.Serial(
                LoadSwfBundles(LinkageSWF.QUEST, LinkageSWF.QUEST_AREAS),
                InitAreaMap(),
                Routine.Func(() => { RemoveBlackMask(); }),
                Routine.Func(Complete)
            );
            UnityUtils.StartCoroutine(mAppearTask);
        }

        private void Complete()
        {
            // Map input stays off from InitAreaMap until the Lilia panel and review check have
            // finished and StartAreaMap turns it on.
            ConnectPvP();
            MainScene.Instance.Unlock();
            ShowLiliaNavPanelIfRequired(LiliaStatusBit.QUEST, () =>
            {
                ReviewFactory.CheckReview_1(mQuestList, CameraHelper.AlertLayer, () => { mAreaMapViewController.StartAreaMap(); });

            });
        }

        private void AddBlackMask()
        {
            RemoveBlackMask();
            // Without a view container no mask is created and RemoveBlackMask later has nothing to
            // remove.
            if (mView_mc == null) {
                return;
            }

            mBlackMask_mc = new BackgroundView(1f, true);
            // Offset by PROFILE_HEADER_H so the mask starts below the profile header.
            mBlackMask_mc.y = LayoutUtils.PROFILE_HEADER_H;
            mView_mc.addChild(mBlackMask_mc);
        }

        private void RemoveBlackMask()
        {
            if (mBlackMask_mc == null) {
                return;
            }
            if (mView_mc != null) {
                mView_mc.removeChild(mBlackMask_mc);
            }
            mBlackMask_mc.Destroy();
            mBlackMask_mc = null;
        }

        private IEnumerator InitAreaMap()
        {
            // Init callback is empty; readiness is detected by polling Inited below instead.
            mAreaMapViewController = new AreaMapViewController(mAreaLabelContainer_mc, mQuestList, 
                () => { }, 
                (selectedQuestAreaNo) => { AddStageViewController(selectedQuestAreaNo); });

            // AreaMapの准備完了まで待つ
            while (!mAreaMapViewController.Inited)
            {
                // Yields once per frame until the map's own setup finishes.
                yield return null;
            }

            // 遷移開始可能まで封印
            mAreaMapViewController.EnableAreaMapInteraction(false);
        }

        /// <summary>
        ///     クエストエリアを破棄して、最初の状態に戻る。
        /// </summary>
        private void DestroyAreaMap()
        {
            if (mAreaMapViewController == null)
            {
                return;
            }
            mAreaMapViewController.Destroy();
            mAreaMapViewController = null;
        }

        private void AddStageViewController(int areaNo)
        {
            RemoveStageViewController();

            // Map input is locked before the stage list opens over it.
            LockAreaMap(true);

            var selectedArea = mQuestList.GetAreaByNoIfQuestBattle(areaNo);
            // Stage list shares this controller's view container and reports a chosen stage or its
            // close button.
            mStageViewController = new QuestStageViewController(mView_mc, selectedArea,
                (selectedStage) => { CheckCanPlayBattle(selectedArea, selectedStage); },
                () => { BackToAreaMapFromStageViewController(); }
            );
            mStageViewController.Appear(true);
        }

        private void BackToAreaMapFromStageViewController()
        {
            // Stage list is destroyed before ZoomOut so back and close share one path.
            RemoveStageViewController();
            mAreaMapViewController.ZoomOut();
        }

        private void RemoveStageViewController()
        {
            if (mStageViewController != null)
            {
                mStageViewController.Destroy();
                mStageViewController = null;
            }
        }

        private void CheckCanPlayBattle(ImmutableBattleAreaModel selectedArea, ImmutableBattleStageModel selectedStage)
        {
            // Stamina cost is the stage's fixed value, unlike the event stage flow.
            int stamina = selectedStage.Stamina;
            // Base check returns a reason at once and may call back later; a non-NONE reason
            // disconnects PvP now, and a failing callback reconnects it.
            var reason = CheckCanPlayBattle(stamina, (newReason) =>
            {
                if (newReason == BattleDisableReason.NONE)
                {
                    if (mStageViewController != null )
                    {
                        // Stage views are reloaded before deck selection is pushed so they show
                        // the new stamina.
                        mStageViewController.Reload();
                    }
                    PushSelectDeckViewController(selectedArea, selectedStage);
                }
                else
                {
                    ConnectPvP();
                }
            });

            if (reason != BattleDisableReason.NONE)
            {
                DisconnectPvP();
            }
        }

        private void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args)
        {
            // Helper decides whether main-scene navigation may handle back now; if not, the key is
            // ignored.
            if (!Helpers.AndroidBackable.BackableMainSceneNavigation(NavigationController))
            {
                return;
            }

            if (mStageViewController != null)
            {
                BackToAreaMapFromStageViewController();
            }
        }
    }
}
