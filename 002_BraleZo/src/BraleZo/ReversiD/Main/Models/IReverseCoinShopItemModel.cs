/*
 * Read-only view of a shop item's name, goods id, base and current price, sale time window,
 * remaining count and sale flag, plus a Purchased call that takes and returns nothing.
 */
namespace BraleZo.ReversiD.Main.Models
{
    public interface IReverseCoinShopItemModel
    {
        string Name { get; }

        int GoodsId { get; }

        int Price { get; }

        int CurrentPrice { get; }

        double FromTime { get; }

        double ToTime { get; }

        double CurrentToTime { get; }

        int RemainCount { get; }

        bool IsSaleState { get; }

        void Purchased();
    }
}
