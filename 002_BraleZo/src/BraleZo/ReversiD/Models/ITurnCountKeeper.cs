/*
 * Read-only source of the current turn count.
 */
namespace BraleZo.ReversiD.Models
{
    public interface ITurnCountKeeper
    {
        int TurnCount { get; }

    }
}
