/*
 * Grid position as column and row integers, shared by cells and locations.
 */
namespace BraleZo.ReversiD.Models
{
    public interface ILocation
    {
        int Col { get; }
        int Row { get; }

    }
}
