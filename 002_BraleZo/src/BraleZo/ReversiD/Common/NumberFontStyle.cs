namespace BraleZo.ReversiD.Common
{
    public enum NumberFontStyle
    {
        /// <summary> 標準のフォント WHITE84 BLUE84 PURPLE84 などはこちらを引く </summary>
        DEFAULT,
        /// <summary> 太字のフォント WHITE84B GREEN_PURPLE84B GOLD_PLATE_BLACK54 などはこちらを引く </summary>
        BOLD,
        /// <summary> 斜体のフォント WHITE84I YELLOW100i PINK84I などはこちらを引く </summary>
        ITALIC,
    }
}
