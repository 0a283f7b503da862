namespace BraleZo.ReversiD.Common
{
    /// <summary> 新規チュートリアルフラグ </summary>
    public enum FirstPlayStatus
    {
        /// <summary> 不明 </summary>
        UNKNOWN = -1,
        /// <summary> まだオープニングチュートリアルが終わってない状態 </summary>
        INTRO = 0,
        /// <summary> オープニング前半の対戦中 </summary>
        INTRO_BATTLE,
        /// <summary> Q8の質問（種族診断テスト中） </summary>
        TRIBE_TEST,
        /// <summary> Q10の質問（他愛ない質問が終わって歓迎会開始へ） </summary>
        FIRST_BATTLE_START,
        /// <summary> 初回バトル1戦目 </summary>
        FIRST_BATTLE_1,
        /// <summary> 初回バトル2戦目 </summary>
        FIRST_BATTLE_2,
        /// <summary> 初回バトル3戦目 </summary>
        FIRST_BATTLE_3,
        /// <summary> 初回バトル4戦目 </summary>
        FIRST_BATTLE_4,
        // シバレでいうとバウを入手するタイミング
        /// <summary> 初回バトル終了～RegisterUserNameScreenViewControllerの手前 </summary>
        GACHA,
        // リリリでいうとじゃあスフィアに移動しようスクを表示するタイミング
        /// <summary> RegisterUserNameScreenViewControllerの表示 </summary>
        REGIST_USER_NAME,
        // シバレでいうと初回に表示されるReversiDキャラ紹介を表示するタイミング（最初のマップ画面へ）
        /// <summary> 初回ログイン完了 </summary>
        COMPLETED,
        // Names the battle and notification code give the status: none yet, and the first play done.
        NONE = UNKNOWN,
        OFF = COMPLETED,
        NotFirstPlay = COMPLETED,
    }
}
