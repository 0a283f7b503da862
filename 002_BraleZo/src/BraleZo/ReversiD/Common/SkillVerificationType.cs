/*
 * Each member carries an explicit number from one to nine, with UNKNOWN fixed at zero.
 */
namespace BraleZo.ReversiD.Common
{
    public enum SkillVerificationType
    {
        UNKNOWN = 0,
        CTR_S = 1, // ※未使用
        CTR_T = 2,
        HL_A = 3,
        HL_S = 4,
        PR_A = 5,
        PR_S = 6,
        PS_A = 7,
        PS_S = 8,
        UND_S = 9,
    }
}
