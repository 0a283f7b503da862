/*
 * The two landscape sides, with UNKNOWN as the zero default.
 */
namespace BraleZo.ReversiD.LandScape
{
    public enum LandscapeType
    {
        UNKNOWN = 0,
        HEAVEN,
        HELL
    }
}
