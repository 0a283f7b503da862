/*
 * Card detail screen for another player's card. It keeps the card passed in and fetches only its
 * reference document before the view is built.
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
    public class OthersCardDetailViewController : CardDetailViewController
    {
        public OthersCardDetailViewController(pumpkin.display.DisplayObjectContainer container, MutableCardModel card, System.Action<CardDetailViewController> closeCallback)
            : base(container, card, null, closeCallback)
        {
            mCardDetailType = CardDetailType.OTHERS;
        }

        protected override IEnumerator RetrieveDetail()
        {
            // Reads mDisplayCard.Id, so the constructor's card must be non-null.
            yield return RetriveCardBoxReferenceDoc(mDisplayCard.Id);
        }
    }
}
