/*
 * Decides whether a card can be added to the sale selection. It checks the 16-card limit, then
 * busy, then protected, and returns the first failure.
 */
using BraleZo.ReversiD.Models;
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class SaleValidation
    {
        public const int MAX_SALE_CARDS = 16;

        public static CardDisableReason ValidateSale(ImmutableCardModel card, List<ImmutableCardModel> saleCards) 
        {
            // 最大売却数選択されていたら次は選択できない
            if (saleCards.Count >= MAX_SALE_CARDS)
            {
                // The limit counts the cards already chosen, so with 16 selected a seventeenth is
                // refused.
                return CardDisableReason.MAX_SELECTED;
            }

            // 出撃・待機中ならば売却できない
            if (card.IsBusy)
            {
                return CardDisableReason.BUSY;
            }

            // 保護されていたら売却できない
            if (card.IsProtect)
            {
                return CardDisableReason.PROTECTED;
            }

            // 売却できるカード
            return CardDisableReason.OK;
        }
    }
}
