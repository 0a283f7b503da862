using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Models
{
    /// <summary>
    /// Cup ranking entry that adds win, streak and play counts and the current cup title.
    /// </summary>
    public interface ICupRanking : IRanking
    {
        long WinCount { get; }
        long ContinuousWinCount { get; }
        long PlayCount { get; }
        CupTitleId CurrentCupTitleId { get; }
    }
}
