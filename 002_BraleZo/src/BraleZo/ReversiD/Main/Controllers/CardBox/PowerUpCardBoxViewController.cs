/*
 * Lists the card box for choosing a base card to power up. Thumbnails are marked disabled by the
 * static ValidatePowerUp check. A long touch opens card details, and a tap runs the power-up
 * validation alert before pushing the power-up screen with the validator and deck list. A card
 * UqId in the navigation options triggers the same push once the card box view is added.
 */
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Models;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers.CardBox
{
    public class PowerUpCardBoxViewController : CardBoxViewController
    {
        /// <summary>
        /// Created in OnDeckListRetrieved; long-touch details read its DeckValidator, so it must be
        /// built before a long touch.
        /// </summary>
        private PowerUpValidator mPowerUpValidator;

        public PowerUpCardBoxViewController(DisplayObjectContainer container) : base(container, null)
        {
            Content = global::Content.CARD_BOX_POWER_UP_TOP;
            Title = "強化 ベース駒選択";
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected override void DelegateSelectCard(CardBoxView sender, int index, CardThumbnail thumb)
        {
            var card = thumb.Card;

            if (thumb.IsLongTouch)
            {
                var special = mDeckList.GetCardSpecialInfo(card);

                PresentModalCardDetailView(card as MutableCardModel, special, true, mPowerUpValidator.DeckValidator, delegate {
                    // Only the touched thumbnail is reloaded after the detail closes.
                    mCardBoxView_mc.ReloadVisibleThumbnailAtIndex(index);
                });
            }
            else
            {
                PushPowerUpTopViewControllerIfPossible(card);
            }
        }

        protected override void DelegateAppearCards(CardBoxView sender, int index, CardThumbnail thumb)
        {
            // The disable state comes from the card alone, not from the deck list.
            thumb.DisableReason = PowerUpValidator.ValidatePowerUp(thumb.Card);
        }

        protected override void AddCardBoxView()
        {
            base.AddCardBoxView();

            // Navigation options are checked in the callback passed with the panel check.
            ShowLiliaNavPanelIfRequired(Common.LiliaStatusBit.POWER_UP, () => CheckNavigationOptions());
        }

        protected override void OnDeckListRetrieved(MutableCardDeckTypeListModel deckTypeList)
        {
            mPowerUpValidator = new PowerUpValidator(deckTypeList);
        }

        private void CheckNavigationOptions()
        {
            // Nothing happens unless the options carry a card UqId.
            if (mNavigationOptions == null || mNavigationOptions.CardUqId == null) return;

            var index = mDeckList.CardBox.SearchIndexByUqId(mNavigationOptions.CardUqId);
            // A UqId not found in the card box leaves the options in place.
            if (index < 0) return;

            var card = mDeckList.CardBox[index];
            PushPowerUpTopViewControllerIfPossible(card);
            // Options are cleared after the push request, so the jump runs once.
            mNavigationOptions = null;
        }

        private void PushPowerUpTopViewControllerIfPossible(ImmutableCardModel card)
        {
            // The push happens only if the validation callback reports possible; otherwise nothing
            // changes, including mSelectedCard.
            PowerUpValidator.ShowValidationPowerUpAlertIfRequired(CameraHelper.AlertLayer, card, possible =>
            {
                if (!possible)
                    return;

                mSelectedCard = card;

                var nextVC = new PowerUpViewController(NavigationController.ContentView, mPowerUpValidator, mDeckList, mSelectedCard as MutableCardModel);
                NavigationController.PushViewController(nextVC);
            });
        }
    }
}
