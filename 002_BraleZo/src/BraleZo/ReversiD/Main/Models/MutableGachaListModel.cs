/*
 * Adds one write operation to the gacha list: replacing its sale list after construction, leaving
 * the gachas and status unchanged.
 */
using BraleZo.ReversiD.Main.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    public class MutableGachaListModel : ImmutableGachaListModel
    {
        public MutableGachaListModel(JSONNode node) : base(node)
        {
        }

        public void ChangePurchaseSaleList(ImmutablePurchaseSaleListModel newSaleList)
        {
            PurchaseSaleList = newSaleList;
        }
    }
}
