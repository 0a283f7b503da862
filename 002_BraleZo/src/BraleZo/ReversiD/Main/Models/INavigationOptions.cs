/*
 * Navigation options: the chosen deck and card, the battle and ready type picked last, the swipe
 * gesture used, and what the previous battle area or quest was and how it ended.
 */
using BraleZo.ReversiD.Main.Utils;

namespace BraleZo.ReversiD.Main.Models
{
    public interface INavigationOptions
    {
        int DeckNo { get; }
        string CardUqId { get; }
        string BattleId { get; } // To remember the BattleId user selected just before.
        PvPReadyType PvPReadyType { get; } // To remember the PvPReadyType user selected just before
        BattleAreaModel BattleAreaJustBefore { get; }
        GestureType SwipedGestureType { get; }
        bool WasAlreadyClearedQuestJustBefore { get; }
        bool WasQuestJustBefore { get; }
        bool WasQuestWinJustBefore { get; }
        int QuestNoJustBefore { get; }

        /// <summary>
        /// These compare remembered state with the area details passed in.
        /// </summary>
        bool DidGetRewardByColosseumJustBefore(BattleAreaModel currentBattleArea);
        bool WasReturnedFromClearingQuestArea(int latestBattleAreaNo, bool isClearedLasestBattleArea);
        bool WasReturnedFromProgressQuestArea(int latestBattleAreaNo, bool isClearedLasestBattleArea);
    }
}
