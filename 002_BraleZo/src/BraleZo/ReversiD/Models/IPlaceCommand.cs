/*
 * Pending placement for one turn: target column and row, a card's unique id, a timeout flag and
 * the placement as a SimpleJSON object.
 */
using SimpleJSON;

namespace BraleZo.ReversiD.Models
{
    public interface IPlaceCommand
    {
        bool HasCommand { get; }

        bool IsTimeout { get; set; }

        JSONClass PlaceInfo { get; }

        int Col { get; }

        int Row { get; }

        string UqId { get; }

        void Place(int col, int row, string uqid);
    }
}
