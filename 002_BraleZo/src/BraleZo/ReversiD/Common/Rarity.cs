namespace BraleZo.ReversiD.Common
{
    /// <summary> レアリティ </summary>
    public enum Rarity
    {
        /// <summary>
        /// Values step by 10 and sub-ranks take the next unit, e.g. RATE_6_1 = 61 sits between
        /// RATE_6 = 60 and RATE_7 = 70, so comparing by value keeps sub-ranks ordered.
        /// </summary>
        UNKNOWN = 0,
        /// <summary> ※使われていない </summary>
        RATE_1   = 10,
        /// <summary> ここからバトルステップチャレンジ入手可 </summary>
        RATE_2   = 20,
        /// <summary> ここからバトルステップチャレンジ確率入手 </summary>
        RATE_3   = 30,
        /// <summary> ※使われていない </summary>
        RATE_4   = 40,
        /// <summary> ※使われていない </summary>
        RATE_5   = 50,
        /// <summary> [下位+上位] </summary>
        RATE_6   = 60,
        /// <summary> [下位]   ※進化時のみ使用 </summary>
        RATE_6_1 = 61,
        /// <summary> [下位+上位] </summary>
        RATE_7   = 70,
        /// <summary> [下位]   ※進化時のみ使用 </summary>
        RATE_7_1 = 71,
        /// <summary> [下位+上位] </summary>
        RATE_8   = 80,
        /// <summary> [下位]   ※進化時のみ使用 </summary>
        RATE_8_1 = 81,
        /// <summary> [下位+上位] </summary>
        RATE_9   = 90,
        /// <summary> [下位]   ※進化時のみ使用 </summary>
        RATE_9_1 = 91,
        /// <summary> ここからクエストドロップ可 </summary>
        RATE_10  = 100,
        // The lowest rarity of the C and B ranks, which the auto deck compares with.
        C = RATE_1,
        B = RATE_4,
    }
}
