namespace BraleZo.ReversiD.Common
{
    public enum PlayerType
    {
        /// <summary>
        /// UNKNOWN is zero; PLAYER_AND_OPPONENT is a separate member, not a combination of the two
        /// others.
        /// </summary>
        UNKNOWN,
        /// <summary> 味方 </summary>
        PLAYER,
        /// <summary> 敵(PVP相手達) </summary>
        OPPONENT,
        /// <summary> 敵(対AI戦) </summary>
        AI,
        /// <summary> 味方+敵 </summary>
        PLAYER_AND_OPPONENT,
        /// <summary> 敵 (the enemy's side of the battle UI), as the battle views name it </summary>
        BOSS = OPPONENT,
    }
}
