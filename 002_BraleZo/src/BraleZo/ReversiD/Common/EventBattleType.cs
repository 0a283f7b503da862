namespace BraleZo.ReversiD.Common
{
    /// <summary> 注意：これを任意に増やすと後々の DB に影響を及ぼす可能性をはらんでいる 且つ互助会に記載必須 </summary>
    public enum EventBattleType
    {
        /// <summary>
        /// Values are positional, so inserting or reordering members shifts every later number that
        /// may be stored or sent.
        /// </summary>
        UNKNOWN,
        TERM,
        TIME,
        WEEK,
        CD,
        CT,
        CP,
        STORE,
        PURCHASE,
        CW,
        BW,
    }
}
