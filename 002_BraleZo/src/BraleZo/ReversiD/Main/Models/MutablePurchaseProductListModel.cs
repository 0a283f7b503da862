/*
 * Product list that moves currently purchasable sale products to the front and keeps sale stock in
 * step with purchases. The constructor applies the initial sale list. SyncPurchase drops sale
 * products outside their sale window, decrements the purchased one's remaining count, then applies
 * a new sale list the same way.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    public class MutablePurchaseProductListModel : ImmutablePurchaseProductListModel
    {
        public MutablePurchaseProductListModel(JSONArray node, ImmutablePurchaseSaleListModel saleList) : base(node)
        {
            SetSaleList(saleList);
        }

        public void SyncPurchase(int purchasedProductId, ImmutablePurchaseSaleListModel newSaleList)
        {
            // Walks backwards so removing the current item does not shift items not yet visited.
            // E.g. a purchased sale product with SaleRemainTimes 1 drops to 0 and is removed.
            for (int i = this.mList.Count - 1; i >= 0; i--)
            {
                var product = this.mList[i];

                if (product.IsSale)
                {
                    bool inSaleTime = APIClock.Instance.IsInSession(product.FromSaleTime, product.ToSaleTime);
                    if (!inSaleTime)
                    {
                        this.mList.Remove(product);
                        continue;
                    }

                    if (product.Id == purchasedProductId)
                    {
                        product.SyncSalePurchase();
                        if (product.SaleRemainTimes <= 0)
                        {
                            this.mList.Remove(product);
                        }
                    }
                }
            }

            SetSaleList(newSaleList);
        }

        private void SetSaleList(ImmutablePurchaseSaleListModel saleList)
        {
            if (saleList == null)
            {
                return;
            }

            // Sales are handled last to first and each match is inserted at index 0, so the first
            // sale ends up first: sales [A, B] give [A, B, rest]. A matching product whose sale is
            // not purchasable now is dropped from the list. The break leaves the foreach right
            // after the list changes, before the enumerator moves again.
            for (int i = saleList.Count - 1; i >= 0; i--)
            {
                var sale = saleList[i];

                foreach (var product in this.mList)
                {
                    if (product.Id == sale.Id)
                    {
                        this.mList.Remove(product);
                        if (sale.IsPurchasableNow())
                        {
                            product.SetSaleInfo(sale);
                            this.mList.Insert(0, product);
                        }

                        break;
                    }
                }
            }
        }
    }
}
