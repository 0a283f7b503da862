namespace BraleZo.ReversiD.Presentation
{
    /// <summary>
    /// 点滅タイプ
    /// SOFT) 点滅-中度
    /// HARD) 点滅-強度
    /// </summary>
    public enum BlinkType
    {
        /// <summary>
        /// Zero is UNKNOWN, so a default value selects neither blink strength.
        /// </summary>
        UNKNOWN = 0,
        SOFT,
        HARD
    }
}
