/*
 * Read-only column and row pair for anything that has a position.
 */
namespace BraleZo.ReversiD.Common
{
    public interface ILocation
    {
        int Col { get; }
        int Row { get; }
    }
}
