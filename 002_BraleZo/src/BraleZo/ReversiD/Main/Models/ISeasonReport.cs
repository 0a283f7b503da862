/*
 * A season's name and end times for battles and tallying, and whether tallying is under way at a
 * given time.
 */
namespace BraleZo.ReversiD.Main.Models
{
    public interface ISeasonReport
    {
        string Season { get; }
        double SeasonBattleToTime { get; }
        double SeasonTotalizeToTime { get; }
        string DisplaySeasonName { get; }
        bool IsTotalization(double now);
    }
}
