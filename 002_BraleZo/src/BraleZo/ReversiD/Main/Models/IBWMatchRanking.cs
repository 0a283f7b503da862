/*
 * Ranking entry that adds a team and a win count to IRanking.
 */
namespace BraleZo.ReversiD.Main.Models
{
    public interface IBWMatchRanking : IRanking
    {
        BWMatchTeam Team { get; }
        int WinCnt { get; }
    }
}
