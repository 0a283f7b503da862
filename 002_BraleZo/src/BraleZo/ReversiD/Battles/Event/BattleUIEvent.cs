/*
 * Event codes that touch messages carry between battle UI colleagues, plus a phase enumeration.
 * Both use implicit values, so the first member is zero and is what an unset field holds.
 */
namespace BraleZo.ReversiD.Battles.Event
{
    public enum BattleUIEvent
    {
        /// <summary>
        /// Undefined is zero, so a message whose event was never assigned reads as Undefined.
        /// </summary>
        Undefined,
        Enabled,
        Disabled,
        Destroy,
        OpeningChatPallet,
        FinishOpeningChatPallet,
        ClosingChatPallet,
        FinishClosingChatPallet,
        TapChatPallet,
        TapChatIcon,
        OpenCharaDetail,
        CloseCharaDetail,
        TapMenuButton,
        TapMenuPallet,
        TapSwitchOnMenuPallet,
        CloseMenuPallet,
        TapPiece,
        SwipePiece,
        SendCheatReport,
        StartStageEffect,
        TapStampToggleButton,
        GoToPSpotMatchScene,
        SelfStatusIcon,
        CallBackStatusDetail,
        CallBackCharaDetail,
        CallBackSkillDetailFromChara,
        CallBackSkillDetailFromStatus,
        CallBackSkillDetailCommon,
        CallBackChatEmotionWindow,
        CallBackBoardDetail,
        TouchScriptDummyEvent,
        ClosingStatusDetail,
        OpeningQuestStandingWindow,
        ClosingQuestStandingWindow,
        NotOpeningQuestStandingWindow,
        NotClosingQuestStandingWindow,
        ClosingUserProfile,
        CloseCharaDetailColorStart,
        CloseCharaDetailSkillStart,
        SendChatMessage,
        SendPlayerMessage,
        SendEmotionButton,
        ClosingPopMenu,
        SkipEvent,
    }

    public enum ColleagueStatus
    {
        /// <summary>
        /// Begin is 0, Doing 1, End 2 and Immediately 3; code comparing them by number depends on
        /// this order.
        /// </summary>
        Begin,
        Doing,
        End,
        Immediately,
    }
}
