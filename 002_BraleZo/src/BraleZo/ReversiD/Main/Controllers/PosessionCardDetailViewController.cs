/*
 * Card detail screen for a card the user owns, marked POSSESSION so the function menu can appear.
 * One constructor takes an editable flag. The other shows a powered-up card and keeps the earlier
 * card so the footer shows progress. Retrieval fetches the owned card's detail, or only the
 * reference document when a summoned card is shown.
 */
using System.Collections;
using System.Collections.Generic;
using pumpkin.events;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers
{
    #region PosessionCardDetailViewController
    public class PosessionCardDetailViewController : CardDetailViewController
    {
        public PosessionCardDetailViewController (
            pumpkin.display.DisplayObjectContainer container,
            MutableCardModel card,
            CardSpecialInfo specialInfo,
            bool editable,
            System.Action<CardDetailViewController> closeCallback
        ) : base(container, card, specialInfo, closeCallback)
        {
			mCardDetailType = CardDetailType.POSSESSION;
            mEditable = editable;
        }

        public PosessionCardDetailViewController (
            pumpkin.display.DisplayObjectContainer container,
            ImmutableCardModel beforeCard,
            MutableCardModel afterCard,
            System.Action<CardDetailViewController> closeCallback
        ) : base(container, afterCard, null, closeCallback)
        {
            mCardDetailType = CardDetailType.POSSESSION;
            mEditable = true; // 強化後のカードを表示するため、強制的にtrueにする
            // Non-null here, so PowerUpProgressRequired is true unless a summoned card is
            // displayed.
            mPowerUpBeforeCard = beforeCard;
        }

        protected override IEnumerator RetrieveDetail()
        {
            // The summoned branch fetches the reference document keyed by card Id instead of the
            // owned-card detail request.
            if (IsSummonedCardDisplay) {
                yield return RetriveCardBoxReferenceDoc(mDisplayCard.Id);
            } else {
                yield return RetrieveCardBoxDetail();
            }
        }
    }
    #endregion
}
