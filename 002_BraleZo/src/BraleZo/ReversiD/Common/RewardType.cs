namespace BraleZo.ReversiD.Common
{
    /// <summary> 報酬の種類 ※必要に応じた側への if-else で対応して下さい ※0以下はサーバ都合取得用　@see ProgressRewardTable </summary>
    public enum RewardType
    {
        /// <summary>
        /// Values are explicit and also exchanged as numbers, so they must not be renumbered.
        /// </summary>
        UNKNOWN = 0,
        VC = 1,
        GOLD = 2,
        /// <summary> カード ※ カードは基底レベル Lv1(1) </summary>
        CARD = 3,
        EVOITEM = 4,
        EXP = 5,
        REVERSE_COIN = 6,
        CUP_POINT = 7,
        BATTLE_COIN = 8,
        GACHA_TICKET = 9,
    }
}
