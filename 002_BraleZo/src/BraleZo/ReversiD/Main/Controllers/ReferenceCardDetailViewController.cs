/*
 * Card detail screen opened from a card id alone, so the base starts with no card. Retrieval first
 * fetches the card by id, then its reference document. While a summoned card is shown, only that
 * card's document is fetched.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using pumpkin.events;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class ReferenceCardDetailViewController : CardDetailViewController
    {
        /// <summary>
        /// The non-summoned branch fetches the document by this id, not by mDisplayCard.Id.
        /// </summary>
        private string mReferenceDisplayCardId;

        public ReferenceCardDetailViewController(pumpkin.display.DisplayObjectContainer container, string cardId, System.Action<CardDetailViewController> closeCallback)
            : base(container, null, null, closeCallback)
        {
			mCardDetailType = CardDetailType.REFERENCE;
            mReferenceDisplayCardId = cardId;
        }

        protected override IEnumerator RetrieveDetail()
        {
            if (IsSummonedCardDisplay) {
                yield return RetriveCardBoxReferenceDoc(mDisplayCard.Id);
            } else {
                // The order matters: the card must be loaded before the view is built, and both
                // requests block the appear task until they succeed.
                yield return RetrieveCardBoxReferenceDetail();
                yield return RetriveCardBoxReferenceDoc(mReferenceDisplayCardId);
            }
        }

        private IEnumerator RetrieveCardBoxReferenceDetail()
        {
            // Skips the request once a card is set, so returning from a summoned card reuses the
            // loaded card. The first element of the response to the one-id list becomes the
            // displayed card.
            if (mDisplayCard != null) {
                yield break;
            }

            bool waiting = true;
            var api = new CardBoxReferenceDetailAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, result) => {
                mDisplayCard = result[0].CopyAsMutableCardModel();
                waiting = false;
            }, (sender, apiError) => {
                    ShowAPIErrorAlert(apiError);
            });
            var cards = new List<string>();
            cards.Add(mReferenceDisplayCardId);
            api.Send(cards);
            while (waiting) {
                yield return null;
            }
        }
    }
}
