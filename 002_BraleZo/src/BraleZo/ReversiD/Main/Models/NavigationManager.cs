/*
 * Carries context from one screen to the next: the chosen deck, card, battle, PvP ready type and
 * swipe gesture, plus the battle area just left and whether the quest there was won.
 * NavigationOptions derives quest and colosseum return conditions from that area.
 * NullNavigationOptions answers every question with false or -1 and exposes default values;
 * NavigationOptions.NullOptions holds one shared instance of it.
 */
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Models
{
    public class NavigationOptions : INavigationOptions
    {
        public static readonly NullNavigationOptions NullOptions = new NullNavigationOptions();

        public NavigationOptions()
        {

        }

        public int DeckNo { get; set; }

        public string CardUqId { get; set; }

        public string BattleId { get; set; }

        public PvPReadyType PvPReadyType { get; set; }

        public BattleAreaModel BattleAreaJustBefore { get; set; }

        public Main.Utils.GestureType SwipedGestureType { get; set; }

        /// <summary>
        /// True only when the previous area was a quest that was already cleared. The null check
        /// inside WasQuestJustBefore protects the IsCleared read.
        /// </summary>
        public bool WasAlreadyClearedQuestJustBefore
        {
            get
            {
                if (WasQuestJustBefore)
                    return BattleAreaJustBefore.IsCleared;

                return false;
            }
        }

        /// <summary>
        /// True only on a first quest clear, meaning the previous area was an uncleared quest and
        /// it was won. It also needs the latest area number to be past that quest, or equal to it
        /// and cleared. Example: after winning uncleared quest 5, a latest area of 6 gives true,
        /// and a latest 5 still uncleared gives false.
        /// </summary>
        public bool WasReturnedFromClearingQuestArea(int latestBattleAreaNo, bool isClearedLasestBattleArea)
        {
            // QuestNoJustBefore is -1 when no quest preceded, so this exits early.
            if (QuestNoJustBefore <= 0)
                return false;

            bool isFirstQuestClear = !WasAlreadyClearedQuestJustBefore && WasQuestWinJustBefore;
            if (!isFirstQuestClear)
                return false;

            // マップ機能導入後のエリアが解放されているか
            if (latestBattleAreaNo > QuestNoJustBefore)
                return true;

            // クエストノーが同じであればクリアの状態を返す
            if (latestBattleAreaNo == QuestNoJustBefore && isClearedLasestBattleArea)
                return true;

            return false;
        }

        /// <summary>
        /// True when the previous quest was not yet cleared and the latest area is that same area,
        /// still uncleared.
        /// </summary>
        public bool WasReturnedFromProgressQuestArea(int latestBattleAreaNo, bool isClearedLasestBattleArea)
        {
            if (!WasQuestJustBefore)
                return false;
            if (WasAlreadyClearedQuestJustBefore)
                return false;
            return (latestBattleAreaNo == BattleAreaJustBefore.No && !isClearedLasestBattleArea);
        }

        public bool WasQuestJustBefore
        {
            get
            {
                if (BattleAreaJustBefore == null)
                    return false;

                return BattleAreaJustBefore.IsQuest;
            }
        }

        public int QuestNoJustBefore
        {
            get
            {
                // -1 means no preceding quest; it never matches a positive area number.
                if (!WasQuestJustBefore)
                    return -1;

                return BattleAreaJustBefore.No;
            }
        }

        public bool WasQuestWinJustBefore { get; set; }

        /// <summary>
        /// True only when returning to the same colosseum event area after its progress reward
        /// index has grown; index 2 before and 3 now gives true. A null area, a different Id or a
        /// non-colosseum area gives false.
        /// </summary>
        public bool DidGetRewardByColosseumJustBefore(BattleAreaModel targetBattleArea)
        {
            if (targetBattleArea == null ||
                BattleAreaJustBefore == null)
                return false;
            if (targetBattleArea.Id != BattleAreaJustBefore.Id)
                return false;
            if (BattleAreaJustBefore.EventAreaType != BattleEventAreaType.COLOSSEUM)
                return false;
            int indexJustBefore = BattleAreaHelper.GetProgressRewardIndex(BattleAreaJustBefore);
            int indexCurrent = BattleAreaHelper.GetProgressRewardIndex(targetBattleArea);
            return indexJustBefore < indexCurrent;
        }
    }

    public class NullNavigationOptions : INavigationOptions
    {
        public NullNavigationOptions()
        {
            // Uses -1 to match what NavigationOptions reports when no quest preceded.
            QuestNoJustBefore = -1;
        }

        public int DeckNo { get; private set; }

        public string CardUqId { get; private set; }

        public string BattleId { get; private set; }

        public PvPReadyType PvPReadyType { get; private set; }

        public BattleAreaModel BattleAreaJustBefore { get; private set; }

        public Main.Utils.GestureType SwipedGestureType { get; private set; }

        public bool WasAlreadyClearedQuestJustBefore { get; private set; }

        public bool WasQuestJustBefore { get; private set; }

        public bool WasQuestWinJustBefore { get; private set; }

        public int QuestNoJustBefore { get; private set; }

        public bool DidGetRewardByColosseumJustBefore(BattleAreaModel currentBattleArea)
        {
            return false;
        }

        public bool WasReturnedFromClearingQuestArea(int latestBattleAreaNo, bool isClearedLasestBattleArea)
        {
            return false;
        }

        public bool WasReturnedFromProgressQuestArea(int latestBattleAreaNo, bool isClearedLasestBattleArea)
        {
            return false;
        }
    }
}
