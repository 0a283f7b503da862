/*
 * Helper cards looked up one per tribe, plus a check on whether a card is among them.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public interface IHelper
    {
        ImmutableCardModel this[Tribe tribe] { get; }
        bool IsExist(ImmutableCardModel card);
    }
}
