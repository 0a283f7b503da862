/*
 * Product model whose sale fields can be filled from a sale model and whose remaining sale count
 * can be lowered after a purchase.
 */
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Models
{
    public class MutablePurchaseProductModel : ImmutablePurchaseProductModel
    {
        public MutablePurchaseProductModel(JSONNode node) : base(node)
        {
        }

        /// <summary>
        /// Decrements by one with no lower bound. MutablePurchaseProductListModel removes the
        /// product once the count reaches 0 or below.
        /// </summary>
        public void SyncSalePurchase()
        {
            this.SaleRemainTimes--;
        }

        /// <summary>
        /// Marks the product as on sale and also replaces Description with the sale's text.
        /// </summary>
        public void SetSaleInfo(ImmutablePurchaseSaleModel sale)
        {
            this.IsSale = true;
            this.FromSaleTime = sale.FromTime;
            this.ToSaleTime = sale.ToTime;
            this.IsUnlimitToSaleTime = sale.IsUnlimitToTime;
            this.SaleTimes = sale.SaleTimes;
            this.SaleRemainTimes = sale.SaleRemainTimes;
            this.SaleURL = sale.URL;
            this.SaleType = sale.Type;
            this.Description = sale.Description;
        }
    }
}
