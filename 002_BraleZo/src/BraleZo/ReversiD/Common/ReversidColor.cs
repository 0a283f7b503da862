namespace BraleZo.ReversiD.Common
{
    /// <summary>
    /// Values are RGB integers, e.g. 0xFBF3E2 is red FB, green F3, blue E2.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
    public enum ReversidColor
    {
        /// <summary> リリリ専用色名 絶対色 システム予約色 排除推奨 </summary>
        PURE_WHITE      = 0xffffff,
        /// <summary> リリリ専用色名 絶対色 システム予約色 排除推奨 </summary>
        PURE_BLACK      = 0x000000,
        WHITE           = 0xFBF3E2,
        BLACK           = 0x2D2F2B,

        /// <summary> リリリ専用の 天界とか白ゾーン色 FEF7EA </summary>
        HEAVEN_WHITE    = 0xFEF7EA,
        /// <summary> リリリ専用の 地獄とか白ゾーン色 FFFFFF </summary>
        HELL_WHITE      = 0xFFFFFF,
        /// <summary> リリリ専用の 奇跡とか白ゾーン色 0FF9F2E1 </summary>
        EVENT_WHITE     = 0x0FF9F2E1,
        /// <summary> リリリ専用の 巨人とか白ゾーン色 FEECEA </summary>
        TITAN_WHITE     = 0xFEECEA,
        /// <summary> リリリ専用の 灰ゾーン色 B9A6A6 </summary>
        TITAN_GRAY      = 0xB9A6A6,
        /// <summary> リリリ専用のランクアップ文字色 1F1106 </summary>
        RANKUP_BLACK    = 0x1F1106,
        /// <summary> リリリ専用のセリフ色 0A0601 </summary>
        SERIF_BLACK     = 0x0A0601,
        /// <summary> ゲームオーバー灰色 EBE1D4 </summary>
        GAMEOVER_GRAY   = 0xEBE1D4,
        /// <summary> バトルスタート白色 EBE1D4 </summary>
        WIN_WHITE       = 0xEBE1D4,
        /// <summary> バトルメニュー色 </summary>
        BATTLE_MENU     = 0x3D2E27,
        /// <summary> エリアマップ専用の巨人とか白ゾーン色 FFEDED </summary>
        AREAMAP_TITAN_WHITE = 0xFFEDED,
        /// <summary> バトル結果の見出し文字色 (カモミール) </summary>
        CHAMOMILE       = 0xF4EBC3,
    }
}
