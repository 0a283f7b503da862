/*
 * Identifiers for the basic particle effects used in battle.
 */
namespace BraleZo.ReversiD.Presentations
{
    public enum BattleBasicParticle
    {
        DMG,
        STAR,
        STAR2,
        FIREBALL_SUB,
        SMOKE
    }
}
