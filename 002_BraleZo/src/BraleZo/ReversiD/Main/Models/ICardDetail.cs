/*
 * Pairs a mutable card model with a document string for its details.
 */
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public interface ICardDetail
    {
        MutableCardModel Card { get; }
        string Document { get; }
    }
}
