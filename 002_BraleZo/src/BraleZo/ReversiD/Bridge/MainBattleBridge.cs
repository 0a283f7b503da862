/*
 * Static entry point between the battle scene and the rest of the app. It prepares battle state
 * before a quest, PvP, first-play or how-to-battle battle by filling the shared BattleInitialInfo
 * slot, the DeckRegistry singleton and PvP.Instance. It then wraps the start, progress, register
 * and log server calls as coroutines that yield once per frame until a callback clears a local
 * flag. It turns server result models into Reward lists and dialog sequences, reads cup and
 * colosseum results back from PvP.Instance JSON, and holds small view, tooltip, tutorial and
 * device-setting helpers. State is kept in static fields that ClearAll resets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Campaign;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Logger;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Meta;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.PvPs;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using SimpleJSON;
using UnityEngine;
using BraleZo.ReversiD.AssetBundles;
using Stage = pumpkin.display.Stage;

namespace BraleZo.ReversiD.Bridge
{
    /// <summary>
    /// バトル周りのユーティリティ・パスとして利用します
    /// </summary>
    public static class MainBattleBridge
    {
        public static readonly int POSITIVE_INDEX = 1000;
        public static readonly int NEGATIVE_INDEX = 2000;
        /// <summary>
        /// One-slot handoff for the battle being prepared. The SetBattleInfo overloads,
        /// SetFirstPlayInfo and the SetHowToBattle callback each replace it, and ClearTempBattleEnv
        /// returns it once and leaves null, so a second read gets null.
        /// </summary>
        private static BattleInitialInfo Temp_BattleEnv;

        /// <summary>
        /// Opponent for the current PvP battle. SetBattleInfo (PvP), SetPvPOpponent and
        /// GetOpponentInfo write it, ClearAll resets it, and GetOpponentInfo and
        /// CreatePvPResultView read it.
        /// </summary>
        public static ImmutablePvPBattleOpponentModel PvPOpponent
        {
            get;
            private set;
        }
        /// <summary>
        /// Routine to run after a quest battle. It is set to an unlock routine or an empty one by
        /// the quest SetBattleInfo, and to null by every other setup path and by
        /// DisposeArcievementTask.
        /// </summary>
        public static IEnumerator ArcievementTask
        {
            get;
            private set;
        }
        /// <summary>
        /// Returns the prepared environment and empties the slot in one step, so whoever calls it
        /// owns the instance and a stale environment is never reused by the next battle.
        /// </summary>
        public static BattleInitialInfo ClearTempBattleEnv()
        {
            var env = Temp_BattleEnv;
            Temp_BattleEnv = null;
            return env;
        }

        /// <summary>
        /// Resets every static field in this class. A running tooltip auto-hide routine is stopped
        /// and the tooltip destroyed before the references are dropped, so no timer later acts on a
        /// cleared plate.
        /// </summary>
        public static void ClearAll()
        {
            PvPOpponent = null;
            ArcievementTask = null;
            Temp_BattleEnv = null;
            _pvpStartApi = null;
            if (namePlateAutoHide != null) namePlateAutoHide.Stop();
            namePlateAutoHide = null;
            if (mNamePlate_mc != null) mNamePlate_mc.Destroy();
            mNamePlate_mc = null;
        }

        /// <summary>
        /// Prepares a quest battle. The game mode is set first, then the server model is converted
        /// to the environment, the achievement routine is chosen, and the deck registry is emptied
        /// and refilled with the player's waves and helper card.
        /// </summary>
        public static void SetBattleInfo(ImmutableBattleModel battle)
        {
            // ゲームモード
            ApplicationSettings.GameMode = GameMode.QUEST;

            Temp_BattleEnv = ModelConvertor.ConvertBattleModel(battle);

            // AreaID is copied into a local so the achievement closure still has it after
            // ClearTempBattleEnv has set the slot to null.
            var areaID = Temp_BattleEnv.AreaID;
            ArcievementTask =
                !battle.RequiredUnlockAreaAchievementIfAreaCleared ? Routine2.Empty() : Routine2.Func(() => { GooglePlayService.UnlockAreaAchievement(areaID); });
            UnityEngine.Debug.Log(
                string.Format("[Battle] AreaAchievement:{0} areaId:{1}", battle.RequiredUnlockAreaAchievementIfAreaCleared, Temp_BattleEnv.AreaID));
            // Marks the helper card so the deck registry and the battle treat it as a helper and
            // not as one of the player's own cards.
            Temp_BattleEnv.HelperCard.IsHelper = true;

            // Destroying the registry first ensures decks from an earlier battle cannot stay mixed
            // in with the ones registered here.
            DeckRegistry.Instance.Destroy();
            DeckRegistry.Instance.RegisterPlayersDecks(
                Temp_BattleEnv.WavesWithExtra,
                ModelConvertor.ConvertDeckModel(battle.SelectedDeck),
                true,
                Temp_BattleEnv.HelperCard);

            UnityEngine.Debug.Log("[Battle]\n" + Temp_BattleEnv);
        }
        public static void DisposeArcievementTask()
        {
            ArcievementTask = null;
        }


        /// <summary>
        /// Prepares a PvP battle. It sets PvP mode, initializes PvP.Instance with both players'
        /// data, builds a fresh environment from the opponent and area, and registers one player
        /// deck and the opponent decks from PvP.Instance. readyInfo must be non-null when pvpType
        /// is BW, because its term start time is read without a null check.
        /// </summary>
        public static void SetBattleInfo(
            PvPPlayConnection play,
            ICardDeck playersDeck, ICardDeck opponentDeck,
            string playerID, string playerName,
            bool isHost,
            string boardID, double matchingTimeSeconds,
            ImmutablePvPBattleOpponentModel opponent,
            BattleAreaModel battleAreaModel,
            PvPReadyType pvpType = PvPReadyType.UNKNOWN,
            IPvPReadyInfoModel readyInfo = null)
        {
            // ゲームモード
            ApplicationSettings.GameMode = GameMode.PVP;
            ArcievementTask = null;

            var pvp = PvP.Instance;
            int battleTerm = 0;
            if (pvpType == PvPReadyType.BW)
            {
                // Battle term is a one-based day count since the term start. Example: 2.5 days
                // after the start gives Floor(2.5) + 1 = 3; 0.3 days gives 1. For every type other
                // than BW it stays 0.
                var nowTime = DateTimeUtils.FromUnixTime(APIClock.Instance.Now);
                var termStart = DateTimeUtils.FromUnixTime(readyInfo.BattleTermFromTime);
                var _termTerm = nowTime - termStart;
                battleTerm = (int)Math.Floor(_termTerm.TotalDays) + 1;
            }

            pvp.Initialize(isHost, play,
                playerID, opponent.UserId.ToString(),
                playerName, opponent.Username,
                UserManager.Instance.User.ClassMatch.ClassId.ToString(),
                opponent.ClassMatchClassId.ToString(),
                ModelConvertor.ConvertDeckModel(playersDeck),
                ModelConvertor.ConvertDeckModel(opponentDeck),
                pvpType,
                matchingTimeSeconds,
                opponent.IsNPC,
                opponent.NPCDeckToken,
                battleAreaModel != null ? battleAreaModel.Id : null,
                readyInfo != null ? readyInfo.BonusList : null,
                false,
                playersDeck.TrialDeckId,
                opponentDeck.TrialDeckId,
                readyInfo != null ? readyInfo.TargetSeason : null,
                readyInfo != null ? readyInfo.TargetDate : null,
                UserManager.Instance.User.ClassMatch.LastClassRankId,
                opponent.LastClassRankId,
                readyInfo == null || readyInfo.TargetBattleArea == null ? 0 : readyInfo.TargetBattleArea.Num,
                battleTerm
            );


            // With no area model or an empty area name, Initialize is called without a name;
            // otherwise the area name is passed.
            Temp_BattleEnv = new BattleInitialInfo();
            var areaName = battleAreaModel != null ? battleAreaModel.Name : null;
            if (string.IsNullOrEmpty(areaName))
                Temp_BattleEnv.Initialize(CreateHelperAsOpponent(opponent));
            else
                Temp_BattleEnv.Initialize(CreateHelperAsOpponent(opponent), areaName);

            // A missing or empty MapTypeId falls back to a random stage asset, while the board id
            // from matching is always used.
            var stageID = battleAreaModel != null ? battleAreaModel.MapTypeId : null;
            Temp_BattleEnv.RegisterBoardInfo(!string.IsNullOrEmpty(stageID) ? stageID : BattleInitialInfo.RandomStageAssetId(), boardID);

            if (battleAreaModel != null)
            {
                Temp_BattleEnv.SetBattleBGM(battleAreaModel.BattleBgm, battleAreaModel.WinBgm, battleAreaModel.LoseBgm,
                    battleAreaModel.StageSelectClick);
            }

            // Decks come from PvP.Instance after Initialize so the registry holds the converted
            // models it built, with the player's deck at index 1.
            DeckRegistry.Instance.Destroy();
            DeckRegistry.Instance.RegisterPlayersDecks(1, PvP.Instance.PlayersDeck, true, null);
            DeckRegistry.Instance.RegisterEnemyDecks(PvP.Instance.OpponentsDeck, true);

            // 後で使用するので保存しておく
            PvPOpponent = opponent;
        }

        /// <summary>
        /// Builds a Helper from the opponent so the PvP opponent can appear in the helper slot of
        /// the environment. A null opponent gives a Helper with default values.
        /// </summary>
        public static Helper CreateHelperAsOpponent(ImmutablePvPBattleOpponentModel opponent)
        {
            var helper = new Helper();
            if (opponent != null)
            {
                helper.Name = opponent.Username;
                helper.ID = opponent.UserId;
                helper.WonCount = opponent.BattleWonCount;
                helper.Rank = opponent.Rank;
                helper.HelperCard = opponent.LeaderCard;
            }
            return helper;
        }

        /// <summary>
        /// Stores the opponent for later lookup and clears any pending achievement routine, since
        /// PvP battles never run one.
        /// </summary>
        public static void SetPvPOpponent(ImmutablePvPBattleOpponentModel data)
        {
            ArcievementTask = null;
            PvPOpponent = data;
        }

        /// <summary>
        /// Prepares the first-play battle from fixed scenario data: stage 1 in the hell environment
        /// against the demon tribe, a scripted player deck and enemy deck, scenario dialogue and
        /// the "hell2" board. No server call is made.
        /// </summary>
        public static void SetFirstPlayInfo()
        {
            ArcievementTask = null;
            Temp_BattleEnv = new BattleInitialInfo();
            Temp_BattleEnv.Initialize(null, 1,
                Env.HELL, Tribe.DEMON,
                string.Empty, string.Empty,
                string.Empty, 1, 1, null);

            // ステージ1-1のデッキ
            DeckRegistry.Instance.RegisterPlayersDecks(1, BattleScenario.BuildFirstPlayDeck(), false, null);
            DeckRegistry.Instance.RegisterEnemyDecks(BattleScenario.BuildEnemyDeck(), false);

            Temp_BattleEnv.RegisterBossSerif(BattleScenario.OPENING_SERIF, BattleScenario.ENDING_SERIF, null);
            Temp_BattleEnv.RegisterBoardInfo("hell2", "1");
        }

        /// <summary>
        /// Wraps the caller's callback so the alert destroys itself right after the callback
        /// returns, whatever button index was pressed.
        /// </summary>
        public static AbstractAlert ImageLinkAlert(string title, string body, string bannerURL, string linkURL, string btnLabel,
            string closeBtnLabel, Action<IAlert, int> callback)
        {
            var alert = new ImageLinkAlert(title, body, bannerURL, linkURL, btnLabel, (sender, index) =>
            {
                callback(sender, index);
                ((ImageLinkAlert) sender).Destroy();
            }, closeBtnLabel);
            return alert;
        }

        /// <summary>
        /// Sets up the how-to-battle tutorial. The first area and its first stage from the
        /// first-play list fill a new environment, and the given deck is registered as deck 2.
        /// callback runs only after the list arrives.
        /// </summary>
        public static void SetHowToBattle(ICardDeck deck, System.Action callback)
        {
            // ゲームモードをチュートリアルに設定
            ApplicationSettings.GameMode = GameMode.HOW_TO_BATTLE;
            ArcievementTask = null;

            var api = new FirstPlayListAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, battleList) =>
            {
                // Only index 0 of the list and of that area is used, so the list must hold at
                // least one area with one stage.
                var battleArea = battleList[0];
                var battleStage = battleArea[0];

                Temp_BattleEnv = new BattleInitialInfo();
                Temp_BattleEnv.Initialize(
                    null,
                    battleArea.No,
                    Env.HEAVEN,
                    Tribe.GOD,
                    battleArea.Name,
                    battleStage.Id,
                    battleStage.Name,
                    2, 2, null
                    );
                DeckRegistry.Instance.Destroy();
                DeckRegistry.Instance.RegisterPlayersDecks(2, ModelConvertor.ConvertDeckModel(deck), false, null);

                if (callback != null) callback();
            }, (sender, error) =>
            {
                Debug.Log(error);
                // The alert's retry asks for the list again, so callback still runs once it comes.
                Main.MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, error, (alert, i) => { SetHowToBattle(deck, callback); }, "リトライ");
            });
            api.Send();
        }

        /// <summary>
        /// battleEnv.StageIDに対して必要な敵のデッキを作成するAPIを呼び出した後、デッキを作ります(エクストラデッキを含む)
        /// </summary>
        public static void BuildDeck(BattleInitialInfo battleEnv, int battleId, bool isPlayer, bool isInitialBuild,
            Action<ImmutableDeckModel> callback)
        {
            // For the player, the deck comes from the registry at once. In how-to-battle mode the
            // first build also rewrites decks 1 and 2 into the scripted tutorial layouts before
            // the lookup.
            if (isPlayer)
            {
                // チュートリアルのプレイヤーの初期デッキ設定
                try
                {
                    if (ApplicationSettings.IsGameModeHowToBattle)
                    {
                        if (isInitialBuild)
                        {
                            var playersDeck1 = DeckRegistry.Instance.GetDeck(PlayerType.PLAYER, 1);
                            BattleScenario.SetUpHowToBattleSituation_PlayersDeck(playersDeck1, 1);

                            var playersDeck2 = DeckRegistry.Instance.GetDeck(PlayerType.PLAYER, 2);
                            BattleScenario.SetUpHowToBattleSituation_PlayersDeck(playersDeck2, 2);
                        }
                    } 
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    // The original exception is only logged; callers see a generic exception with
                    // the Japanese message in its place.
                    throw new Exception("不正なプレイヤーの初期デッキ");
                }

                var deckModel = DeckRegistry.Instance.GetDeck(PlayerType.PLAYER, battleId);
                callback(deckModel);
            }
            else
            {
                // For the enemy, the callback may run later, after a server call, so callers must
                // not assume it has run when BuildDeck returns.
                API_EnemyDeckAPI(battleId, battleEnv, callback);
            }
        }

        /// <summary>
        /// Uses enemy decks already in the registry when present, as PvP and first-play setup
        /// register them in advance. Otherwise it asks the server for the stage's enemy deck, then
        /// fills the board, extra info, boss dialogue and enemy decks into battleEnv and the
        /// registry before returning the deck for battleId.
        /// </summary>
        private static void API_EnemyDeckAPI(int battleId, BattleInitialInfo battleEnv, System.Action<ImmutableDeckModel> callback)
        {
            if (DeckRegistry.Instance.HasEnemyDecks)
            {
                var deckModel = DeckRegistry.Instance.GetDeck(PlayerType.OPPONENT, battleId);
                callback(deckModel);
            }
            else
            {
                APIProxy.API_EnemyDeckAPI(battleEnv.StageID, (sender, json) =>
                {
                    var board = json["enemy_deck"];
                    battleEnv.RegisterBoardInfo(board);
                    battleEnv.RegisterExtraInfo(json["extra"]);

                    var speech = json["speech"];
                    // The before, after and extra_after dialogue arrays are read by fixed keys, so
                    // the speech node must hold all three.
                    battleEnv.RegisterBossSerif(
                        speech["before"]["serifs"].AsArray,
                        speech["after"]["serifs"].AsArray,
                        speech["extra_after"]["serifs"].AsArray);

                    DeckRegistry.Instance.RegisterEnemyDecks(board);

                    // チュートリアルの敵の初期デッキ設定
                    try
                    {
                        // The tutorial rewrite happens after RegisterEnemyDecks so that decks 1
                        // and 2 exist when they are fetched and changed.
                        if (ApplicationSettings.IsGameModeHowToBattle)
                        {
                            var playersDeck1 = DeckRegistry.Instance.GetDeck(PlayerType.OPPONENT, 1);
                            BattleScenario.SetUpHowToBattleSituation_EnemysDeck(playersDeck1, 1);

                            var playersDeck2 = DeckRegistry.Instance.GetDeck(PlayerType.OPPONENT, 2);
                            BattleScenario.SetUpHowToBattleSituation_EnemysDeck(playersDeck2, 2);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        throw new Exception("不正な敵の初期デッキ");
                    }

                    var deckModel = DeckRegistry.Instance.GetDeck(PlayerType.OPPONENT, battleId);
                    callback(deckModel);
                });
            }
        }

        /// <summary>
        /// Coroutine around the quest start call. The flag is cleared only by the last callback
        /// passed to API_BattleStart, so the coroutine ends once that call completes. On success
        /// the battle number and start data go into gm, and on failure the status is stored on
        /// gm.Battle before error runs.
        /// </summary>
        public static IEnumerator CallBattleStartAPI(GameMaster gm, Action success, Action<APIError> error)
        {
            var battleId = gm.Battle.BattleID;
            var battleEnv = gm.BattleEnv;

            bool wait_battleStart = true;
            APIProxy.API_BattleStart(
                battleEnv.StageID,
                !battleEnv.HasHelper ? null : battleEnv.HelperToken,
                DeckRegistry.Instance.GetDeck(PlayerType.PLAYER, battleId),
                battleEnv.BonusList,
                (sender, startModel) =>
                {
                    RegisterBattleModel(startModel, gm);
                    success();
                },
                (sender, e) =>
                {
                    gm.Battle.BattleAPIStatus = e.Status;
                    error(e);
                },
                () => wait_battleStart = false);
            while (wait_battleStart) yield return null;
        }

        /// <summary>
        /// Handle of the PvP start request still in flight, kept so AbortPvPStartAPI can cancel it.
        /// Each callback and the end of the coroutine set it back to null.
        /// </summary>
        static AppAPI _pvpStartApi;
        public static void AbortPvPStartAPI()
        {
            if (_pvpStartApi == null) return;
            _pvpStartApi.Abort();
            _pvpStartApi = null;
        }

        /// <summary>
        /// Coroutine around the PvP start call. Board id, room id and opponent id are parsed with
        /// int.Parse; an empty room id is sent as 0. The success callback stores the battle number,
        /// the cup and black/white team info and the stamp set, and success runs after the wait
        /// only when no error was reported.
        /// </summary>
        public static IEnumerator CallPvPStartAPI(GameMaster gm, Action success, Action<string> error)
        {
            bool wait_pvpStart = true;
            bool isError = false;
            var pvp = PvP.Instance;
            try
            {
                _pvpStartApi = APIProxy.API_PvPStart(pvp.PvPTypeDetail,
                    int.Parse(gm.BattleEnv.GetEnv(1).BoardId),
                    !string.IsNullOrEmpty(pvp.PlayServer.RoomId) ? int.Parse(pvp.PlayServer.RoomId) : 0,
                    int.Parse(pvp.OpponentID),
                    pvp.MatchingTimeSeconds,
                    pvp.PlayersDeck,
                    pvp.PvPEventBattleId,
                    (sender, startModel) =>
                    {
                        RegisterBattleModel(startModel.BattleNo, gm);
                        wait_pvpStart = false;
                        _pvpStartApi = null;
                        pvp.SetCupBattleInfo(startModel.OwnerContinuousWinCount, startModel.OpponentContinuousWinCount, startModel.OwnerRanking, startModel.OpponentRanking);
                        pvp.SetBWBattleInfo(startModel.BWOwnerTeam, startModel.BWOpponentTeam, startModel.BlackTeamName, startModel.WhiteTeamName);
                        gm.BattleEnv.SetAvailableStamp(startModel.StampNode, true);
                    },
                    (sender, apierror) =>
                    {
                        Debug.Log(apierror);
                        isError = true;
                        _pvpStartApi = null;
                        if (error != null)
                        {
                            // 問題発生時の処理
                            string message =
                                apierror.Status == APIStatus.ERRORS_PVPBATTLE_COLOSSEUMSHORTCLASS ||
                                apierror.Status == APIStatus.ERRORS_PVPBATTLE_COLOSSEUMOUTOFSCHEDULE ||
                                apierror.Status == APIStatus.ERRORS_PVPBATTLE_REACHLIMITBATTLECNT
                                    ? apierror.Message
                                    : string.Empty;
                            message = apierror.Message;
                            gm.Battle.BattleAPIStatus = apierror.Status;
                            error(message);
                        }
                    }
                );
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

            while (wait_pvpStart)
                yield return null;

            if ((success != null) && !isError)
                success();
            _pvpStartApi = null;
        }

        /// <summary>
        /// Adapts the PvP check call to parameterless callbacks; either one may be null and is then
        /// skipped.
        /// </summary>
        public static void CallPvPCheckAPI(string pvpBattleNo, Action success, Action error)
        {
            APIProxy.CallPvPCheckAPI(pvpBattleNo,
                (api, m) =>
                {
                    if (success != null)
                        success();
                },
                (api, err) =>
                {
                    if (error != null)
                        error();
                });
        }
    
        /// <summary>
        /// Coroutine around the quest progress call, repeated until it succeeds or fails with a
        /// status that cannot be retried. In PvP mode it ends at once and neither callback runs.
        /// </summary>
        public static IEnumerator CallBattleProgressAPI(BattleInitialInfo battleEnv, Battle battle, IDeck playersDeck,
            ReversalCountModel reversalCountModel, BattleKPIDTO battleKPIDTO,
            Action<List<Reward>, List<MutableCardModel>, ExtraBattleNotification> success, Action error)
        {
            if (ApplicationSettings.IsGameModePvP)
                yield break;

            bool reqRetry = false;
            while (true)
            {
                bool wait_battleProgress = true;
                reqRetry = false;
                APIProxy.API_BattleProgress(battle, reversalCountModel.Count, battleKPIDTO,
                    (sender, progressModel) =>
                    {
                        if (success != null)
                        {
                            // A null card list becomes an empty one, and each card is wrapped in a
                            // MutableCardModel so the caller gets models it can change.
                            var cards = progressModel.RewardTotal.Cards ?? new List<ImmutableCardModel>();
                            var mirrored = cards.Select(c => new MutableCardModel(c)).ToList();
                            success(ConverReward(progressModel.RewardTotal), mirrored, progressModel.ExtraBattle);
                        }
                        wait_battleProgress = false;
                    },
                    (sender, err) =>
                    {
                        Debug.LogError(string.Format("api/progress failed. \n{0}", err));
                        wait_battleProgress = false;

                        // 一定エラー以外中断しないように指定する
                        reqRetry =
                                   err.Status != APIStatus.ERRORS_BATTLENO_INVALIDFORMAT &&
                                   err.Status != APIStatus.ERRORS_REGISTPROGRESS_NOSUCHSTATUS &&
                                   err.Status != APIStatus.ERRORS_USEITEM_INVALIDCOUNT &&
                                   err.Status != APIStatus.ERRORS_USEITEM_NOSUCHITEM &&
                                   err.Status != APIStatus.ERRORS_USEITEM_NOUSABLEITEM &&
                                   err.Status != APIStatus.ERRORS_USEITEM_SHORTCOUNT;

                        // リトライしない場合
                        if (!reqRetry)
                        {
                            // Setting the flag back to true keeps the coroutine waiting, so from
                            // here the caller learns of the failure only through error, run when
                            // the dialog is closed.
                            wait_battleProgress = true;
                            CreateCommonDialog(err.Message, (alert, i) =>
                            {
                                if (error != null)
                                    error();
                            }, "閉じる");
                        }
                    });
                while (wait_battleProgress)
                    yield return null;

                // リトライが無効になったので抜ける
                if (!reqRetry)
                    break;

                // 待つ
                DateTime now = DateTime.Now;
                DateTime nex = now.AddSeconds(3);
                while (DateTime.Now < nex)
                    yield return null;
            }
        }

        /// <summary>
        /// Same retry pattern as the progress call, for the battle register request: success ends
        /// the loop, non-retryable statuses show a dialog and leave the coroutine waiting, and
        /// every other failure retries after three seconds.
        /// </summary>
        public static IEnumerator CallBattleRegistAPI(Battle battle, BattleKPIDTO battleKPIDTO,
            Action<ImmutableBattleResultModel> success, Action error)
        {
            bool reqRetry = false;
            while (true)
            {
                bool wait_battleRegist = true;
                reqRetry = false;
                APIProxy.API_BattleRegist(battle, battleKPIDTO,
                    (sender, bResultModel) =>
                    {
                        wait_battleRegist = false;
                        if (success != null)
                        {
                            success(bResultModel);
                        }
                    },
                    (sender, err) =>
                    {
                        Debug.LogError(string.Format("api/regist failed.\n{0}", err));
                        wait_battleRegist = false;

                        // リトライ不可能なエラーを除外
                        reqRetry = err.Status != APIStatus.ERRORS_BATTLENO_INVALIDFORMAT &&
                                   err.Status != APIStatus.ERRORS_BATTLENO_NOTMATCHLASTPLAY &&
                                   err.Status != APIStatus.ERRORS_MEMBER_NOUSER &&
                                   err.Status != APIStatus.ERRORS_CARD_NOCARD &&
                                   err.Status != APIStatus.ERRORS_CARDBOX_INVALIDCARDLEVEL &&
                                   err.Status != APIStatus.ERRORS_EVOITEM_NOEVOITEM &&
                                   err.Status != APIStatus.ERRORS_REGIST_NOSUCHSTATUS;


                        // リトライしない場合
                        if (!reqRetry)
                        {
                            wait_battleRegist = true;
                            CreateCommonDialog(err.Message, (alert, i) => { if (error != null) error(); }, "閉じる");
                        }
                    });
                while (wait_battleRegist)
                    yield return null;

                // リトライが無効になったので抜ける
                if (!reqRetry)
                    break;

                // 待つ
                DateTime now = DateTime.Now;
                DateTime nex = now.AddSeconds(3);
                while (DateTime.Now < nex)
                    yield return null;
            }
        }

        // コールバック用のデリゲートを広義に適合させるためにエイリアスする
        public delegate void CallBackRegist(IEnumerator enumerator, Penalty penalty, BattleResult result, bool isFriend, RewardRegistry rewardRegistry); 

        /// <summary>
        /// Coroutine around the PvP register call. A null deck sends 0 HP, negative HP is sent as
        /// 0, and a null reversal model sends a count of 0. finallyCallback runs after either
        /// outcome, and the wait ends only after it.
        /// </summary>
        public static IEnumerator CallPvPRegistAPI(string battleNo, BattleResult result, bool useAuto, IDeck playersDeck, IDeck opponentDeck, ReversalCountModel reversalCountModel, BattleKPIDTO battleKPIDTO, bool isNPCPenalty, Action<string> error, CallBackRegist success, Action finallyCallback)
        {
            int playersHp = playersDeck != null ? playersDeck.CurrentHP : 0;
            int opponentsHp = opponentDeck != null ? opponentDeck.CurrentHP : 0;
            int reversalCount = reversalCountModel != null ? reversalCountModel.Count : 0;
            bool wait_pvpRegist = true;
            APIProxy.API_PvPRegist(battleNo, result, useAuto, Mathf.Max(playersHp, 0), Mathf.Max(opponentsHp, 0), reversalCount, isNPCPenalty, battleKPIDTO,
                (sender, bResultModel) =>
                {
                    // Exceptions from reward conversion or from the success callback are caught
                    // and reported through error, so finallyCallback and the end of the wait still
                    // happen.
                    try
                    {
                        if (bResultModel.Penalty == null)
                            RegisterPvPRewards(bResultModel, result, success);
                        else
                            success(null, bResultModel.Penalty, result, bResultModel.IsFriend, null);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        if (error != null) error(e.Message);
                    }

                    if (finallyCallback != null) finallyCallback();
                    wait_pvpRegist = false;
                },
                (sender, e) =>
                {
                    Debug.LogError(e);
                    if (error != null)
                        error(e.Message);
                    if (finallyCallback != null)
                        finallyCallback();

                    wait_pvpRegist = false;
                });
            while (wait_pvpRegist)
                yield return null;
        }

        /// <summary>
        /// Thin pass-through to the recovery call for an interrupted PvP battle between the two
        /// users.
        /// </summary>
        public static void CallPvPRecovery(string owner_user_id, string opponent_user_id, Action<ImmutablePvPBattleStartModel> callback_success, Action<APIError> callback_error)
        {
            APIProxy.CallPvPRecovery(owner_user_id, opponent_user_id, callback_success, callback_error);
        }

        /// <summary>
        /// Copies the class match, colosseum, cup and black/white results into PvP.Instance and
        /// stops its heartbeat before handing rewards on. Later helpers such as EventWinCount and
        /// HasReward read these fields, so they rely on this running first.
        /// </summary>
        public static void RegisterPvPRewards(ImmutableBattleResultModel bResultModel, BattleResult result, CallBackRegist success)
        {
            Debug.Log(string.Format("[PvP] PvPリワード登録: {0}->{1}", bResultModel.ClassMatch_Before, bResultModel.ClassMatch_After));
            PvP.Instance.SetClassMatch(bResultModel.ClassMatch, result);
            PvP.Instance.Colosseum = bResultModel.Colosseum.ToString();
            PvP.Instance.Cup = bResultModel.Cup.ToString();
            PvP.Instance.BW = bResultModel.BW.ToString();
            PvP.Instance.StopHeartBeat();

            // キャンペーン表示を左右
            var hako = Routine2.Serial(ShowPvPReward(bResultModel.Campaign));

            // 基底クラスに適合させる
            success(hako, null, result, bResultModel.IsFriend, ConvertRewardModel(bResultModel));
        }

        /// <summary>
        /// Coroutine that sends a first-play log step. With require false, or for an invalid-step
        /// status, any result ends it. With require true, other failures show a retry dialog and
        /// closing it sends the log again, so the coroutine ends only after a success or one of
        /// those cases.
        /// </summary>
        public static IEnumerator CallFirstPlayLogAPI(FirstPlayLogId id, bool require = false)
        {
            bool waiting = true;
            while (waiting)
            {
                var innerWaiting = true;
                API_FirstPlayLog(id, node =>
                {
                    waiting = false;
                    innerWaiting = false;
                    // エラー時UniSWFのボタンの無効化が切れていないようなので対処
                    UniSWFUtils.StopInteraction();
                }, err =>
                {
                    if (require && err.Status != APIStatus.ERRORS_FIRSTPLAY_INVALIDSTEP)
                    {
                        // フォールバック処理
                        UniSWFUtils.StartInteraction();
                        CreateAPIErrorDialog(err, (alert, i) => { innerWaiting = false; });
                    }
                    else
                    {
                        waiting = false;
                        innerWaiting = false;
                    }
                });
                while (innerWaiting)
                    yield return null;

                // One more frame between attempts, so a retry is not sent in the same frame the
                // previous dialog closed.
                yield return null;
            }
        }

        /// <summary>
        /// Drops the sender argument so the coroutine above can use single-argument callbacks.
        /// </summary>
        private static void API_FirstPlayLog(FirstPlayLogId id, System.Action<SimpleJSON.JSONNode> success,
            Action<APIError> error)
        {
            APIProxy.API_FirstPlayLog(id,
                (sender, node) => { success(node); },
                (sender, err) => { error(err); }
            );
        }

        /// <summary>
        /// Turns the records into JSON on a worker thread and sends them from a coroutine once the
        /// thread is done. Records without a start entry are not sent.
        /// </summary>
        public static void SendBattleRecords(BattleRecords battleRecords)
        {
            // 記録すべき情報がないので送信しない
            if (battleRecords.Start == null) return;

            BattleRecordSendWorker worker = new BattleRecordSendWorker(battleRecords);
            Thread thread = new Thread(new ThreadStart(worker.DoWork));
            thread.Start();

            // スレッドの終端処理とAPIコールを行う
            UnityUtils.StartCoroutine(Routine2.Serial(WaitWorker(worker, thread), CallBattleRecordsAPI(worker)));
        }

        /// <summary>
        /// State shared between the worker thread and the coroutine. IsComp and Json are volatile
        /// so the main thread sees the values the worker writes.
        /// </summary>
        class BattleRecordSendWorker
        {
            public volatile bool IsComp = false;

            public volatile string Json;

            public string PvpBattleNo;
            private readonly BattleRecords battleRecords;

            public BattleRecordSendWorker(BattleRecords battleRecords_)
            {
                battleRecords = battleRecords_;
                // The battle number is read in the constructor, on the calling thread, before the
                // worker thread starts.
                PvpBattleNo = battleRecords.Start.BattleNo;
            }

            public void DoWork()
            {
                Json = battleRecords.ToJson();

                IsComp = true;
            }
        }

        /// <summary>
        /// Sends only when the worker produced non-null JSON; the request is fired and its result
        /// is not awaited.
        /// </summary>
        private static IEnumerator CallBattleRecordsAPI(BattleRecordSendWorker worker)
        {
            string json = worker.Json;
            if (json != null)
            {
                PvPBattleGameRecordAPI api = new PvPBattleGameRecordAPI(UserManager.Instance.Session);
                // JSONデータをサーバに送る
                api.Send(worker.PvpBattleNo, json);
            }

            yield return null;
        }

        /// <summary>
        /// The first loop waits until the thread has started or already finished; the second waits
        /// until the JSON is done. Only IsComp decides when the send may go ahead.
        /// </summary>
        private static IEnumerator WaitWorker(BattleRecordSendWorker worker, Thread workerThread)
        {
            // スレッドがまだ生成完了しない時は処理ができないので待つ
            while (!workerThread.IsAlive && !worker.IsComp)
                yield return null;

            // Json生成完了まで待つ
            while (!worker.IsComp)
                yield return null;
        }

        /// <summary>
        /// Coroutine that loads the board definition JSON and builds the board models from it. When
        /// loading fails, an alert is shown, and closing it sets error, which ends the inner wait
        /// and starts the outer loop again, so the load is retried until it succeeds.
        /// </summary>
        public static IEnumerator GetGameBoardDef(DisplayObjectContainer parent)
        {
            while (true)
            {
                bool waiting = true;
                bool error = false;
                BattleBoardJSON.RetrieveJSONIfRequired(errorMessage =>
                {
                    if (errorMessage == null)
                    {
                        // The node is turned back into a string because this path uses the string
                        // overload of InitializeBoardsWithJSON.
                        SimpleJSON.JSONNode node = BattleBoardJSON.JSON;
                        string str = node.ToString();
                        GameBoardModel.InitializeBoardsWithJSON(str);
                        waiting = false;
                    }
                    else
                    {
                        // エラーダイアログを表示する
                        Alert.Create(parent, null, errorMessage,
                            (alert, index) => { error = true; },
                            "閉じる", SE.DIALOG);
                    }
                });

                while (waiting)
                {
                    if (error)
                        break;
                    yield return null;
                }
                if (error)
                    continue;
                break;
            }
        }

        /// <summary>
        /// When the board JSON is already loaded, returns a routine that only builds the boards
        /// from it; otherwise starts the loading routine on the root stage.
        /// </summary>
        public static IEnumerator GetGameBoardDef()
        {
            if (BattleBoardJSON.JSON != null)
                return Routine2.Func(() =>
                {
                    GameBoardModel.InitializeBoardsWithJSON(BattleBoardJSON.JSON);
                });
            return GetGameBoardDef(UniSWFUtils.StageRef);
        }

        /// <summary>
        /// Quest start: records the battle number and first-play, retry and clear-count flags on
        /// the battle, then replaces the environment's music with the server's choice.
        /// </summary>
        private static void RegisterBattleModel(ImmutableBattleStartModel startModel, GameMaster gm)
        {
            gm.Battle.Start(
                startModel.BattleNo,
                startModel.IsFirstPlay,
                startModel.HaveChanceFirstPlayReward,
                startModel.IsRetryEnable,
                startModel.CanClearCount
                );
            gm.BattleEnv.SetBattleBGM(startModel.BattleBgm, startModel.WinBgm, startModel.LoseBgm, startModel.StageSelectClick);
        }

        /// <summary>
        /// PvP start: only the battle number is recorded.
        /// </summary>
        private static void RegisterBattleModel(string pvpBattleNo, GameMaster gm)
        {
            gm.Battle.Start(
                pvpBattleNo
                );
        }

        /// <summary>
        /// Builds the reward registry for the result screen: normal rewards, distributed and
        /// first-play cards as mutable models, first-play rewards and rank-up info. A null
        /// FirstPlayReward gives an empty first-play list and adds no cards.
        /// </summary>
        public static RewardRegistry ConvertRewardModel(ImmutableBattleResultModel resultModel)
        {
            var r1 = ConverReward(resultModel);
            var cards2 = resultModel.DistRewards.Cards ?? new List<ImmutableCardModel>();
            var r2 = ConverReward(resultModel.FirstPlayReward);
            if (resultModel.FirstPlayReward != null)
                cards2.AddRange(resultModel.FirstPlayReward.Cards ?? new List<ImmutableCardModel>());
            var rank = ConvertRankUpInfo(resultModel);

            var m2 = cards2.Select(c => new MutableCardModel(c)).ToList();
            var model = RewardRegistry.Create(r1, m2, r2, rank);
            return model;
        }

        /// <summary>
        /// Converts a reward total into an ordered list: gold first, then one entry per evolution
        /// item gained, then one per card. A null model gives an empty list, and a null card list
        /// adds no cards.
        /// </summary>
        public static List<Reward> ConverReward(ImmutableBattleRewardTotalModel rewardModel)
        {
            if (rewardModel == null)
                return new List<Reward>();

            var list = new List<Reward>();
            list.Add(Reward.Create(RewardType.GOLD, rewardModel.Gold.ToString(), Rarity.UNKNOWN, RarityType.UNKNOWN));
            list.AddRange(CreateEvItemRewards(rewardModel.EvolutionItems));
            var cards_after = new List<ImmutableCardModel>();
            foreach (var c in rewardModel.Cards ?? new List<ImmutableCardModel>())
                cards_after.Add(c);

            list.AddRange(cards_after.Select(item => Reward.Create(RewardType.CARD, item.Id, item.Rarity, item.RarityType, item.IsFirstGet, item.UqId)).ToList());
            return list;
        }

        /// <summary>
        /// Converts a battle result into an ordered list: gold, evolution items, cards, then
        /// experience and paid currency. An empty result gives an empty list with no gold entry.
        /// </summary>
        public static List<Reward> ConverReward(ImmutableBattleResultModel rewardModel)
        {
            var list = new List<Reward>();
            if (rewardModel.IsEmpty)
                return list;

            list.Add(Reward.Create(RewardType.GOLD, rewardModel.Aquired_Gold.ToString(), Rarity.UNKNOWN,
                RarityType.UNKNOWN));
            list.AddRange(CreateEvItemRewards(rewardModel.DistRewards.EvoItems));
            var cards_after = new List<ImmutableCardModel>();
            foreach (var c in rewardModel.DistRewards.Cards)
                cards_after.Add(c);
            
            list.AddRange(cards_after.Select(item => Reward.Create(RewardType.CARD, item.Id, item.Rarity, item.RarityType, item.IsFirstGet, item.UqId)).ToList());
            list.Add(Reward.Create(RewardType.EXP, rewardModel.Aquired_Exp.ToString(), Rarity.UNKNOWN, RarityType.UNKNOWN));
            list.Add(Reward.Create(RewardType.VC, rewardModel.Aquired_VC.ToString(), Rarity.UNKNOWN, RarityType.UNKNOWN));

            return list;
        }
        /// <summary>
        /// Expands each item into one Reward per unit gained. Without RewardCount the item's Count
        /// is used; with it, After minus Before. Example: Before 3 and After 5 give two rewards.
        /// The gained value must not be negative, because Enumerable.Range rejects a negative
        /// count.
        /// </summary>
        private static List<Reward> CreateEvItemRewards(IEnumerable<ImmutableEvolutionItemModel> evItems)
        {
            return evItems.SelectMany((item) =>
            {
                int gained;
                if (item.RewardCount == null)
                {
                    gained = item.Count;
                }
                else
                {
                    var before = item.RewardCount.Before;
                    var after = item.RewardCount.After;
                    gained = after - before;
                }
                return Enumerable.Range(0, gained).Select(i =>
                {
                    var evname = item.Name;
                    Reward award = Reward.Create(RewardType.EVOITEM, item.Id, (Rarity) item.Rarity,
                        RarityType.UNKNOWN, false, evname);
                    return award;
                }).ToList();
            }).ToList();
        }

        /// <summary>
        /// Copies each before/after pair of the result into rank-up info; experience values are
        /// cast to int. An empty result gives the default object described by the existing comment.
        /// </summary>
        private static RankUpInfo ConvertRankUpInfo(ImmutableBattleResultModel registerModel)
        {
            if (registerModel.IsEmpty)
                return new RankUpInfo(); // 全ての値が 0で作られる
            return RankUpInfo.Create(
                 (int)registerModel.Exp.Before,
                 (int)registerModel.Exp.After,
                registerModel.Rank.Before,
                registerModel.Rank.After,
                registerModel.MaxStamina.Before,
                registerModel.MaxStamina.After,
                registerModel.MaxCost.Before, registerModel.MaxCost.After,
                registerModel.MaxFriend.Before,
                registerModel.MaxFriend.After,
                registerModel.MaxBoxSlot.Before,
                registerModel.MaxBoxSlot.After,
                registerModel.MaxRank, registerModel.ExpTable
            );
        }

        /// <summary>
        /// Builds a routine that shows one dialog per campaign entry in order and then disposes the
        /// proxy. A null node or a node without children gives an empty routine, so nothing is
        /// shown and no proxy is created.
        /// </summary>
        internal static IEnumerator ShowPvPReward(SimpleJSON.JSONNode campaign)
        {
            if (campaign == null || campaign.Childs == null)
                return Routine2.Empty();

            var campaignProxy = CampaignProxyFactory.Create(campaign);
            return new IEnumerator[]
            {
                Routine.Serial(
                    campaignProxy.CampaignList.Select(child => PvPRewardDialog(child))
                ),
                Routine2.Func(() =>
                {
                    ProxyDisposer.Dispose(campaignProxy);
                })
            }.Pipe(Routine.Serial);
        }

        /// <summary>
        /// Shows one campaign dialog and waits until it closes. The Lillia check comes first; then
        /// an entry with zero points and no sub text gets a plain alert; then the last entry with
        /// sub text gets a point alert with that text; every other entry gets a point alert with
        /// current and maximum points. Example: zero points with sub text on an entry that is not
        /// last falls into the last branch.
        /// </summary>
        private static IEnumerator PvPRewardDialog(CamaignDataObject campaign)
        {
            // The first yield moves the dialog to the next frame after the previous one closed.
            yield return null;
            var waiting = true;
            if (campaign.IsLilliaCampaign)
            {
                // リリアのUI
                ShowLilliaDialog(campaign.RawJsonNode, () =>
                {
                    waiting = false;
                });
            }
            else if (campaign.CampaignPoint == 0 && string.IsNullOrEmpty(campaign.CampaignSubText))
            {
                Alert.Create(UniSWFUtils.StageRef, campaign.CampaignTitle, campaign.CampaignText, (a, i) => { waiting = false; }, "閉じる", SE.DIALOG);
            }
            else if (campaign.IsLastData && !string.IsNullOrEmpty(campaign.CampaignSubText))
            {
                AlertsFactory.CreatePoint(UniSWFUtils.StageRef, campaign.CampaignTitle, campaign.CampaignText, campaign.CampaignSubText, (a, i) => { waiting = false; });
            }
            else
            {
                AlertsFactory.CreatePoint(UniSWFUtils.StageRef, campaign.CampaignTitle, campaign.CampaignText, campaign.CampaignPoint, campaign.CampaignMaxPoint, (a, i) => { waiting = false; });
            }

            while (waiting)
                yield return null;
        }

        /// <summary>
        /// Chains one dialog per reward in list order; an empty list gives a routine that shows
        /// nothing.
        /// </summary>
        public static IEnumerator ShowClassMatchReward(List<ImmutableRewardModel> classMatchRewards)
        {
            return classMatchRewards.Select(item => ClassMatchRewardDialog(item)).ToArray().Pipe(Routine2.Serial);
        }

        private static IEnumerator ClassMatchRewardDialog(ImmutableRewardModel item)
        {
            yield return null;

            // Known reward types get a fixed title; any other type falls back to the generic class
            // match title.
            var title = item.ClassMatchRewardType == ClassMatchRewardType.MASTER ? "証獲得報酬" :
                item.ClassMatchRewardType == ClassMatchRewardType.STOCK ? "ストック報酬" :
                item.ClassMatchRewardType == ClassMatchRewardType.CLASSUP ? "クラス昇格報酬" : "クラスマッチ報酬";

            bool waiting = true;
            var dialog = new RewardAlert(title, item, (a, i) => { waiting = false; });
            dialog.ShowAt(UniSWFUtils.StageRef, SE.DIALOG);

            while (waiting)
                yield return null;
        }

        /// <summary>
        /// Shows card reward dialogs first, then evolution item dialogs. A missing or empty card
        /// list and a null item list each become an empty routine.
        /// </summary>
        public static IEnumerator ShowClassMatchReward(ImmutableDistRewardsModel rewards)
        {
            var a = (rewards != null && rewards.Cards != null && rewards.Cards.Count > 0
                    ? rewards.Cards.Select(card => ClassMatchRewardDialog(card)).ToArray().Pipe(
                        Routine2.Serial)
                    : Routine2.Empty())
                ;
            var b = (rewards.EvoItems != null ? rewards.EvoItems.Select(item => ClassMatchRewardDialog(item)).ToArray().Pipe(Routine2.Serial) : Routine2.Empty());
            return new[] {a, b}.Pipe(Routine2.Serial);
        }

        private static IEnumerator ClassMatchRewardDialog(ImmutableCardModel card)
        {
            yield return null;
            bool waiting = true;
            var dialog = new RewardAlert("クラスマッチ報酬", card, (a, i) => { waiting = false; });
            dialog.ShowAt(UniSWFUtils.StageRef, SE.DIALOG);

            while (waiting)
                yield return null;
        }

        private static IEnumerator ClassMatchRewardDialog(ImmutableEvolutionItemModel item)
        {
            yield return null;
            bool waiting = true;
            var dialog = new RewardAlert("クラスマッチ報酬", item, (a, i) => { waiting = false; });
            dialog.ShowAt(UniSWFUtils.StageRef, SE.DIALOG);

            while (waiting)
                yield return null;
        }

        /// <summary>
        /// Parses the black/white result and shows its reward in a dialog titled with the match
        /// number, day number and today's win count after this battle. Parsing happens when the
        /// routine first runs, not when it is created.
        /// </summary>
        public static IEnumerator ShowBWMatchReward(SimpleJSON.JSONNode bwNode)
        {
            var model = new ImmutablePvPBWResultModel(bwNode);

            yield return null;
            string title = string.Format("白黒マッチ #{0} {1}日目\n{2}勝報酬",
                PvP.Instance.BWNumber, PvP.Instance.BWDateNumber, model.TodayWinCountAfter);
            bool waiting = true;
            var dialog = new RewardAlert(title, model.Reward, (a, i) => { waiting = false; });
            dialog.ShowAt(UniSWFUtils.StageRef, SE.DIALOG);

            while (waiting)
                yield return null;
        }

        /// <summary>
        /// Shows the Lillia panel with the reward from the raw campaign node; callback is handed to
        /// the panel and runs when it closes.
        /// </summary>
        public static void ShowLilliaDialog(SimpleJSON.JSONNode json, System.Action callback)
        {
            var model = new ImmutableLiliaRewardModel(json);
            var controller = LiliaNavMainPanelViewController.Create(UniSWFUtils.StageRef, callback, 0.1f);
            controller.ShowWhenCompletedStatus(model);
        }

        /// <summary>
        /// Returns the cached opponent at once when one is stored. Otherwise it asks the server and
        /// caches the answer. On failure the cache stays empty, so callback is then called with
        /// null.
        /// </summary>
        public static IEnumerator GetOpponentInfo(ulong opponentID, bool isOpponentNPC, System.Action<ImmutablePvPBattleOpponentModel> callback)
        {
            Debug.Log(string.Format("GetOpponentInfo: {0} {1}", opponentID, PvPOpponent));
            if (PvPOpponent != null)
            {
                callback(PvPOpponent);
                yield break;
            }

            bool waiting = true;
            APIProxy.CallPvPOpponentAPI(opponentID.ToString(), isOpponentNPC,
                (sender, opponent) =>
                {
                    Debug.Log(
                        string.Format("[PvP] 相手の情報を取得: {0}\n{1}", opponentID, opponent)
                        );
                    PvPOpponent = opponent;
                    waiting = false;
                }, (sender, error) =>
                {
                    Debug.LogError(error);
                    waiting = false;
                });

            while (waiting)
                yield return null;

            callback(PvPOpponent);
        }

        /// <summary>
        /// Asks whether to send a friend request to the helper. Negative or close passes false.
        /// Otherwise the stage is locked; an NPC goes straight to the success message with no
        /// server call, while a user gets a server request. Both the success message and the error
        /// alert unlock the stage before their callbacks.
        /// </summary>
        public static void ApplyFriend(bool isNPC, BattleInitialInfo battleInfo, ImmutableCardModel helperCard,
            DisplayObjectContainer container, System.Action<bool> resultCallback)
        {
            // Declared as null first so the button closure can read the alert's selection after
            // construction.
            FriendApplyAlert confirm_mc = null;
            confirm_mc = new FriendApplyAlert(battleInfo.HelperName, battleInfo.HelperWonCount,
                helperCard.Id, helperCard.Tribe, (alert, index) =>
                {
                    if (confirm_mc.IsSelectNegative || confirm_mc.IsSelectClose)
                    {
                        resultCallback(false);
                    }
                    else
                    {
                        ApplicationUtils.LockStage(container.stage, true, true, false);
                        if (isNPC)
                        {
                            ShowBecomeFriendDisplay(container, resultCallback);
                        }
                        else
                        {
                            APIProxy.CallFriendApplyAPI(battleInfo.HelperID,
                                (sender, friend) => { ShowBecomeFriendDisplay(container, resultCallback); },
                                (sender, apiError) =>
                                {
                                    ApplicationUtils.UnlockStage(container.stage);
                                    AlertsFactory.CreateAPIError(container, apiError,
                                        (successAlert, index_2) => { resultCallback(false); }, "閉じる");
                                });
                        }
                    }
                });

            confirm_mc.ShowAt(container, SE.DIALOG);
        }

        /// <summary>
        /// Unlocks the stage and shows the success message; resultCallback gets true when that
        /// message is closed.
        /// </summary>
        private static void ShowBecomeFriendDisplay(DisplayObjectContainer container, System.Action<bool> resultCallback)
        {
            ApplicationUtils.UnlockStage(container.stage);
            Alert.Create(container, null,
                AlertDefinition.EnumToMessage(AlertDefinition.Message.FRIEND_APPLY_SUCCESS),
                (successAlert, index_2) => { resultCallback(true); }, "閉じる", SE.DIALOG);
        }

        /// <summary>
        /// Uses the continue item through the item controller. The controller is destroyed before
        /// resultCallback runs, so the callback must not touch it.
        /// </summary>
        public static void UseContinueGameItem(DisplayObjectContainer container, System.Action<bool> resultCallback, System.Action progressCallback)
        {
            UseVCItemController controller = null;
            controller = new UseVCItemController(container);
            controller.StartUseItem(null, VCItemId.CONTINUEGAME, isSuccess =>
            {
                controller.Destroy();
                resultCallback(isSuccess);
            }, progressCallback);
        }

        /// <summary>
        /// Shows an alert on the overlay stage that closes by itself, passing 3f to CreateAuto;
        /// callback may be null.
        /// </summary>
        public static void CreatePassDialog(string title, string label, Action<IAlert, int> callback = null)
        {
            var alert = Alert.CreateAuto(Overlay2DCamera.Stage, title, label, 3f, (a, b) =>
            {
                if (callback != null) callback(a, b);
            }, SE.DIALOG);
        }

        /// <summary>
        /// Single-button alert on the overlay stage; the button label defaults to the Japanese
        /// "close", and callback may be null.
        /// </summary>
        public static void CreateCommonDialog(string label, Action<IAlert, int> callback = null, string closeButtonLabel = "閉じる")
        {
            var alert = new Alert(null, label, (a, b) =>
            {
                if (callback != null)
                    callback(a, b);
            }, closeButtonLabel);
            alert.ShowAt(Overlay2DCamera.Stage, SE.DIALOG);
        }

        public static void CreateCommonDialog(string title, string label, string positiveLabel, string negativeLabel, Action<IAlert, int> callback = null)
        {
            var alert = new Alert(title, label, positiveLabel, negativeLabel, (a, b) =>
            {
                if (callback != null) callback(a, b);
            });
            alert.ShowAt(Overlay2DCamera.Stage, SE.DIALOG);
        }

        /// <summary>
        /// Error alert on the overlay stage whose button is labelled "retry"; what a retry does is
        /// up to callback.
        /// </summary>
        public static void CreateAPIErrorDialog(APIError error, Action<IAlert, int> callback)
        {
            AlertsFactory.CreateAPIError(Overlay2DCamera.Stage, error, callback, "リトライ");
        }

        /// <summary>
        /// Creates the shared background and, unless told not to, adds it on the background layer;
        /// with false the caller must add it.
        /// </summary>
        public static DisplayObjectContainer CreateCommonBG(bool addToDisplayList = true)
        {
            var bg = new BackgroundView();
            if (addToDisplayList) UniSWFUtils.AddToDisplayList(bg, layer: Layer.BACKGROUND);
            return bg;
        }

        /// <summary>
        /// Creates a download bar and shows it on the root stage; onCompleteEnd is passed to the
        /// bar.
        /// </summary>
        public static IProgressView CreateLoadingBar(System.Action<IProgressView> onCompleteEnd = null)
        {
            var downloader = new DownloadBarView(onCompleteEnd);
            downloader.ShowAt(UniSWFUtils.StageRef);
            return downloader;
        }

        /// <summary>
        /// Sets the title bar's subtitle, color and icon from the PvP type: class match, event
        /// types (colosseum, cup, black/white) and practice types. Any other type keeps the bar's
        /// defaults apart from the title and hidden back button.
        /// </summary>
        public static DisplayObjectContainer CreateNavigationBar(string text, PvPType type)
        {
            var titleBar = new NavigationBar(null);
            titleBar.Title = text;
            titleBar.HiddenBackButton = true;
            if (type == PvPType.CLASS_MATCH)
            {
                titleBar.SubTitle = "クラスマッチ";
                titleBar.Style = NavigationBarStyle.BLUE;
                titleBar.TitleIcon = NavigationBarTitleIcon.CLASS_MATCH;
            }
            else if (type == PvPType.COLOSSEUM || type == PvPType.CUP || type == PvPType.BW)
            {
                titleBar.SubTitle = "イベント";
                titleBar.Style = NavigationBarStyle.PURPLE;
                titleBar.TitleIcon = NavigationBarTitleIcon.EVENT;
            }
            else if (type == PvPType.VS_FRIEND || type == PvPType.QUICK)
            {
                titleBar.SubTitle = "練習バトル";
                titleBar.Style = NavigationBarStyle.GREEN;
                titleBar.TitleIcon = NavigationBarTitleIcon.PRACTICE;
            }

            return titleBar;
        }

        /// <summary>
        /// Quest title bar; isEvent switches icon, subtitle and color together between the event
        /// and normal quest styles.
        /// </summary>
        public static DisplayObjectContainer CreateQuestNavigationBar(string text, bool isEvent = false)
        {
            var titleBar = new NavigationBar(null);
            titleBar.Title = text;
            titleBar.TitleIcon = isEvent ? NavigationBarTitleIcon.QUEST_EVENT : NavigationBarTitleIcon.QUEST;
            titleBar.HiddenBackButton = true;
            titleBar.SubTitle = isEvent ? "イベント" : "クエスト";
            titleBar.Style = isEvent ? NavigationBarStyle.PURPLE : NavigationBarStyle.ORANGE;
            return titleBar;
        }

        /// <summary>
        /// obj must be an AppDisplayObjectContainer, or the cast throws InvalidCastException.
        /// </summary>
        public static void DestroyAppDisplayObjectContainer(DisplayObjectContainer obj)
        {
            ((AppDisplayObjectContainer)obj).Destroy();
        }

        /// <summary>
        /// Creates the hint view, waits frame by frame for the tips asset bundle, then shows the
        /// text asset in container and hands the view to callback.
        /// </summary>
        public static IEnumerator CreateTipsView(DisplayObjectContainer container, Action<IDestroyable> callback)
        {
            var view = new HintPalletView(HintType.ALL);

            var asset = AssetBundleUtils.LoadTips();

            while (asset.keepWaiting)
                yield return null;

            view.ShowAt(asset.GetAsset<UnityEngine.TextAsset>(), container);

            if (callback != null)
                callback(view);
        }

        /// <summary>
        /// Uses the stored opponent, so PvPOpponent must be set first, for example by SetBattleInfo
        /// or GetOpponentInfo.
        /// </summary>
        public static IDisplay CreatePvPResultView(BattleResult result, RewardRegistry rewardRegistry, bool isRecovering)
        {
            return CreatePvPResultView(MainBattleBridge.PvPOpponent, result, rewardRegistry, isRecovering);
        }

        public static IDisplay CreatePvPResultView(ImmutablePvPBattleOpponentModel opponent, BattleResult result, RewardRegistry rewardRegistry, bool isRecovering = false)
        {
            var opponentView = CreateOpponentPreview(opponent, result);
            var view = ResultView.Create(opponentView, result, rewardRegistry, isRecovering);
            return view;
        }

        /// <summary>
        /// In class match the played battle is counted in the opponent's record. Example: 5 wins
        /// and 10 battles show as 11 battles, and as 6 wins when the player lost. Other types show
        /// the stored counts. Errors are logged and the view is still returned.
        /// </summary>
        private static OpponentPreviewCell CreateOpponentPreview(ImmutablePvPBattleOpponentModel opponent, BattleResult result)
        {
            var opponentView = new OpponentPreviewCell();
            try
            {
                opponentView.Update(opponent, PvP.Instance.PvPType != PvPType.CLASS_MATCH);
                opponentView.UpdateBattleHistory(
                    result == BattleResult.LOSE && PvP.Instance.PvPType == PvPType.CLASS_MATCH ?
                        opponent.BattleWonCount + 1 : opponent.BattleWonCount,
                    PvP.Instance.PvPType == PvPType.CLASS_MATCH ?
                        opponent.BattleCount + 1 : opponent.BattleCount);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            return opponentView;
        }

        public static RewardPlateView CreateRewardPlateView()
        {
            return new RewardPlateView();
        }

        /// <summary>
        /// Loads static data when not yet ready and passes the asset version URL and card asset
        /// list to callback. IsReady is checked again in the response so data that arrived in the
        /// meantime is not registered twice. On failure the error is logged and callback does not
        /// run.
        /// </summary>
        public static IEnumerator GetBattleStaticData(System.Action<string, IEnumerable<SimpleJSON.JSONNode>> callback)
        {
            if (!StaticData.Instance.IsReady)
            {
                bool waitingAPI = true;
                var api = new GetStaticDataAPI();
                api.RegisterCallback((sender, json) =>
                {
                    if (!StaticData.Instance.IsReady)
                        StaticData.Instance.RegisterStaticData(json);
                    callback(StaticData.Instance.AssetBundleVersionURL, json["card_asset_version"].Childs);
                    waitingAPI = false;
                }, (sender, error) => { Debug.LogError(error); waitingAPI = false; });
                api.Send();

                while (waitingAPI)
                    yield return null;
            }
            else
            {
                callback(StaticData.Instance.AssetBundleVersionURL, StaticData.Instance.AllCardsAssetList);
            }
        }

        public static BattleResult QuestResult { get; set; }

        /// <summary>
        /// 対戦復元をする前に、サーバが発行しているpvpBattleNoと同一性チェックする
        /// </summary>
        public static bool ValidatePvP(string pvpBattleNo)
        {
            Debug.Log(string.Format("[Recovery] 復元する前にサーバに保存されているpvpNoと照合する server:{0} history:{1}", UserManager.Instance.User.PvPBattleNo, pvpBattleNo));
            return UserManager.Instance.User.PvPBattleNo == pvpBattleNo;
        }

        /// <summary>
        /// Shows the card detail on the overlay layer. On close the controller is hidden and
        /// destroyed and its container removed before closeCallback runs.
        /// </summary>
        public static void ShowCardDetail(MutableCardModel card, Action closeCallback)
        {
            var container = new pumpkin.display.MovieClip();
            UniSWFUtils.AddToDisplayList(container, layer: Layer.OVERLAY);

            // Declared before construction so the close closure can reach the controller.
            CardDetailViewController controller = null;
            controller = new PosessionCardDetailViewController(container, card, null, true, sender =>
            {
                controller.Disappear(true);
                controller.Destroy();
                controller = null;

                UniSWFUtils.RemoveFromDisplayList(container);

                if (closeCallback != null) closeCallback();
            });
            controller.Appear(true, Content.UNKNOWN);
        }

        /// <summary>
        /// Shows the rarity display for a newly obtained card, with 5000f passed to the view. On
        /// close the view is destroyed and removed, and closeCallback is cleared after its first
        /// call so it runs at most once.
        /// </summary>
        public static void ShowFirstGetRarityDisplay(DisplayObjectContainer container, string cardId, RarityType rarityType, Stage back2DStage,
            CameraLayer frontCameraLayer, CameraLayer backCameraLayer, System.Action closeCallback)
        {
            CharacterRarityView card_mc = null;
            card_mc = new CharacterRarityView(back2DStage, cardId, rarityType, (int)frontCameraLayer, (int)backCameraLayer, () =>
            {
                card_mc.Destroy();
                container.removeChild(card_mc);
                if (closeCallback != null) closeCallback();
                closeCallback = null;
            }, 5000f);
            container.addChild(card_mc);
        }

        public static bool FromIntro { get { return FirstPlayHelper.RequiredIntro; } }

        /// <summary>
        /// This and the overlay helpers below do nothing when no ApplicationMain instance exists;
        /// in that case completion callbacks are never called.
        /// </summary>
        public static void ShowLoading()
        {
            if (ApplicationMain.Instance == null) return;
            ApplicationMain.Instance.ShowLoading();
        }

        public static void HideLoading()
        {
            if (ApplicationMain.Instance == null) return;
            ApplicationMain.Instance.HideLoading();
        }

        public static void FadeInWhiteOverlay(float time, System.Action completeCallback, bool useLoading = false)
        {
            if (ApplicationMain.Instance == null) return;
            ApplicationMain.Instance.FadeInWhiteOverlay(time, completeCallback, useLoading);
        }

        public static void FadeOutWhiteOverlay(float time, System.Action completeCallback)
        {
            if (ApplicationMain.Instance == null) return;
            ApplicationMain.Instance.FadeOutWhiteOverlay(time, completeCallback);
        }


        /// <summary>
        /// Reads the win count after the battle from the stored colosseum or cup JSON; other types
        /// give 0. Counts of 10000 or more are shown as 9999, for example 12000 becomes 9999.
        /// </summary>
        public static int EventWinCount()
        {
            int count;
            if (PvP.Instance.PvPType == PvPType.COLOSSEUM)
            {
                ImmutablePvPColosseumResultModel colosseum =
                    new ImmutablePvPColosseumResultModel(PvP.Instance.Colosseum_JSON);
                count = colosseum.WinCountAfter;
            }
            else if (PvP.Instance.PvPType == PvPType.CUP)
            {
                ImmutablePvPCupResultModel cup = new ImmutablePvPCupResultModel(PvP.Instance.Cup_JSON);
                count = cup.WinCountAfter;
            }
            else
                count = 0;

            if (count >= 10000) count = 9999;
            return count;
        }

        /// <summary>
        /// Reward from the stored colosseum or cup result; every other PvP type gives null.
        /// </summary>
        public static ImmutableRewardModel ChoiceReward()
        {
            ImmutableRewardModel reward;
            if (PvP.Instance.PvPType == PvPType.COLOSSEUM)
            {
                ImmutablePvPColosseumResultModel colosseum =
                    new ImmutablePvPColosseumResultModel(PvP.Instance.Colosseum_JSON);
                reward = colosseum.Reward;
            }
            else if (PvP.Instance.PvPType == PvPType.CUP)
            {
                ImmutablePvPCupResultModel cup = new ImmutablePvPCupResultModel(PvP.Instance.Cup_JSON);
                reward = cup.Reward;
            }
            else
                reward = null;

            return reward;
        }

        /// <summary>
        /// Unlike the helpers around it, this also reads the black/white result. Types other than
        /// colosseum, cup and black/white give false.
        /// </summary>
        public static bool HasReward()
        {
            bool hasReward;
            if (PvP.Instance.PvPType == PvPType.COLOSSEUM)
            {
                ImmutablePvPColosseumResultModel colosseum =
                    new ImmutablePvPColosseumResultModel(PvP.Instance.Colosseum_JSON);
                hasReward = colosseum.HasReward;
            }
            else if (PvP.Instance.PvPType == PvPType.CUP)
            {
                ImmutablePvPCupResultModel cup = new ImmutablePvPCupResultModel(PvP.Instance.Cup_JSON);
                hasReward = cup.HasReward;
            }
            else if (PvP.Instance.PvPType == PvPType.BW)
            {
                ImmutablePvPBWResultModel bw = new ImmutablePvPBWResultModel(PvP.Instance.BW_JSON);
                hasReward = bw.HasReward;
            }
            else
                hasReward = false;

            return hasReward;
        }

        public static bool IsLastEventBattle()
        {
            ImmutablePvPColosseumResultModel colosseum =
                new ImmutablePvPColosseumResultModel(PvP.Instance.Colosseum);
            return colosseum.IsClear;
        }

        /// <summary>
        /// A win reads the win bonus; every other result reads the lose bonus.
        /// </summary>
        public static int CupBattleBonus(BattleResult result)
        {
            int bonus;
            if (result == BattleResult.WIN)
            {
                ImmutablePvPCupResultModel cup = new ImmutablePvPCupResultModel(PvP.Instance.Cup_JSON);
                bonus = cup.BattleWinBonus;
            }
            else
            {
                ImmutablePvPCupResultModel cup = new ImmutablePvPCupResultModel(PvP.Instance.Cup_JSON);
                bonus = cup.BattleLoseBonus;
            }

            return bonus;
        }

        /// <summary>
        /// These cup helpers parse Cup_JSON again on each call, so they reflect the result stored
        /// by RegisterPvPRewards.
        /// </summary>
        public static int ContinuousWinCountBonus()
        {
            ImmutablePvPCupResultModel cup = new ImmutablePvPCupResultModel(PvP.Instance.Cup_JSON);
            return cup.ContinuousWinCountBonus;
        }

        public static int RankDiffCountBonus()
        {
            ImmutablePvPCupResultModel cup = new ImmutablePvPCupResultModel(PvP.Instance.Cup_JSON);
            return cup.RankDiffCountBonus;
        }

        public static int ContinuousWinCount()
        {
            ImmutablePvPCupResultModel cup = new ImmutablePvPCupResultModel(PvP.Instance.Cup_JSON);
            return cup.ContinuousWinCountAfter;
        }

        public static int TotalBonus()
        {
            ImmutablePvPCupResultModel cup = new ImmutablePvPCupResultModel(PvP.Instance.Cup_JSON);
            return cup.TotalBonus;
        }

        public static int OpponentRanking()
        {
            ImmutablePvPCupResultModel cup = new ImmutablePvPCupResultModel(PvP.Instance.Cup_JSON);
            return cup.OpponentRankingBefore;
        }

        public static pumpkin.display.MovieClip CreateClassMatchIcon(string classMatchId)
        {
            return IconFactory.Class(CommonDefinition.ClassIdToEnum(classMatchId));
        }

        public static pumpkin.display.MovieClip CreateCupRankingIcon()
        {
            return IconFactory.CupRanking();
        }

        public static pumpkin.display.MovieClip CreateCupStreakIcon()
        {
            return IconFactory.CupStreak();
        }

        /// <summary>
        /// Picks the screen to go back to after a PvP battle. Friend and quick battles go to the
        /// practice top; types without their own case, black/white among them, go to the battle
        /// top.
        /// </summary>
        public static void SetMainBackDestinationPvP(PvPType ptype)
        {
            switch (ptype)
            {
                case PvPType.VS_FRIEND:
                case PvPType.QUICK:
                    SetBattleToMain(BattleToMain.PRACTICE_TOP);
                    break;

                case PvPType.CLASS_MATCH:
                    SetBattleToMain(BattleToMain.CLASS_MATCH);
                    break;

                case PvPType.COLOSSEUM:
                    SetBattleToMain(BattleToMain.PVP_COLOSSEUM);
                    break;

                case PvPType.CUP:
                    SetBattleToMain(BattleToMain.PVP_CUP);
                    break;

                default:
                    SetBattleToMain(BattleToMain.BATTLE_TOP);
                    break;
            }
        }

        public static void SetBattleToMain(BattleToMain toMain)
        {
            BattleNavigationHelper.ToMain = toMain;
        }

        public static void CallResetBattleJustBefore()
        {
            BattleNavigationHelper.ResetBattleJustBefore();
        }

        /// <summary>
        /// Restarts the app on the PvP battle tab, wrapped in a serial routine so callers can yield
        /// on it.
        /// </summary>
        public static IEnumerator BackToTitle()
        {
            return new[] {
                ApplicationMain.Instance.Restart(TabContent.PVP_BATTLE, true),
            }.Pipe(Routine2.Serial);
        }

        /// <summary>
        /// Shows the problem report page in a modal. The controller is read after Appear and given
        /// the battle number; the close closure reads its Reported flag through the captured
        /// variable, destroys the modal and passes the flag to callback.
        /// </summary>
        public static void PresentProblemReportWebView(DisplayObjectContainer container, string pvpBattleNo, System.Action<bool> callback)
        {
            ModalWebViewController modal = null;
            ProblemReportWebViewController controller = null;
            modal = new ModalWebViewController(container, Content.WEBVIEW_PROBLEM_REPORT, StaticData.Instance.ProblemReportURL,
                (param) =>
                {
                    var pressed = controller.Reported;
                    modal.Destroy();
                    modal = null;
                    if (callback != null) callback(pressed);
                });
            modal.Appear(true, Content.UNKNOWN);

            controller = modal.CurrentViewController as ProblemReportWebViewController;
            if (controller != null)
            {
                controller.PvPBattleNo = pvpBattleNo;
            }
        }

        /// <summary>
        /// Shows one tooltip at a time: any earlier plate is hidden first. The plate sits just
        /// above the icon's center. Example: y 100 and height 40 give 100 - 20 + 3 = 83. A routine
        /// hides it again after a delay of 3.
        /// </summary>
        public static void ShowEvItemNamePlate(string itemId, pumpkin.display.DisplayObject asset_mc, DisplayObjectContainer container)
        {
            Debug.Log("ShowNamePlate " + itemId + "," + asset_mc.x + "," + asset_mc.y + "," + asset_mc.width);
            HideEvItemnamePlate();
            mNamePlate_mc = new EvolutionItemTooltip(true);
            container.addChild(mNamePlate_mc);
            mNamePlate_mc.MouseEnabled = false;

            var x = asset_mc.x;
            var y = asset_mc.y - asset_mc.height / 2 + 3;
            mNamePlate_mc.Update(itemId, x, y);
            namePlateAutoHide = Routine.Then(3, Routine.Func(HideEvItemnamePlate));
            UnityUtils.StartCoroutine(namePlateAutoHide);
        }

        /// <summary>
        /// Tooltip and its auto-hide routine; HideEvItemnamePlate and ClearAll stop the routine and
        /// release the plate.
        /// </summary>
        static Routine namePlateAutoHide = null;
        static EvolutionItemTooltip mNamePlate_mc = null;
        /// <summary>
        /// Stops a pending auto-hide, clears the plate's content and removes it from the display
        /// list. Safe to call when nothing is shown, since both fields are null-checked.
        /// </summary>
        public static void HideEvItemnamePlate()
        {
            if (namePlateAutoHide != null) namePlateAutoHide.Stop();
            namePlateAutoHide = null;
            if (mNamePlate_mc != null)
            {
                mNamePlate_mc.Update(null, 0f, 0f);
                UniSWFUtils.RemoveFromDisplayList(mNamePlate_mc);
            }
            mNamePlate_mc = null;
        }

        /// <summary>
        /// Particle overlay is turned off while the max-rank alert is open and back on after
        /// callback returns.
        /// </summary>
        public static void ReachMaxRank(DisplayObjectContainer container, RankUpInfo rankUpInfo, Action<IAlert, int> callback)
        {
            // show max_rank alert
            OverlayParticlesCamera.Enabled(false);
            Alert.Create(container, "最大ランク到達!", "現在の最大ランクは" + rankUpInfo.MaxRank + "です。",
                (a, b) =>
                {
                    callback(a, b);
                    OverlayParticlesCamera.Enabled(true);
                }, "閉じる", SE.DIALOG);
        }

        /// <summary>
        /// Only ranks BR_1 and BR_2 matter. The first-reach log is sent and the tutorial bit
        /// progressed only while NeedTutorial reports that bit pending.
        /// </summary>
        public static void CheckTutorialFlags(ClassMatchId newClassMatchId)
        {
            if (newClassMatchId != ClassMatchId.BR_1 && newClassMatchId != ClassMatchId.BR_2)
                return;

            // アクション設定
            if (newClassMatchId == ClassMatchId.BR_2 && NeedTutorial(TutorialStatusBit.CLASS_UP_BR_2))
            {
                FoxLogger.SendFirstClassUpBr2();
                UserManager.Instance.ProgressTutorialStatus(TutorialStatusBit.CLASS_UP_BR_2);
            }
            else if (newClassMatchId == ClassMatchId.BR_1 && NeedTutorial(TutorialStatusBit.CLASS_UP_BR_1))
            {
                FoxLogger.SendFirstClassUpBr1();
                UserManager.Instance.ProgressTutorialStatus(TutorialStatusBit.CLASS_UP_BR_1);
            }
        }

        public static void CreateTutorialPanel(TutorialStatusBit bit, System.Action completeCallback, float delay = 1.0f)
        {
            TutorialPanelViewController.Create(Overlay2DCamera.Stage, bit, completeCallback, delay);
        }

        /// <summary>
        /// A bit is pending while its stored value is the character "0".
        /// </summary>
        public static bool NeedTutorial(TutorialStatusBit bit)
        {
            return TutorialHelper.ValueAt(bit) == "0";
        }

        /// <summary>
        /// True while any one of the six battle tutorial bits is still pending.
        /// </summary>
        public static bool NeedQuestTutorial()
        {
            return
                NeedTutorial(TutorialStatusBit.BATTLE_1) ||
                NeedTutorial(TutorialStatusBit.BATTLE_2) ||
                NeedTutorial(TutorialStatusBit.BATTLE_3) ||
                NeedTutorial(TutorialStatusBit.BATTLE_4) ||
                NeedTutorial(TutorialStatusBit.BATTLE_5) ||
                NeedTutorial(TutorialStatusBit.BATTLE_6);
        }

        /// <summary>
        /// These setting helpers write straight through to DeviceSetting; none of them checks the
        /// value or applies it to sound or effects here.
        /// </summary>
        public static void SaveSettingBGM(bool bgmOn)
        {
            DeviceSetting.EnabledBGM = bgmOn;
        }

        public static void SaveSettingSE(bool seOn)
        {
            DeviceSetting.EnabledSE = seOn;
        }

        public static bool GetSettingBattleEffect()
        {
            return DeviceSetting.EnabledBattleEffect;
        }

        public static void SaveSettingBattleEffect(bool effectOn)
        {
            DeviceSetting.EnabledBattleEffect = effectOn;
        }

        public static bool GetSettingStamp()
        {
            return DeviceSetting.EnabledStamp;
        }

        public static void SaveSettingStamp(bool value)
        {
            DeviceSetting.EnabledStamp = value;
        }
    }
}
