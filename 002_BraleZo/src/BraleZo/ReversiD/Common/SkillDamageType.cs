namespace BraleZo.ReversiD.Common
{
    public enum SkillDamageType
    {
        /// <summary> ダメージは発生しない </summary>
        NO_DMG,
        /// <summary> 通常のダメージ </summary>
        DMG = 3,
        /// <summary> バフ(回復) </summary>
        HEAL,
        /// <summary> 毒によるダメージ </summary>
        POISON,
        /// <summary> 抜き </summary>
        DRAIN = 2,
        /// <summary> スキル不発 </summary>
        NO_SKILL = 1,
    }
}
