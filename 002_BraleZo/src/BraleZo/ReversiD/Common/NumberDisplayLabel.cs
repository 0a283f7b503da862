/*
 * Label kinds for a shown number, such as points, ranking, wins or streak.
 */
namespace BraleZo.ReversiD.Common
{
    public enum NumberDisplayLabel
    {
        UNKNOWN,
        PT,
        RANKING,
        WIN,
        STREAK,
        MINUS,
    }
}
