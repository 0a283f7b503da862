namespace BraleZo.ReversiD.Common
{
    public enum FMT
    {
        /// <summary>
        /// Members are implicitly numbered from zero in this order, so anything keyed by the
        /// numeric value depends on the order staying fixed.
        /// </summary>
        MODEMIN_BLACK_48,
        MODEMIN_BLACK_44,
        MODEMIN_BLACK_40,
        MODEMIN_WHITE_48,
        MODEMIN_WHITE_44,
        MODEMIN_WHITE_36,
        MODEMIN_WHITE_35,
        RODIN_WHITE_34,
        RODIN_WHITE_32,
        RODIN_WHITE_29,
        RODIN_WHITE_29_TINY_LINE,
        // The small black text of a tiny skill description layout.
        MODEMIN_BLACK_20,
    }
}
