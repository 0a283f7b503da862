namespace BraleZo.ReversiD.Common
{
    public enum RecordType
    {
        /// <summary>
        /// TOTAL takes zero, so it is the default of an unset record type.
        /// </summary>
        TOTAL,
        /// <summary> バラエティ </summary>
        VARIETY,
        /// <summary> コンボ </summary>
        COMBO,
        /// <summary> 支配 </summary>
        CONTROL,
        /// <summary> ビートダウン </summary>
        BEAT_DOWN,
        NORMAL,
    }
}
