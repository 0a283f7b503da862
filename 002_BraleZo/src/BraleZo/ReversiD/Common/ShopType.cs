/*
 * Shop kinds named like the coin reward types, with UNKNOWN at zero.
 */
namespace BraleZo.ReversiD.Common
{
    public enum ShopType
    {
        UNKNOWN,
        REVERSE_COIN,
        BATTLE_COIN
    }
}
