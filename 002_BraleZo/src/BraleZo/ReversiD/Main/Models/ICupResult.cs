using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// A cup result: the cup title with its point total and ranking.
    /// </summary>
    public interface ICupResult
    {
        CupTitleId CupTitleId { get; }
        long Point { get; }
        long Ranking { get; }
    }
}
