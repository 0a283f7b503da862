/*
 * Gives static access to the main scene's state and turns page keys into tab navigation. Read-only
 * flags report whether an alert, the PvP ready modal, a locked tab bar, a modal layer or a locked
 * front stage is present, and Busy combines them. The popup conditions build on Busy. Most getters
 * return false or null when the scene or its root controller is missing, so callers can poll them
 * at any time. Navigation runs JumpToContent → JumpToTabContent(string) → SelectTab →
 * TabBarController.Select. A page that maps to no tab ends in an error alert.
 */
using System;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class MainSceneHelper
    {
        #region チェック系静的プロパティ
        /// <summary>
        /// True only while a MainScene instance exists and is not being destroyed. Both navigation
        /// methods check this first and do nothing otherwise.
        /// </summary>
        public static bool IsAliveMainScene
        {
            get
            {
                return MainScene.Instance != null && (! MainScene.Instance.IsDestroyState);
            }
        }

        private const int REQUIRED_CLEAR_AREA_NO_FOR_CLASS_MATCH = 1;

        // ポップアップの表示条件
        public static bool Busy
        {
            get
            {
                // Any one of the five blocking states makes the scene busy. CheckableLoginBonus
                // and CanDisplayPushNotification require this to be false, so a popup waits while
                // another UI holds the screen.
                return ExistedAlert || AppearedPvPReadyModal || LockedTabBar ||
                    PresentedModalLayer || LockedFrontStage;
            }
        }

        // MainSceneの初期化が完了してるか
        public static bool InitedRootController
        {
            get
            {
                // Both the instance and its RootController must exist before Inited is read. A
                // false result here gates TabBarController, AppearedPvPReadyModal and
                // RunningReadyProccess.
                if (MainScene.Instance == null || MainScene.Instance.RootController == null)
                {
                    return false;
                }

                return MainScene.Instance.RootController.Inited;
            }
        }

        // 画面が処理中でロックしてるか
        public static bool LockedTabBar
        {
            get
            {
                // TabBarController stays null until the root controller is initialized, so an
                // uninitialized scene reports the tab bar as unlocked.
                if (TabBarController == null)
                {
                    return false;
                }

                return TabBarController.TabBar.Locked;
            }
        }

        // 「周りの通信対戦者を検索しています」などのモーダルが出てるか
        public static bool AppearedPvPReadyModal
        {
            get
            {
                // The initialization check also guarantees that MainScene.Instance is non-null
                // before PvPReadyNavigation is dereferenced.
                if (! InitedRootController)
                {
                    return false;
                }

                return MainScene.Instance.PvPReadyNavigation.Appeared;
            }
        }

        // 周りの通信対戦者を検索などのプロセスが進行中か
        public static bool RunningReadyProccess
        {
            get
            {
                if (! InitedRootController)
                {
                    return false;
                }

                return MainScene.Instance.PvPReadyNavigation.RunningReadyProccess;
            }
        }

        // このSceneで継続中の処理が 全画面UIロックでないかどうか bool
        public static bool LockedFrontStage
        {
            get
            {
                if (MainScene.Instance == null)
                {
                    return false;
                }

                // The lock state comes from the front 2D stage held by CameraHelper, and
                // ApplicationUtils decides whether that stage counts as locked.
                pumpkin.display.Stage targetStage = CameraHelper.Front2DStage;
                return ApplicationUtils.LockedStage(targetStage);
            }
        }

        // アラートが表示してるか
        public static bool ExistedAlert
        {
            get
            {
                // Unlike most checks here, this needs no scene instance. An active Alert, or any
                // child left on the alert layer, counts as an alert being shown.
                return Alert.IsActive || CameraHelper.AlertLayer.numChildren > 0;
            }
        }

        // このSceneで 入れ物ポップアップの表示の有無 bool
        public static bool PresentedModalLayer
        {
            get
            {
                if (MainScene.Instance == null)
                {
                    return false;
                }

                // Any display object on the modal layer counts as a presented modal, whatever its
                // kind.
                return CameraHelper.ModalLayer.numChildren > 0;
            }
        }

        // WEBViewイベントが表示してるか
        public static bool ExistedWebView
        {
            get
            {
                return WebViewController.Existed;
            }
        }
        #endregion

        #region スケジューラ追加条件系
        public static bool CheckableLoginBonus
        {
            get
            {
                // Login bonus checks run only when a scene exists, nothing blocks the screen and
                // no web view is open. CanDisplayPushNotification uses the identical condition.
                return MainScene.Instance != null && (! Busy) && (! ExistedWebView);
            }
        }

        public static bool CanDisplayPushNotification
        {
            get
            {
                return MainScene.Instance != null && (! Busy) && (! ExistedWebView);
            }
        }
        #endregion

        #region マスタデータ
        public static bool ReleasedEventBattle
        {
            get { return true; }
        }

        public static bool ReleasedClassMatch(ImmutableBattleAreaListModel list)
        {
            // Class match counts as released once area number 2 exists in the given area list.
            return list.ExistAreaNo(2);
        }
        #endregion

        #region 条件クラスマッチはモーダルの開放条件
        /// <summary>
        /// Builds the fixed notice shown while class match is locked: the two area names, joined by
        /// a slash inside corner brackets, sit on their own line between the two message lines.
        /// </summary>
        public static string GetClassMatchDisabledMessage(
            ImmutableBattleAreaListModel list)
        {
            string areaName1 = "神の庭";
            string areaName2 = "庭の番人";

            string message = "クラスマッチは" +
                "\n「" + areaName1 + "／" + areaName2 + "」" +
                "\nクリア後に解放されます。";

            return message;
        }
        #endregion

        #region TabBarControllerへアクセスできるプロパティと主な操作
        public static MainTabBarController TabBarController
        {
            get
            {
                // 前提: 初期化後にしかアクセスしない
                if (! InitedRootController)
                {
                    return null;
                }

                return MainScene.Instance.RootController.TabBarController;
            }
        }

        public static TabContent GetSelectedTabContent()
        {
            // Returns TabContent.UNKNOWN instead of null before initialization, so callers can
            // compare the result without a null check.
            if (TabBarController == null)
            {
                // 前提: 初期化後にしかアクセスしない
                return TabContent.UNKNOWN;
            }

            return TabBarController.SelectedTabContent;
        }

        public static void SelectTab(TabContent tabContent, Content content, INavigationOptions navigationOptions = null)
        {
            // A selection requested before initialization is dropped with a warning rather than
            // queued, so that tab is never shown.
            if (TabBarController == null)
            {
                // 前提: 初期化後にしかアクセスしない
                Debug.LogWarning("TabBarController is null.\n");
                return;
            }

            TabBarController.Select(tabContent, content, navigationOptions);
        }
        #endregion

        #region パスへの遷移（ViewControl）
        /// <summary>
        /// A few page keys open a modal web view on the given container, or an external URL. Every
        /// other key falls through to JumpToTabContent(string).
        /// </summary>
        public static void JumpToContent(pumpkin.display.DisplayObjectContainer container, string page)
        {
            if (!IsAliveMainScene)
            {
                return;
            }

            ModalWebViewController controller = null;
            switch (page)
            {
            case "friendCampaign":
                // The close callback captures the local variable controller, which is assigned by
                // the time the callback can run, so the modal destroys itself when it closes.
                controller = new ModalWebViewController(container, Content.WEBVIEW_INTRODUCE_CAMPAIGN, null, param =>
                {
                    controller.Destroy();
                });
                controller.Appear(true, Content.UNKNOWN, null);
                return;

            case "trainingBattleIncentive1":
                controller = new ModalWebViewController(container, Content.WEBVIEW_ABOUT_PVP_INCENTIVE, null, param =>
                {
                    controller.Destroy();
                });
                controller.Appear(true, Content.UNKNOWN, null);
                return;

            case "trainingBattleIncentive2":
                // Unlike the first incentive page, this one passes an explicit URL from StaticData
                // and sets the "#daily" hash before appearing.
                controller = new ModalWebViewController(container, Content.WEBVIEW_ABOUT_PVP_INCENTIVE,
                                                         StaticData.Instance.TrainingMatchIncentiveURL, param =>
                {
                    controller.Destroy();
                });
                controller.Hash = "#daily";
                controller.Appear(true, Content.UNKNOWN, null);
                return;

            case "twitter":
                // The Twitter link leaves the app through Unity's Application.OpenURL rather than
                // a web view.
                Application.OpenURL(StaticData.Instance.TwitterURL);
                return;

            default:
                break;
            }

            JumpToTabContent(page);
        }

        /// <summary>
        /// GACHA_TOP and VS_CPU_TOP map to explicit page keys. Any other value is passed by its
        /// enum name, which navigates only if it equals a key handled by the string overload;
        /// otherwise the error alert appears.
        /// </summary>
        public static void JumpToTabContent(Content content)
        {
            if (content == Content.UNKNOWN)
            {
                return;
            }

            switch (content)
            {
            case Content.GACHA_TOP:
                JumpToTabContent("gacha");
                break;
            case Content.VS_CPU_TOP:
                JumpToTabContent("vscpu");
                break;
            default:
                JumpToTabContent(content.ToString());
                break;
            }
        }

        public static void JumpToTabContent(string page)
        {
            if (! IsAliveMainScene)
            {
                return;
            }

            // A null page is ignored silently, while an unknown non-null page ends in the error
            // alert.
            if (page == null)
            {
                return;
            }

            // UNKNOWN tab after the switch means no case matched. Keys such as battle, home, gacha
            // or shop pick only a tab and leave content UNKNOWN.
            TabContent tabContent = TabContent.UNKNOWN;
            Content content = Content.UNKNOWN;
            NavigationOptions navigationOptions = null;
            switch (page)
            {
                case "quest":       tabContent = TabContent.PVP_BATTLE;
                                    content = Content.QUEST_AREA;
                                    break;

                case "classmatch":  tabContent = TabContent.PVP_BATTLE;
                                    content = Content.CLASS_MATCH_TOP;
                                    break;

                case "battle":      tabContent = TabContent.PVP_BATTLE;
                                    break;

                case "home":        tabContent = TabContent.PVP_BATTLE;
                                    break;

                case "training_match":      tabContent = TabContent.PVP_BATTLE;
                                            content = Content.PRACTICE_BATTLE_TOP;
                                            break;

                // The training_match sub-keys all open the practice battle top and differ only in
                // the PvPReadyType carried by the navigation options.
                case "training_match/id":   tabContent = TabContent.PVP_BATTLE;
                                            content = Content.PRACTICE_BATTLE_TOP;
                                            navigationOptions = new NavigationOptions();
                                            navigationOptions.PvPReadyType = PvPReadyType.FD;
                                            break;

                case "training_match/near":
                case "trainingBattleNear":  tabContent = TabContent.PVP_BATTLE;
                                            content = Content.PRACTICE_BATTLE_TOP;
                                            navigationOptions = new NavigationOptions();
                                            navigationOptions.PvPReadyType = PvPReadyType.FN;
                                            break;

                case "training_match/friend":   tabContent = TabContent.PVP_BATTLE;
                                                content = Content.PRACTICE_BATTLE_TOP;
                                                navigationOptions = new NavigationOptions();
                                                navigationOptions.PvPReadyType = PvPReadyType.FL;
                                                break;

                case "training_match/random":   tabContent = TabContent.PVP_BATTLE;
                                                content = Content.PRACTICE_BATTLE_TOP;
                                                navigationOptions = new NavigationOptions();
                                                navigationOptions.PvPReadyType = PvPReadyType.QU;
                                                break;

                case "focusTrainingBattle": tabContent = TabContent.PVP_BATTLE;
                                            content = Content.BATTLE_TOP_WITH_FRIEND_FOCUS;
                                            break;

                case "vsplayer":    tabContent = TabContent.PVP_BATTLE;
                                    content = Content.VS_PLAYER_TOP;
                                    break;

                case "vscpu":       tabContent = TabContent.PVP_BATTLE;
                                    content = Content.VS_CPU_TOP;
                                    break;

                case "gacha":       tabContent = TabContent.GACHA;
                                    break;

                case "cardbox":     tabContent = TabContent.CARD_BOX;
                                    break;

                case "menu":        tabContent = TabContent.MENU;
                                    break;

                case "shop":        tabContent = TabContent.SHOP;
                                    break;

                case "change_device":   tabContent = TabContent.MENU;
                                        content = Content.WEBVIEW_CHANGE_DEVICE_MENU;
                                        break;
            }

            // Keys carrying a battle id, such as vscpu/123, match no case above and are recognized
            // here by substring.
            bool existedCpuBattleId = page.IndexOf("vscpu/") >= 0;
            bool existedPlayerBattleId = page.IndexOf("vsplayer/") >= 0;

            if (existedCpuBattleId)
            {
                tabContent = TabContent.PVP_BATTLE;
                content = Content.VS_CPU_TOP;
            }
            else if (existedPlayerBattleId)
            {
                tabContent = TabContent.PVP_BATTLE;
                content = Content.VS_PLAYER_TOP;
            }

            if (existedCpuBattleId || existedPlayerBattleId)
            {
                // For vsplayer/abc the split gives ["vsplayer", "abc"], so "abc" becomes BattleId.
                // A key with more slashes, like vscpu/1/2, still opens VS CPU but carries no id.
                string[] splitted = page.Split(new char[] { '/' });

                if (splitted.Length == 2)
                {
                    navigationOptions = new NavigationOptions();
                    navigationOptions.BattleId = splitted[1];
                }
            }

            if (tabContent != TabContent.UNKNOWN)
            {
                SelectTab(tabContent, content, navigationOptions);
            }
            else
            {
                // The unresolved page string is appended to the message, so the rejected key is
                // visible in the alert.
                Alert.Create(CameraHelper.AlertLayer, "エラー", "指定の画面には移動できません\n" + page, null, "閉じる", "sfx_sys005");
            }
        }
        #endregion
    }
}
