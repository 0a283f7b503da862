/*
 * Skill range kinds: placed, backstage, board or deck, with UNKNOWN at zero.
 */
namespace BraleZo.ReversiD.Common
{
    public enum SkillRange
    {
        UNKNOWN,
        PLACED,
        BACKSTAGE,
        BOARD,
        DECK
    }
}
