/*
 * Holds static state for moving from the main scene into battle and for reading what was played
 * afterwards. Each MoveTo or Resume method first clears earlier state, then sets the game mode or
 * return destination (ToMain) and the area, passes battle data to MainBattleBridge, and calls
 * ToBattle. ToBattle tears down the main view and then loads the battle scene in a coroutine. The
 * JustBefore properties read the stored area after returning, so main screens can tell whether the
 * last battle was a quest, event or colosseum and whether it was cleared.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// バトルヘルパ.
    /// </summary>
    public static class BattleHelper
    {
        /// <summary>
        /// バトル終了 - 次のメインに遷移する
        /// </summary>
        public static BattleToMain ToMain { get; set; }

        /// <summary>
        /// The short-circuit matters: WasQuestJustBefore is false when no area is stored, so
        /// IsCleared is never read on null.
        /// </summary>
        public static bool WasClearedQuestJustBefore
        {
            get
            {
                return WasQuestJustBefore && BattleAreaJustBefore.IsCleared;
            }
        }

        /// <summary>
        /// 直前に遊んでいたクエストNoを取得する
        /// </summary>
        public static int QuestNoJustBefore
        {
            get
            {
                // Outside a quest this logs and returns -1, so callers must check
                // WasQuestJustBefore or handle -1.
                if (!WasQuestJustBefore)
                {
                    Debug.LogError("Invalid QuestBattleNoJustBefore");
                    return -1;
                }

                return BattleAreaJustBefore.No;
            }
        }

        public static bool WasQuestJustBefore
        {
            get
            {
                return BattleAreaJustBefore == null ? false : BattleAreaJustBefore.IsQuest;
            }
        }

        public static bool WasEventJustBefore
        {
            get
            {
                return BattleAreaJustBefore == null ? false : BattleAreaJustBefore.IsEvent;
            }
        }

        public static bool WasColosseumJustBefore
        {
            get
            {
                return BattleAreaJustBefore == null ? false : BattleAreaJustBefore.IsColosseum;
            }
        }

        /// <summary>
        /// Compares the reward progress index of the stored area with that of the passed area. It
        /// is true only if the index grew. For example, 2 before and 3 now gives true, while 3 and
        /// 3 gives false. Non-colosseum battles always return false.
        /// </summary>
        public static bool DidGetRewardByColosseumJustBefore(ImmutableBattleAreaModel area)
        {
            if (!WasColosseumJustBefore)
            {
                return false;
            }

            var progressBefore = EventBattleHelper.GetProgressRewardIndex(BattleAreaJustBefore);
            var progress = EventBattleHelper.GetProgressRewardIndex(area);

            return (progressBefore < progress);
        }


        public static string EventAreaIdJustBefore
        {
            get
            {
                // Null when nothing is stored or the stored area is not an event.
                return (BattleAreaJustBefore == null || !BattleAreaJustBefore.IsEvent) ? null : BattleAreaJustBefore.Id;
            }
        }

        /// <summary>
        /// Every entry point calls this first, so an area or result from an earlier battle cannot
        /// leak into the next one.
        /// </summary>
        public static void ResetBattleJustBefore()
        {
            ToMain = BattleToMain.UNKNOWN;
            BattleAreaJustBefore = null;
            MainBattleBridge.QuestResult = BattleResult.UNKNOWN;
        }

        public static void MoveToFirstPlay()
        {
            ResetBattleJustBefore();
            ApplicationSettings.GameMode = GameMode.FIRST_PLAY;

            // Bridge setup is skipped when the first-play status is OFF, but the scene change
            // still happens.
            if (FirstPlayHelper.Status != FirstPlayStatus.OFF)
            {
                MainBattleBridge.SetFirstPlayInfo(UserManager.Instance.Session);
            }

            ToBattle();
        }

        public static void MoveToHowToBattle(ImmutableCardDeckModel deck)
        {
            ResetBattleJustBefore();
            ApplicationSettings.GameMode = GameMode.HOW_TO_BATTLE;

            // The scene load waits for the bridge's callback, so the how-to data is in place
            // before the battle scene starts.
            MainBattleBridge.SetHowToBattle(UserManager.Instance.Session, deck, () =>
                                                                         {
                                                                             ToBattle();
                                                                         });
        }

        public static void ResumeQuestBattle()
        {
            // Resuming leaves BattleAreaJustBefore null after the reset, so every JustBefore query
            // reports false after these battles.
            ResetBattleJustBefore();
            ApplicationSettings.GameMode = GameMode.QUEST;
            ToBattle();
        }

        public static void ResumePvPBattle()
        {
            ResetBattleJustBefore();
            ApplicationSettings.GameMode = GameMode.PVP;
            ToBattle();
        }

        public static void MoveToQuestBattle(ImmutableBattleModel battle)
        {
            ResetBattleJustBefore();

            // Event areas return to the event screen and all others to the battle map. The area is
            // stored after the reset so the JustBefore queries can see it.
            ToMain = battle.SelectedArea.IsEvent ? BattleToMain.EVENT : BattleToMain.BATTLE_MAP;
            BattleAreaJustBefore = battle.SelectedArea;

            MainBattleBridge.SetBattleInfo(battle);
            ToBattle();
        }

        public static void MoveToPvPBattle(PvPPlayConnection play, PvPReadyType readyType,
                                           ImmutableCardDeckModel ownDeck, ImmutableCardDeckModel opponentDeck,
                                           ImmutablePvPBattleOpponentModel opponent,
                                           bool isHost, string boardId, double matchingTimeSeconds,
                                           ImmutableBattleAreaModel battleArea, MutableClassMatchBonusModel classMatchBonus)
        {
            ResetBattleJustBefore();
            // battleArea may be null here; the cases below guard each use of it.
            BattleAreaJustBefore = battleArea;

            // どちらのリーダーも同じカードが出てくるので、欠片のスキルが統合されて使われるので
            // ブリッジ接続からバトルに移行するときにそれぞれのリーダーをセットアップさせる。
            ImmutableBonusListModel bonusListModel = null;
            bool lastDay = false;
            // Cup and colosseum take bonuses from the area, and only cup computes the last-day
            // flag. Class match takes bonuses from classMatchBonus. Any other ready type returns
            // to the battle top with no bonus and lastDay false.
            switch (readyType)
            {
            case PvPReadyType.CP:
                ToMain = BattleToMain.PVP_CUP;
                bonusListModel = battleArea != null ? battleArea.BonusList : null;
                lastDay = EventBattleHelper.IsCupBattleLastDay(battleArea);
                break;

            case PvPReadyType.CS:
                ToMain = BattleToMain.PVP_COLOSSEUM;
                bonusListModel = battleArea != null ? battleArea.BonusList : null;
                break;

            case PvPReadyType.CM:
                ToMain = BattleToMain.CLASS_MATCH;
                bonusListModel = classMatchBonus != null ? classMatchBonus.BonusList : null;
                break;

            default:
                ToMain = BattleToMain.BATTLE_TOP;
                break;
            }
            // The opponent model's leader is replaced with the opponent deck's leader before both
            // go to the bridge, so opponent and opponentDeck must not be null.
            opponent.ChangeLeaderCard(opponentDeck.GetLeaderCard());

            MainBattleBridge.SetBattleInfo(play,
                                           ownDeck, opponentDeck,
                                           UserManager.Instance.User.UserId.ToString(), UserManager.Instance.User.Username,
                                           isHost, boardId, matchingTimeSeconds,
                                           opponent, battleArea, readyType, bonusListModel, lastDay);
            ToBattle();
        }
        
        /// <summary>
        /// Written only by MoveToQuestBattle and MoveToPvPBattle and cleared by
        /// ResetBattleJustBefore.
        /// </summary>
        static ImmutableBattleAreaModel BattleAreaJustBefore { get; set; }
        
        static void ToBattle()
        {
            TimeStamp.Dump("obvato: BattleHelper::ToBattle");

            // 直前がバトル結果画面に遷移中だったら、この時点でリセットしておく
            MainBattleBridge.QuestResult = BattleResult.UNKNOWN;

            // Routine.Serial finishes destroying the main view before the battle scene starts
            // loading.
            UnityUtils.StartCoroutine(
                Routine.Serial(
                    MainScene.Instance.DestroyView(),
                    LoadBattleScene()
                )
            );
        }

        static IEnumerator LoadBattleScene()
        {
            TimeStamp.Dump("obvato: BattleHelper::LoadBattleScene");
            string sceneName = ApplicationScene.BattleMain.ToString();

            // With allowSceneActivation false, Unity holds progress at 0.9 and keeps isDone false.
            // The loop therefore checks once per frame until progress reaches 0.9, then allows
            // activation so the scene switches.
            var operation = SceneManager.LoadSceneAsync(sceneName);
            TimeStamp.Dump("obvato: BattleHelper::Application.LoadLevelAsync");
            operation.allowSceneActivation = false;

            while (!operation.isDone)
            {
                if (operation.progress == 0.9f)
                {
                    break;
                }
                yield return null;
            }

            TimeStamp.Dump("obvato: BattleHelper::Application.LoadLevelAsyncisDone");
            operation.allowSceneActivation = true;
        }
    }
}
