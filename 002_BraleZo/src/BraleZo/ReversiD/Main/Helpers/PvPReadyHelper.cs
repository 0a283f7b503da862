/*
 * Decides whether player-versus-player battles may start and routes the player to the matching
 * preparation screen. ConnectableLive and ConnectablePlay run ordered checks that return the first
 * failing PvPReadyDisableReason. Both begin with the predicates other code registers in the static
 * mConnectableFuncs list, so any one of them returning false blocks both. The Start methods push
 * screens onto MainScene's PvPReadyNavigation only after the root controller is initialized.
 * LeaveMatchingTicket tells the server that a queue was left, and the remaining predicates sort
 * PvPReadyType values into groups.
 */
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class PvPReadyHelper
    {
        /// <summary>
        /// 利用可能状態になっているか.
        /// </summary>
        public static bool ConnectableLive {
            // True only when ValidateLive finds no blocking condition; the reason itself is
            // discarded here.
            get {
                var reason = ValidateLive();
                bool ret = ( reason == PvPReadyDisableReason.OK );
                return ret;
            }
        }

        /// <summary>
        /// 利用可能状態になっているか.
        /// </summary>
        public static bool ConnectablePlay {
            get {
                // Uses the shorter ValidatePlay checks and writes the resulting reason to the log
                // on every read.
                var reason = ValidatePlay();
                Debug.Log("[PvPReady] PvPReadyDisableReason." + reason);
                return ( reason == PvPReadyDisableReason.OK );
            }
        }

        /// <summary>
        /// 招待通知確認可能な状態かどうか.
        /// </summary>
        public static bool ValidConfirmInvitationState {
            get {
                // Fails first on the device PvP setting, then on any covering UI state: an alert,
                // a locked front stage or tab bar, a modal layer or a web view.
                if (DisabledPvPSetting) {
                    return false;
                }
                if (MainSceneHelper.ExistedAlert || MainSceneHelper.LockedFrontStage || MainSceneHelper.LockedTabBar || MainSceneHelper.PresentedModalLayer || MainSceneHelper.ExistedWebView) {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 対人(AI)戦準備画面遷移.
        /// </summary>
        public static void StartPracticeBattle(PvPReadyType type)
        {
            // Returns silently before the root controller exists, so an early call does nothing
            // and reports nothing; each Start method below has the same guard.
            if (!MainSceneHelper.InitedRootController) {
                return;
            }
            // Only FD, FL, FN and QU have screens here; any other type logs an error and pushes
            // nothing.
            switch (type) {
            case PvPReadyType.FD:
                MainScene.Instance.PvPReadyNavigation.PushSearchFriendDirect();
                break;
            case PvPReadyType.FL:
                MainScene.Instance.PvPReadyNavigation.PushSearchFriendList();
                break;
            case PvPReadyType.FN:
                MainScene.Instance.PvPReadyNavigation.PushSearchFriendNear();
                break;
            case PvPReadyType.QU:
                MainScene.Instance.PvPReadyNavigation.PushSelectDeckQuickBattle();
                break;
            default:
                Debug.LogError("Invalid type: " + type);
                break;
            }
        }

        /// <summary>
        /// VSコロシアム.
        /// </summary>
        public static void StartColosseum(ColosseumReadyInfoModel info)
        {
            if (!MainSceneHelper.InitedRootController) {
                return;
            }
            MainScene.Instance.PvPReadyNavigation.PushSelectDeckColosseum(info);
        }

        /// <summary>
        /// CP大会遷移.
        /// </summary>
        public static void StartClassMatch(ClassMatchReadyInfoModel info)
        {
            if (!MainSceneHelper.InitedRootController) {
                return;
            }
            MainScene.Instance.PvPReadyNavigation.PushSelectDeckClassMatch(info);
        }

        /// <summary>
        /// カップ戦開始.
        /// </summary>
        public static void StartCup(CupReadyInfoModel info)
        {
            if (!MainSceneHelper.InitedRootController) {
                return;
            }
            MainScene.Instance.PvPReadyNavigation.PushSelectDeckCup(info);
        }

        /// <summary>
        /// BWマッチ.
        /// </summary>
        public static void StartBWMatch(BWMatchReadyInfoModel info)
        {
            if (!MainSceneHelper.InitedRootController) {
                return;
            }
            MainScene.Instance.PvPReadyNavigation.PushSelectDeckBWMatch(info);
        }

        /// <summary>
        /// 対戦待機画面退出. チケットは自動マッチング用.
        /// </summary>
        public static void LeaveMatchingTicket(PvPReadyType readyType, string ticket)
        {
            // FD, FL and any unlisted type have no case here, so leaving sends nothing. Each
            // listed type sends its own leave API with the current session and the given ticket.
            var session = UserManager.Instance.Session;
            switch (readyType) {
            case PvPReadyType.BW:
                PvPBattleBWMatchLeaveAPI.Send(session, ticket);
                break;
            case PvPReadyType.CP:
                PvPBattleCupLeaveAPI.Send(session, ticket);
                break;
            case PvPReadyType.CM:
                PvPBattleClassMatchLeaveAPI.Send(session, ticket);
                break;
            case PvPReadyType.CS:
                PvPBattleColosseumLeaveAPI.Send(session, ticket);
                break;
            case PvPReadyType.QU:
                PvPBattleQuickSearchLeaveAPI.Send(session, ticket);
                break;
            case PvPReadyType.FN:
                PvPBattleNearSearchLeaveAPI.Send(session, ticket);
                break;
            }
        }

        /// <summary>
        /// 自分のライブ対戦利用状態をセットする.
        /// </summary>
        public static void ActivatePvPLive(bool enabled)
        {
            // Also checks PvPReadyNavigation for null, unlike the Start methods. Enabling
            // authenticates only if the connection is possible, while disabling always calls
            // Leave.
            if (!MainSceneHelper.InitedRootController || MainScene.Instance.PvPReadyNavigation == null) {
                return;
            }
            if (enabled) {
                MainScene.Instance.PvPReadyNavigation.AuthLiveIfConnectable();
            }
            else {
                MainScene.Instance.PvPReadyNavigation.Leave();
            }
        }

        /// <summary>
        /// 接続可能かどうかに関わる処理を追加する.
        /// </summary>
        public static void RegisterConnectableFunc(Func<bool> func)
        {
            // Removing first keeps each delegate in the list at most once. Remove matches
            // delegates by method and target, so callers must keep the same delegate instance to
            // unregister it later.
            UnregisterConnectableFunc(func);
            mConnectableFuncs.Add(func);
        }

        /// <summary>
        /// 接続可能かどうかに関わる処理を削除する.
        /// </summary>
        public static void UnregisterConnectableFunc(Func<bool> func)
        {
            mConnectableFuncs.Remove(func);
        }

        /// <summary>
        /// 自動マッチングの対戦待機状態のタイプかどうか.
        /// </summary>
        public static bool IsAutoMatchingReadyType(PvPReadyType readyType)
        {
            // CM, CS, CP, QU and BW are the auto-matching types. The next two methods list the
            // same five separately, so adding a type means updating each of them.
            switch (readyType) {
                case PvPReadyType.CM:
                case PvPReadyType.CS:
                case PvPReadyType.CP:
                case PvPReadyType.QU:
                case PvPReadyType.BW:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 対戦するデッキを初回選択型かどうか.
        /// </summary>
        public static bool RequiredFirstSelectDeckPvPType(PvPReadyType readyType)
        {
            switch (readyType) {
                case PvPReadyType.CM:
                case PvPReadyType.CS:
                case PvPReadyType.CP:
                case PvPReadyType.QU:
                case PvPReadyType.BW:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 対戦準備時に完了表示が必要かどうか.
        /// </summary>
        public static bool RequiredReadyCompleteDisplay(PvPReadyType readyType)
        {
            switch (readyType) {
                case PvPReadyType.CM:
                case PvPReadyType.CS:
                case PvPReadyType.CP:
                case PvPReadyType.QU:
                case PvPReadyType.BW:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// トライアルデッキ選択が可能なタイプかどうか.
        /// </summary>
        /// <returns></returns>
        public static bool IsUsableTrialDeck(PvPReadyType readyType)
        {
            // QU, FD, FL and FN; IsPracticeBattle lists the same four separately, and QU also
            // belongs to the auto-matching set above.
            return readyType == PvPReadyType.QU ||
                    readyType == PvPReadyType.FD ||
                    readyType == PvPReadyType.FL ||
                    readyType == PvPReadyType.FN;
        }

        /// <summary>
        /// 回線切断だけで対戦待機状態を解除できるかどうか.
        /// </summary>
        public static bool IsPracticeBattle(PvPReadyType readyType)
        {
            return readyType == PvPReadyType.QU ||
                    readyType == PvPReadyType.FD ||
                    readyType == PvPReadyType.FL ||
                    readyType == PvPReadyType.FN;
        }

        /// <summary>
        /// 利用可能対戦可否に関わる追加の処理があるかどうか.
        /// </summary>
        static bool ValidateConnectableFuncs()
        {
            // Evaluated in registration order and stops at the first false; an empty list passes.
            foreach (var func in mConnectableFuncs) {
                if (!func()) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// ライブ対戦が利用可能かどうかの判定結果.
        /// </summary>
        static PvPReadyDisableReason ValidateLive()
        {
            // The first failing check is the reason returned. For example, with AppMode
            // WITHOUT_ACCOUNT during live maintenance, INVALID_APP_MODE is reported rather than
            // PVP_MAINTENANCE. Registered funcs come first, so their failure hides every other
            // reason behind TEMP.
            if (!ValidateConnectableFuncs()) {
                return PvPReadyDisableReason.TEMP;
            }
            if (ApplicationSettings.AppMode == AppMode.WITHOUT_ACCOUNT) {
                return PvPReadyDisableReason.INVALID_APP_MODE;
            }
            if (DisabledPvPSetting) {
                return PvPReadyDisableReason.DISABLED_DEVICE_SETTING;
            }
            if (AppAPI.IsLiveMaintenance) {
                return PvPReadyDisableReason.PVP_MAINTENANCE;
            }
            // Session is read without a null check, so UserManager must already hold a session
            // when this runs.
            if (UserManager.Instance.Session.LiveServer == null) {
                return PvPReadyDisableReason.INVALID_LIVE_SERVER;
            }
            // 初回プレイ未完
            if (!FirstPlayHelper.Completed) {
                return PvPReadyDisableReason.FIRST_PLAY;
            }
            if (BattleStatusHelper.IsRestrictionPvP) {
                return PvPReadyDisableReason.BATTLE_RESTRICTION;
            }
            if (MainSceneHelper.ExistedWebView) {
                return PvPReadyDisableReason.IN_WEBVIEW;
            }
            return PvPReadyDisableReason.OK;
        }

        /// <summary>
        /// ライブ対戦が利用可能かどうかの判定結果.
        /// </summary>
        static PvPReadyDisableReason ValidatePlay()
        {
            // Leaves out the app-mode, device-setting, battle-restriction and web-view checks of
            // ValidateLive, so play can be allowed where live is not.
            if (!ValidateConnectableFuncs()) {
                return PvPReadyDisableReason.TEMP;
            }
            if (AppAPI.IsLiveMaintenance) {
                return PvPReadyDisableReason.PVP_MAINTENANCE;
            }
            if (UserManager.Instance.Session.LiveServer == null) {
                return PvPReadyDisableReason.INVALID_LIVE_SERVER;
            }
            // 初回プレイ未完
            if (!FirstPlayHelper.Completed) {
                return PvPReadyDisableReason.FIRST_PLAY;
            }
            return PvPReadyDisableReason.OK;
        }

        static bool DisabledPvPSetting {
            get {
                // Without a main scene or root controller, the setting counts as disabled, which
                // also makes ValidConfirmInvitationState and ValidateLive fail.
                if (MainScene.Instance == null || MainScene.Instance.RootController == null) {
                    return true;
                }
                // With notifications off, PvP still counts as enabled while the PvP battle tab is
                // selected; with them on, the selected tab does not matter.
                if (!DeviceSetting.EnabledPvPBattleNotification && MainScene.Instance.RootController.SelectedTabContent != TabContent.PVP_BATTLE) {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Static and shared by all callers; entries stay until they are unregistered.
        /// </summary>
        static List<Func<bool>> mConnectableFuncs = new List<Func<bool>>();
    }
}
