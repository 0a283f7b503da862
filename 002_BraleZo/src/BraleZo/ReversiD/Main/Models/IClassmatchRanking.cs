/*
 * Ranking entry that adds the class rank id to IRanking.
 */
namespace BraleZo.ReversiD.Main.Models
{
    public interface IClassmatchRanking : IRanking
    {
        string ClassRankId { get; }
    }
}
