namespace BraleZo.ReversiD.Common
{
    public enum ExtentionTarget
    {
        /// <summary>
        /// UNKNOWN takes zero, the default for any unassigned field of this type.
        /// </summary>
        UNKNOWN,
        SKILL,
        COMBO,
    }
}
