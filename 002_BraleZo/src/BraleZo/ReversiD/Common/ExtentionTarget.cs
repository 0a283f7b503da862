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
        // Whom a skill extension works on: the player's own pieces or the enemy's (SkillExtend).
        SELF,
        ENEMY,
    }
}
