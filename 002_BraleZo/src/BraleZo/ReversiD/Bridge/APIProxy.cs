/*
 * Wraps each server request in a static method that builds a fresh API object with the current
 * session, registers callbacks and sends it. Most methods pass the caller's callbacks straight
 * through, but some add behaviour of their own. The enemy-deck call retries on a coroutine after a
 * delay. Battle start checks its inputs and runs a final callback after either outcome. PvP result
 * registration flips the result and resends it on a conflict error. TransitionTemporary is a plain
 * holder of PvP transition values with zero or false defaults.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using System;
using SimpleJSON;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.PvPs;

namespace BraleZo.ReversiD.Bridge
{
    public static class APIProxy
    {
        /// <summary>
        /// The getter reads UserManager.Instance.Session on every access, so each request gets the
        /// session current at the moment it is built.
        /// </summary>
        private static ImmutableSessionModel SessionModel { get { return UserManager.Instance.Session; } }
        /// <summary>
        /// Runs the delay on a coroutine through UnityUtils, so the caller returns at once and the
        /// callback fires on a later frame.
        /// </summary>
        private static void RetryCallAPI(int secondLater, Action callback)
        {
            UnityUtils.StartCoroutine(_RetryCallAPI(secondLater, callback));
        }

        private static IEnumerator _RetryCallAPI(int secondLater, Action callback)
        {
            // A null callback ends the coroutine at once, without waiting.
            if (callback == null) yield break;

            // WaitForSeconds counts scaled game time, so the delay follows Time.timeScale.
            yield return new WaitForSeconds(secondLater);

            callback.Invoke();
        }


        #region EnemyDeck

        // トップから「敵」クリック->敵を選択
        // 使う: EnemyDeckViewController.cs
        //
        // 404_LinkedDeck_STAGExxx
        internal static void API_EnemyDeckAPI(string stageID, Action<AppAPI, JSONNode> success)
        {
            EnemyDeckAPI api = new EnemyDeckAPI(SessionModel);
            // No error callback reaches the caller. Each failure is logged and the same request is
            // sent again 3 seconds later with the same stageID and success delegate. With no retry
            // count, success fires only once a request finally succeeds.
            api.RegisterCallback2(
                    success,
                    (AppAPI a, APIError error) =>
                    {
                        Debug.LogError(error);
                        // Each retry calls this method again, which builds a new EnemyDeckAPI
                        // rather than resending the failed one.
                        RetryCallAPI(3, () => API_EnemyDeckAPI(stageID, success));
                    }
                );
            api.Send(stageID);
        }

        #endregion

        #region PvPBattle

        // ロビー->順位戦トップ->（戦場クリック）->準備する相手が見つかる
        // 使う key:PvPBattleTopViewController PvPBattleTopView.cs
        // 
        // 216_LinkedDeck_ArenaMatching
        // Matching
        internal static void CallPvPOpponentAPI(string opponentID, bool isOpponentNPC, Action<AppAPI, ImmutablePvPBattleOpponentModel> success, Action<AppAPI, APIError> error)
        {
            // The caller's delegates are registered unchanged, so both outcomes receive the AppAPI
            // instance and the parsed model or error.
            PvPBattleOpponentAPI api = new PvPBattleOpponentAPI(SessionModel);
            api.RegisterCallback(success, error);
            api.Send(opponentID, isOpponentNPC);
        }

        // ロビー->順位戦トップ->（戦場クリック）->（進むボタン)->準備->ランダムマッチング
        // 使う key:PvPBattleReadyViewController PvPBattleReadyView.cs
        // 216_LinkedDeck_ArenaMatching
        // Start
        internal static void CallPvPCheckAPI(string battleId, Action<AppAPI, ImmutablePvPBattleCheckModel> success, Action<AppAPI, APIError> error)
        {
            PvPBattleCheckAPI api = new PvPBattleCheckAPI(SessionModel);
            api.RegisterCallback(success, error);
            api.Send(battleId);
        }

        // 上から
        // CallPvP == AppController.TransToPvPBattleView
        // Call == AuthAPI.Update
        //
        // 246_Recovery_TemporaryArena
        internal static void CallPvPRecovery(string owner_user_id, string opponent_user_id, Action<ImmutablePvPBattleStartModel> callback_success, Action<APIError> callback_error)
        {
            // These callbacks take only the model or the error, with no AppAPI argument, unlike
            // the other calls in this class.
            PvPBattleRecoveryAPI api = new PvPBattleRecoveryAPI(SessionModel);
            api.RegisterCallback(callback_success, callback_error);
            api.Send(owner_user_id, opponent_user_id);
        }

        #endregion

        // ロビー->ともだち->誰か申請
        // 使う: TopView.cs AppController.cs
        //
        //  202_Friendship_ApplyFwith
        internal static void CallFriendApplyAPI(ulong helperID, Action<AppAPI, ImmutableFriendModel> success, Action<AppAPI, APIError> error)
        {
            FriendApplyAPI api = new FriendApplyAPI(SessionModel);
            api.RegisterCallback(success, error);
            // The request is sent with SendUserId and the numeric helper ID, not with Send.
            api.SendUserId(helperID);
        }

        #region Battle

        // ロビー->（デッキ選択）->敵->入る->「謎1」->敵を決める
        // ->「冒険の書開始」->「石板の先」->汎用
        // 使う key: CampaignController,XXXXXThemeController...
        //
        // 221_LinkedDeck_Configure
        // SendBattleStart
        internal static void API_BattleStart(
                string stageID, string helperToken, ImmutableDeckModel deck, List<IBonus> bonusList,
                Action<AppAPI, ImmutableBattleStartModel> success, Action<AppAPI, APIError> error,
                Action finallyCallback
            )
        {
            // This check rejects the call before any request exists. error receives a null AppAPI,
            // so the caller's handler must accept null there. finallyCallback still runs, keeping
            // the one-final-call rule on this path too.
            if (string.IsNullOrEmpty(stageID))
            {
                error(null, new APIError(APIStatus.PARAMETER_INVALID, "パラメータが不正です.", null));
                finallyCallback();
                return;
            }

            // Id 0 and the enemy-deck id are both refused in the same way; deck itself must be
            // non-null or reading Id throws.
            if (deck.Id == 0 || deck.Id == ImmutableDeckModel.ENEMY_DECK_ID)
            {
                error(null, new APIError(APIStatus.PARAMETER_INVALID, "パラメータが不正です.", null));
                finallyCallback();
                return;
            }

            // These wrappers make finallyCallback run after the caller's success or error handler
            // on the server path. If the caller's handler throws, finallyCallback is skipped.
            Action<AppAPI, ImmutableBattleStartModel> local_success = (AppAPI a, ImmutableBattleStartModel b) =>
            {
                success(a, b);
                finallyCallback();
            };

            Action<AppAPI, APIError> local_error = (AppAPI a, APIError b) =>
            {
                error(a, b);
                finallyCallback();
            };

            BattleStartAPI api = new BattleStartAPI(SessionModel);
            api.RegisterCallback(local_success, local_error);
            // Deck totals and StaticData's asset timestamp travel with the stage and helper token.
            api.Send(
                    stageID, helperToken, deck.Id, deck.TotalHP, deck.TotalATK,
                    bonusList, StaticData.Instance.AssetLastModified
                );
        }

        // ロビー->順位戦トップ->(戦場クリック)->準備する相手が見つかる||->「はじめる」
        // API_BattleStart:C(SendPvPStart)
        internal static AppAPI API_PvPStart(
                PvPReadyType pvpType, int boardId, int roomId, int opponentId, double matching_time_sec,
                ImmutableDeckModel deck, string pvpEventBattleId,
                Action<AppAPI, ImmutablePvPBattleStartModel> success, Action<AppAPI, APIError> error
            )
        {
            // Most values are read from the PvP.Instance singleton: the opponent's deck, HP, ATK,
            // NPC token, trial decks, bonuses and target season and date. That singleton must be
            // filled in before this is called.
            PvPBattleStartAPI api = new PvPBattleStartAPI(SessionModel);
            api.RegisterCallback(success, error);
            api.Send(
                    pvpType, boardId, opponentId, roomId, matching_time_sec,
                    deck.Id, PvP.Instance.Opponent_DeckNO, deck.TotalHP, deck.TotalATK,
                    PvP.Instance.Opponent_TotalHP, PvP.Instance.Opponent_TotalATK,
                    PvP.Instance.IsOpponentNPC, PvP.Instance.NPCDeckToken,
                    pvpEventBattleId, PvP.Instance.OwnerTrialDeckId, PvP.Instance.OpponentTrialDeckId,
                    PvP.Instance.AllBonusList, PvP.Instance.TargetSeason, PvP.Instance.TargetDate,
                    StaticData.Instance.AssetLastModified
                );

            // The request object is returned so the caller keeps a handle to the in-flight
            // request.
            return api;
        }

        internal static void API_BattleProgress(Battle battle, int reversalCount, BattleKPIDTO battleKPIDTO,
                Action<AppAPI, ImmutableBattleProgressModel> success, Action<AppAPI, APIError> error)
        {
            // Every value sent comes from the Battle object, plus the KPI data and reversal count
            // passed in.
            BattleProgressAPI api = new BattleProgressAPI(SessionModel);
            api.RegisterCallback(success, error);
            api.Send(
                    battle.BattleNO, battle.BattleID, battle.TryCount, battle.Result,
                    battle.BattleEndHP_Player, battle.BattleEndHP_Opponent, battle.BattleEndTurn,
                    battleKPIDTO, reversalCount
                );
        }

        // ロビー->（デッキ選択）->敵->入る->人->入る->「謎1」->敵を決める
        // ->「冒険の書開始」->「石板の先」->汎用->はじめる->ゲーム終了
        // ->結果見る
        //
        // 351_Regist_BattleResult
        // SendResult
        internal static void API_BattleRegist(Battle battle, BattleKPIDTO battleKPIDTO,
                Action<AppAPI, ImmutableBattleResultModel> success, Action<AppAPI, APIError> error)
        {
            BattleResultAPI api = new BattleResultAPI(SessionModel);
            api.RegisterCallback(success, error);
            // GIVEUP is reported as LOSE; WIN, LOSE and every other result are sent as they are.
            api.Send(
                    battle.BattleNO,
                    battle.Result == BattleResult.GIVEUP ? BattleResult.LOSE : battle.Result,
                    battleKPIDTO
                );
        }

        /// <summary>
        /// Registers a PvP result that may only be WIN or LOSE. The server can answer with a
        /// conflict, and the method then resends with the opposite result.
        /// </summary>
        public static void API_PvPRegist(string pvpBattleNO, BattleResult result, bool useAuto,
                int player_hp_remain, int opponent_hp_remain, int reversalCount, bool isNPCPenalty,
                BattleKPIDTO battleKPIDTO,
                Action<AppAPI, ImmutableBattleResultModel> success, Action<AppAPI, APIError> error)
        {
            // (WIN,LOSE)以外は失敗
            if (result != BattleResult.WIN && result != BattleResult.LOSE)
            {
                // Any other result is logged and reported to error with a null AppAPI, and no
                // request is sent.
                Debug.LogError(string.Format("invalid PvP Battle Result!!: {0}", result));
                error(null, new APIError(APIStatus.PARAMETER_INVALID, string.Format("invalid PvP Battle Result!!: {0}", result), null));
                return;
            }

            PvPBattleRegistAPI api = new PvPBattleRegistAPI(SessionModel);
            api.RegisterCallback(success, (AppAPI api_, APIError apiError) =>
            {
					// On a conflict the result is swapped and the whole call is repeated with a
					// new request. For example, WIN is sent, a conflict comes back, and LOSE is
					// registered. The handler keeps no count, so each further conflict flips and
					// resends again.
					if (apiError.Status == APIStatus.ERRORS_REGIST_CONFLICTRESULT)
					{
						Debug.Log(string.Format("[API] 矛盾エラー : {0}を渡したが失敗した", result));
                        // result is the captured parameter, so this assignment changes the value
                        // that the log line and the recursive call below both read.
                        result = (result == BattleResult.WIN) ? (BattleResult.LOSE) : (BattleResult.WIN);
						Debug.Log(string.Format("[API] 逆の結果でregist:{0}", result));
                        API_PvPRegist(pvpBattleNO, result, useAuto, player_hp_remain, opponent_hp_remain, reversalCount, isNPCPenalty, battleKPIDTO, success, error);
					}
					else
					{
						// For every other error, the request captured from the enclosing scope is
						// aborted before the caller's error handler runs.
						api.Abort();
						error(api_, apiError);
					}
            });
            api.Send(pvpBattleNO, result, useAuto, player_hp_remain, opponent_hp_remain, reversalCount, isNPCPenalty, battleKPIDTO);
        }

        #endregion

        #region tutorial

        // 最初のログ ロビー->あそびかた->とうじょうじんぶつ
        // 使う key:ExplanationButton.cs 
        internal static void API_FirstPlayLog(
                FirstPlayLogId id,
                Action<AppAPI, JSONNode> success,
                Action<AppAPI, APIError> error
            )
        {
            // The given log id is sent as is, and the raw JSON response goes to success.
            FirstPlayLogAPI api = new FirstPlayLogAPI(SessionModel);
            api.RegisterCallback(success, error);
            api.Send(id);
        }

        // ロビー->冒険->探検開始->「こんにきそう」のチュートリアルが終わったタイミングでリクエストしてるので、「謎1」のチュートリアルの中
        // 使う key: TutorialManager.SendTutorialProgress
        //
        // 350_Regist_TutorialProgress
        // SendTutorialProgress
        internal static void API_TutorialProgress(Action<AppAPI, ImmutableTutorialProgressModel> success, Action<AppAPI, APIError> error)
        {
            TutorialProgressAPI api = new TutorialProgressAPI(SessionModel);
            api.RegisterCallback(success, error);
            // Only the INTRODUCE_CAMPAIGN bit is sent, with the value "1"; this method cannot
            // report any other tutorial step.
            api.Send(TutorialStatusBit.INTRODUCE_CAMPAIGN, "1");
        }

        #endregion

    }

    /// <summary>
    /// Only public fields, with no behaviour; nothing in this file reads or writes them.
    /// </summary>
    public class TransitionTemporary
    {
        public string _pvpType;
        public double _battleStartTime = 0;
        public double _penaltyEndTime = 0;
        public double _penaltyTime = 0;
        public ulong _opponentId = 0;
        public bool _isOpponentNPC = false;
        public bool _penalty = false;

        /// <summary>
        /// Holds a coroutine enumerator and is null until assigned.
        /// </summary>
        public IEnumerator _pvpCampaingTask;
    }
}
