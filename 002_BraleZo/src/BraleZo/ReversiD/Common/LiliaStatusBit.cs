namespace BraleZo.ReversiD.Common
{
    /// <summary> これを任意に増やすと DB に影響を及ぼす可能性をはらんでいる 且つ互助会に記載必須 </summary>
    public enum LiliaStatusBit
    {
        /// <summary>
        /// Declaration order sets each bit's number, so a new member must go at the end and retired
        /// ones must stay in place.
        /// </summary>
        UNKNOWN,
        LILIA_GACHA, // 未
        QUICK_BATTLE, // true ※使われなくなったので変更不可
        QUEST, // true ※使われなくなったので変更不可
        POWER_UP, // 未
        DAIRY_COLOSSEUM, // 未
        CLASSMATCH,
    }
}
