namespace BraleZo.ReversiD.Common
{
    /// <summary> 新規チュートリアルログ </summary>
    public enum FirstPlayLogId
    {
        /// <summary>
        /// Values are explicit and have gaps: 14, 15 and 17 are unassigned, so the log ids are not
        /// a contiguous range and must not be iterated as one.
        /// </summary>
        UNKNOWN = 0,

        /// <summary> アプリ起動開始 </summary>
        APP_START = 1,
        /// <summary> オープニングバトル開始 </summary>
        INTRO_BATTLE_START = 2,
        /// <summary> オープニングバトル終了 </summary>
        INTRO_BATTLE_END   = 3,
        /// <summary> アスクレチャート画面出現 </summary>
        INTRO_END          = 4,

        /// <summary> Q10最後の質問の出現 </summary>
        TRIBE_TEST_START  = 5,
        /// <summary>
        /// Has no summary; it sits between the test start and its result, at value 6.
        /// </summary>
        TRIBE_TEST_SKIP   = 6,
        /// <summary> Q9の質問（種族測定テスト結果） </summary>
        TRIBE_TEST_RESULT = 7,
        /// <summary> Q10の質問（他愛ない質問が終わって歓迎会開始）</summary>
        TRIBE_TEST_END    = 8,

        /// <summary> 初回バトル開始 </summary>
        FIRST_BATTLE_START = 9,
        /// <summary> 1戦目 </summary>
        FIRST_BATTLE_1     = 10,
        /// <summary> 2戦目 </summary>
        FIRST_BATTLE_2     = 11,
        /// <summary> 3戦目 </summary>
        FIRST_BATTLE_3     = 12,
        /// <summary> 4戦目 </summary>
        FIRST_BATTLE_4     = 13,

        /// <summary> リリリコンテンツへ移動 </summary>
        FIRST_PLAY_END = 16,

        /// <summary> オープニングスキップ </summary>
        OPENING_SKIP = 18,
    }
}
