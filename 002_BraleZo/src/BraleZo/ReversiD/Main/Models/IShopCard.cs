/*
 * Shop item that carries a card on top of the IShopItem members.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
    public interface IShopCard : IShopItem
    {
        ImmutableCardModel Card { get; }
    }
}
