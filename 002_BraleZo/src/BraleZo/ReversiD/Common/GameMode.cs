namespace BraleZo.ReversiD.Common
{
    public enum GameMode
    {
        /// <summary>
        /// UNKNOWN is zero, the default for an unset mode.
        /// </summary>
        UNKNOWN,
        /// <summary> 通常とPVE </summary>
        QUEST,
        /// <summary> 敵が人間（非AI）のもの全て </summary>
        PVP,
        FIRST_PLAY,
        HOW_TO_BATTLE,
    }
}
