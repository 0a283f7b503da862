/*
 * Card evolution kinds: normal, combat or both, with UNKNOWN at zero.
 */
namespace BraleZo.ReversiD.Common
{
    public enum EvolutionType
    {
        UNKNOWN,
        NORMAL,
        /// <summary> 戦闘進化 </summary>
        COMBAT,
        BOTH,
    }
}
