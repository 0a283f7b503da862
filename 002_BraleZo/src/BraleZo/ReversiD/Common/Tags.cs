/*
 * Tags with a single member, BOARD_PARTICLE, whose value is zero.
 */
namespace BraleZo.ReversiD.Common
{
    public enum Tags
    {
        BOARD_PARTICLE,
    }
}
