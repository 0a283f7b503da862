namespace BraleZo.ReversiD.Models
{
    /// <summary>
    /// Battle state machine states. SIMULATION is outside the battle flow.
    /// </summary>
    public enum State
    {
        UNKNOWN,

        //---------- 以下バトル中に使用する定義 ----------//
        START_UP,      // ゲーム開始時
        START_PvP,     // PvP試合場面
        START_QUEST,   // クエスト開始場面
        SETUP,         // マス目、駒配置
        PLAYERS_TURN,  // エントリーカード → 攻撃カード → フィールドカード → アプリ停止までの流れ
        OPPONENT_TURN, // エントリーカード → 攻撃カード → フィールドカード → アプリ停止までの流れ
        END,           // 戦局終了

        GIVEUP,        // リタイア

        //----------  以下コレクションモックアップで使用する定義 ----------//
        SIMULATION     // シミュレーション・モード
    }
}
