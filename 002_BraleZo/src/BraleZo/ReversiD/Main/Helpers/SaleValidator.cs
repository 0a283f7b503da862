/*
 * Decides whether cards may be sold and shows the confirmation alerts for a sale, giving the
 * user's final answer through an Action<bool> callback. GetDisableReason checks one candidate card
 * against the cards already selected and returns the first reason that blocks it.
 * ShowDisableSaleCheckAlertIfRequired turns that reason into an alert through
 * ShowDisableReasonAlert, or, if the card is allowed, can warn about how the card is currently
 * used. ConfirmSaleCardAlert and ConfirmSaleCardsAlert confirm a sale of one card or of several,
 * and add a warning when ContainARankNormalCards matches. Callbacks fire either at once or after
 * an alert on CameraHelper.AlertLayer closes.
 */
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using pumpkin.display;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class SaleValidator
    {
        /// <summary>
        /// Selection limit: GetDisableReason refuses a new card once this many cards are already
        /// selected, and the too-many alert shows the same number.
        /// </summary>
        public const int MAX_SALE_CARDS = 16;

        /// <summary>
        /// Returns true at the first card whose rarity value is 5 or more and whose card type is
        /// not StaticData.Instance.ReinforceCardType; an empty list gives false. For example, a
        /// reinforce card of rarity 6 together with a normal card of rarity 3 gives false.
        /// </summary>
        public static bool ContainARankNormalCards(List<ImmutableCardModel> cards)
        {
            int ALowRarity = 5;
            foreach (var card in cards)
            {
                int rarity = (int)card.RarityType;
                if (rarity >= ALowRarity && card.CardType != StaticData.Instance.ReinforceCardType)
                {
                    return true;
                }
            }
            return false;
        }

        public static void ConfirmSaleCardAlert(ImmutableCardModel card, Action<bool> callback)
        {
            AlertsFactory.CreateSaleCardConfirm(CameraHelper.AlertLayer, card.Name_JP, card.SalePrice, card.SaleReverseCoin, (sender, index) =>
            {
                // Only a positive first answer leads to the rarity check, and a matching card
                // needs a second positive answer before the callback gets true.
                if (sender.IsSelectPositive) {
                    var cards = new List<ImmutableCardModel>();
                    cards.Add(card);
                    if(ContainARankNormalCards(cards)) {
                        AlertsFactory.CreateSaleOverARankNormalCard(CameraHelper.AlertLayer, (sender2, index2) => {
                            callback(sender2.IsSelectPositive);
                        });
                    } else {
                        callback(sender.IsSelectPositive);
                    }
                }
                else {
                    callback(false);
                    return;
                }
            });
        }
        public static void ConfirmSaleCardsAlert(List<ImmutableCardModel> list, Action<bool> callback)
        {
            // An empty selection shows a cannot-sell alert and reports false however that alert is
            // closed.
            if (list.Count == 0)
            {
                AlertsFactory.CreateCantSaleForEmpty(CameraHelper.AlertLayer, (alert, index) => { callback(false); });
                return;
            }

            // Only one alert is shown either way: the matching-card alert takes the place of the
            // plain one.
            if (ContainARankNormalCards(list))
            {
                AlertsFactory.CreateIncludeARankNormalCardsSale(CameraHelper.AlertLayer, (sender, index) =>
                {
                    callback(sender.IsSelectPositive);
                });
            }
            else
            {
                AlertsFactory.CreateSaleCard(CameraHelper.AlertLayer, (sender, index) => {
                    callback(sender.IsSelectPositive);
                });
            }
        }

        /// <summary>
        /// The checks run in a fixed order and the first failure wins. The deck check uses the
        /// selection with the target added. With 16 cards already selected, a protected card still
        /// returns PROTECTED, and an unprotected card reaches MAX_SELECTED only after it passes the
        /// deck, leader and favorite checks.
        /// </summary>
        public static CardDisableReason GetDisableReason(ImmutableCardModel targetCard, List<ImmutableCardModel> selectedSaleCards, DeckValidator deckValidator)
        {
            if (targetCard.IsProtect)
            {
                return CardDisableReason.PROTECTED;
            }
            // The selection is copied, so adding the target leaves the caller's list unchanged.
            var cards = new List<ImmutableCardModel>(selectedSaleCards);
            cards.Add(targetCard);
            if (!deckValidator.IsCreatableNormalDeck(cards))
            {
                return CardDisableReason.DECK;
            }
            if (deckValidator.IsUsingLeaderCard(targetCard))
            {
                return CardDisableReason.LEADER;
            }
            if (UserManager.Instance.User.Favorite.IsExist (targetCard)) {
                return CardDisableReason.FAVORITE;
            }
            if (selectedSaleCards.Count >= MAX_SALE_CARDS)
            {
                return CardDisableReason.MAX_SELECTED;
            }
            return CardDisableReason.OK;
        }

        /// <summary>
        /// A blocked card shows its alert and answers false when that alert closes. An allowed card
        /// answers true at once when useConfirm is false or when no warning applies. Otherwise all
        /// warnings appear in one alert, and that alert's choice becomes the answer.
        /// </summary>
        public static void ShowDisableSaleCheckAlertIfRequired(DisplayObjectContainer container_mc, ImmutableCardModel targetCard, List<ImmutableCardModel> selectedSaleCards, DeckValidator deckValidator, bool useConfirm, Action<bool> callback) 
        {
            var disableReason = GetDisableReason (targetCard, selectedSaleCards, deckValidator);
            if (disableReason != CardDisableReason.OK) {
                ShowDisableReasonAlert (CameraHelper.AlertLayer, disableReason, targetCard, deckValidator, (alert, index) => {
                    callback(false);
                });
                return;
            }
            if (!useConfirm) {
                callback(true);
                return;
            }
            // Each warning that applies is added as its own line: the card is busy in a named
            // deck, it is set as a helper, or it has HP or attack plus values.
            var message = string.Empty;
            if (targetCard.IsBusy) {
                message += string.Format("{0}で使用中です。\n", deckValidator.GetUsingDeckName (targetCard));
            }
            if (UserManager.Instance.User.Helper.IsExist (targetCard)) {
                message += "助っ人駒に指定中です。\n";
            }
            if (targetCard.HPPlus > 0 || targetCard.AttackPlus > 0) {
                message += "この駒にはプラス値が付与されています。\n";
            }

			if (string.IsNullOrEmpty (message)) {
				callback (true); 
				return;
			}
			AlertsFactory.CreateSaleCardStateCheck (CameraHelper.AlertLayer, message, (a, i) => {
				callback (a.IsSelectPositive);
			});
        }

        static void ShowDisableReasonAlert(DisplayObjectContainer container_mc, CardDisableReason reason, ImmutableCardModel targetCard, DeckValidator deckValidator, Action<IAlert, int> closeCallback)
        {
            // OK shows nothing and does not call closeCallback. A reason not handled below only
            // logs an error, and closeCallback is not called then either.
            if(reason == CardDisableReason.OK) {
                return;
            }
            switch (reason) {
            case CardDisableReason.MAX_SELECTED:
                AlertsFactory.CreateCantSaleForTooMany (container_mc, SaleValidator.MAX_SALE_CARDS, closeCallback);
                break;
            case CardDisableReason.LEADER:
                AlertsFactory.CreateCantSaleForUsingLeaderCard (container_mc, deckValidator.GetUsingDeckNameAsLeader (targetCard), closeCallback);
                break;
            case CardDisableReason.FAVORITE:
                AlertsFactory.CreateCantSaleForFavoriteCard (container_mc, closeCallback);
                break;
            case CardDisableReason.DECK:
                AlertsFactory.CreateCantSaleForCreateDeck (container_mc, closeCallback);
                break;
            case CardDisableReason.PROTECTED:
                AlertsFactory.CreateCantSaleForProtect (container_mc, closeCallback);
                break;
            default:
                Debug.LogError ("Invalid sale reason.Check your logic.\n" + reason);
                break;
            }
        }
    }
}
