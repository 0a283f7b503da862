/*
 * Identified set of float coefficients for HP and attack, one pair each for god, evil and dragon.
 */
namespace BraleZo.ReversiD.Main.Models
{
    public interface IElementCorrection
    {
        string ElementCorrectionID { get; }
        float GodHPCoefficient { get; }
        float GodAttackCoefficient { get; }
        float EvilHPCoefficient { get; }
        float EvilAttackCoefficient { get; }
        float DragonHPCoefficient { get; }
        float DragonAttackCoefficient { get; }
    }
}
