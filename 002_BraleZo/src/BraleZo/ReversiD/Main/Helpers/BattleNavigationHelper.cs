/*
 * Moves the app from the main scene into the battle scene for each kind of battle: first play, the
 * how-to walkthrough, resuming a quest or PvP battle, a new quest battle and a new PvP battle.
 * Each entry point first calls ResetBattleJustBefore, then sets the game mode or hands battle data
 * to MainBattleBridge, and finally calls ToBattle. ToBattle tears down the main scene's view and
 * then loads the battle scene, one after the other. ToMain and BattleAreaJustBefore are static
 * state kept for the return from battle.
 */
using System.Collections;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using UnityEngine.SceneManagement;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class BattleNavigationHelper
    {
        /// <summary>
        /// Return target for coming back from battle. Only the quest and PvP entry points set it,
        /// so after first play, how-to or a resume it stays UNKNOWN.
        /// </summary>
        public static BattleToMain ToMain { get; set; }

        // バトルの直近のデータを削除
        public static void ResetBattleJustBefore()
        {
            // All three are cleared together so a return target, area or quest result from an
            // earlier battle cannot carry into the next one; every entry point calls this first.
            ToMain = BattleToMain.UNKNOWN;
            BattleAreaJustBefore = null;
            MainBattleBridge.QuestResult = BattleResult.UNKNOWN;
        }

        public static void MoveToFirstPlay()
        {
            ResetBattleJustBefore();
            ApplicationSettings.GameMode = GameMode.FIRST_PLAY;
            // The mode is FIRST_PLAY either way, but first-play info reaches the bridge only when
            // FirstPlayHelper reports a status other than NotFirstPlay.
            if (FirstPlayHelper.Status != FirstPlayStatus.NotFirstPlay)
            {
                MainBattleBridge.SetFirstPlayInfo();
            }

            ToBattle();
        }

        /// <summary>
        /// やりかたを見る用
        /// </summary>
        /// <param name="deck"></param>
        public static void MoveToHowToBattle(ICardDeck deck)
        {
            ResetBattleJustBefore();
            ApplicationSettings.GameMode = GameMode.HOW_TO_BATTLE;
            // ToBattle runs inside the callback, so the scene change starts only when
            // SetHowToBattle invokes it.
            MainBattleBridge.SetHowToBattle(deck, () => { ToBattle(); });
        }

        /// <summary>
        /// クエスト中断からの復帰
        /// </summary>
        public static void ResumeQuestBattle()
        {
            ResetBattleJustBefore();
            ApplicationSettings.GameMode = GameMode.QUEST;
            ToBattle();
        }

        /// <summary>
        /// バトル中断からの復帰
        /// </summary>
        public static void ResumePvPBattle()
        {
            ResetBattleJustBefore();
            // Clearing both flags lets BattleStatusHelper's two AlertRequired properties report
            // true again for this player.
            BattleStatusHelper.IsDisplayedHomePenaltyPvPAlert = false;
            BattleStatusHelper.IsDisplayedHomePenaltyCompleteAlert = false;
            ApplicationSettings.GameMode = GameMode.PVP;
            ToBattle();
        }

        /// <summary>
        /// クエスト
        /// </summary>
        /// <param name="battle"></param>
        public static void MoveToQuestBattle(ImmutableBattleModel battle)
        {
            ResetBattleJustBefore();
            // Event areas return to EVENT and all other areas to QUEST.
            ToMain = battle.SelectedArea.IsEvent ? BattleToMain.EVENT : BattleToMain.QUEST;
            BattleAreaJustBefore = battle.SelectedArea;
            MainBattleBridge.SetBattleInfo(battle);
            ToBattle();
        }

        /// <summary>
        /// Vs人/コロシアム
        /// </summary>
        /// <param name="play"></param>
        /// <param name="opponent"></param>
        /// <param name="isHost"></param>
        public static void MoveToPvPBattle(
            PvPPlayConnection play,
            PvPReadyType readyType,
            CardDeckModel ownDeck,
            CardDeckModel opponentDeck,
            ImmutablePvPBattleOpponentModel opponent,
            bool isHost,
            string boardId,
            double matchingTimeSeconds,
            IPvPReadyInfoModel readyInfo)
        {
            ResetBattleJustBefore();
            BattleAreaJustBefore = readyInfo.TargetBattleArea;

            // Maps the ready type to a return target, for example CS to PVP_COLOSSEUM and FD, FL,
            // FN or QU to PRACTICE_TOP; any type not listed falls back to BATTLE_TOP.
            switch (readyType)
            {
                case PvPReadyType.BW:
                    ToMain = BattleToMain.PVP_BWMATCH;
                    break;

                case PvPReadyType.CP:
                    ToMain = BattleToMain.PVP_CUP;
                    break;

                case PvPReadyType.CS:
                    ToMain = BattleToMain.PVP_COLOSSEUM;
                    break;

                case PvPReadyType.CM:
                    ToMain = BattleToMain.CLASS_MATCH;
                    // Both decks are changed in place with the same correction before
                    // SetBattleInfo receives them.
                    ownDeck.ApplyElementCorrection(readyInfo.ElementCorrection);
                    opponentDeck.ApplyElementCorrection(readyInfo.ElementCorrection);
                    break;

                case PvPReadyType.FD:
                case PvPReadyType.FL:
                case PvPReadyType.FN:
                case PvPReadyType.QU:
                    ToMain = BattleToMain.PRACTICE_TOP;
                    break;

                default:
                    ToMain = BattleToMain.BATTLE_TOP;
                    break;
            }

            // Runs after any element correction, so the opponent model's leader card comes from
            // the deck the bridge is given.
            opponent.ChangeLeaderCard(opponentDeck.GetLeaderCard());

            MainBattleBridge.SetBattleInfo(
                    play,
                    ownDeck,
                    opponentDeck,
                    UserManager.Instance.User.UserId.ToString(),
                    UserManager.Instance.User.Username,
                    isHost,
                    boardId,
                    matchingTimeSeconds,
                    opponent,
                    readyInfo.TargetBattleArea,
                    readyType,
                    readyInfo);

            ToBattle();
        }

        public static BattleAreaModel BattleAreaJustBefore { get; private set; }

        private static void ToBattle()
        {
            // Cleared again just before the transition, so the battle scene starts with an UNKNOWN
            // quest result on every path.
            MainBattleBridge.QuestResult = BattleResult.UNKNOWN;
            // Routine.Serial runs DestroyView to its end before LoadBattleScene begins.
            UnityUtils.StartCoroutine(Routine.Serial(
                    MainScene.Instance.DestroyView(),
                    LoadBattleScene()));
        }

        private static IEnumerator LoadBattleScene()
        {
            string sceneName = ApplicationScene.BattleMain.ToString();
            UnityEngine.AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
            // While activation is held back, Unity loads the scene only up to progress 0.9 and
            // isDone stays false. The loop therefore exits through the 0.9 check.
            operation.allowSceneActivation = false;
            while (!operation.isDone)
            {
                if (operation.progress == 0.9f)
                {
                    break;
                }

                yield return null;
            }

            // Lets the held load finish and switch scenes; this coroutine ends here without
            // waiting for isDone.
            operation.allowSceneActivation = true;
        }
    }
}
