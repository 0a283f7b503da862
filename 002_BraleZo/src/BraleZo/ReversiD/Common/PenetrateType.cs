namespace BraleZo.ReversiD.Common
{
    public enum PenetrateType
    {
        /// <summary>
        /// UNKNOWN is zero, the default when no penetration mode is set.
        /// </summary>
        UNKNOWN,
        /// <summary> バフを利用しない </summary>
        NO_BUFF,
        /// <summary> バフを利用する </summary>
        WITH_BUFF,
    }
}
