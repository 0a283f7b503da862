namespace BraleZo.ReversiD.Common
{
    /// <summary> これを任意に増やすと DB に影響を及ぼす可能性をはらんでいる 且つ互助会に記載必須 </summary>
    public enum TutorialStatusBit
    {
        /// <summary>
        /// Values 7, 12 to 15, 17 and 21 are unassigned, so bit numbers are not contiguous.
        /// </summary>
        UNKNOWN,
        /// <summary> チュートリアル１ ※厳密には最後のイベントが終わってからだが終了直後に付与する </summary>
        BATTLE_1,
        /// <summary> チュートリアル２ ※厳密には最後のイベントが終わってからだが終了直後に付与する </summary>
        BATTLE_2,
        /// <summary> チュートリアル３ ※厳密には最後のイベントが終わってからだが終了直後に付与する </summary>
        BATTLE_3,
        /// <summary> チュートリアル４ ※厳密には最後のイベントが終わってからだが終了直後に付与する </summary>
        BATTLE_4,
        /// <summary> チュートリアル５ ※厳密には最後のイベントが終わってからだが終了直後に付与する </summary>
        BATTLE_5,
        /// <summary> チュートリアル６ ※厳密には最後のイベントが終わってからだが終了直後に付与する </summary>
        BATTLE_6,
        /// <summary> ※使われていない </summary>
        CLASS_MATCH_RELEASED = 8,
        /// <summary>
        /// Explicit values keep these bits fixed even if members in between are removed.
        /// </summary>
        DECK_AUTO = 9,
        DECK_LEADER = 10,
        /// <summary> ※使われていない </summary>
        POWER_UP = 11,
        INTRODUCE_CAMPAIGN = 16,
        CLASS_UP_BR_2 = 18,
        CLASS_UP_BR_1 = 19,
        NETCAFE_CAMPAIGN = 20,
        OTHELLONIAN_PVP_CAMPAIGN = 22,
        CHANGE_DEVICE_INCENTIVE = 23,
        FAVORITE_NAVIGATION = 24,
        // No bit.
        NULL = UNKNOWN,
    }
}
