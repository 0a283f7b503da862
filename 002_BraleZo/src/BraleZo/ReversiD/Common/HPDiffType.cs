namespace BraleZo.ReversiD.Common
{
    public enum HPDiffType
    {
        /// <summary>
        /// UNKNOWN is zero, so an unset value selects neither HP preference.
        /// </summary>
        UNKNOWN,
        /// <summary> 有利な 傷の少ない方 </summary>
        EFFECTIVE_WITH_LESSER_HP,
        /// <summary> 有利な 傷の多い方 </summary>
        EFFECTIVE_WITH_GREATER_HP,
    }
}
