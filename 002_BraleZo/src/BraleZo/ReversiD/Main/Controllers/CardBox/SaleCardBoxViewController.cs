/*
 * Lets the user pick cards from the card box and sell them. The hooks CreateCardBoxView,
 * AddCardBoxView and OnDeckListRetrieved build a SaleView, pre-check a card passed in navigation
 * options, and build a DeckValidator from the deck type list. Picked cards are held in mSaleCards
 * and mirrored in the SaleView strip. Each check or uncheck revalidates the visible thumbnails
 * with SaleValidator, because whether a card can be sold depends on what is already picked.
 * Confirming shows one of two confirmation alerts and then sends the set. On success the server's
 * rewards are merged, the sold cards are removed from the deck list, the filtered box and the
 * validator, a completion alert is shown, and the selection is cleared.
 */
using System;
using UnityEngine;
using pumpkin.events;
using pumpkin.display;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using LayoutUtils = BraleZo.ReversiD.Utils.LayoutUtils;

namespace BraleZo.ReversiD.Main.Controllers.CardBox
{
    public class SaleCardBoxViewController : CardBoxViewController
    {
        //=========================================================================================
        // Member
        //=========================================================================================
        private DeckValidator mDeckValidator;
        /// <summary>
        /// The cards queued for sale, matched by UqId. It stays in step with the SaleView strip
        /// through Check, Uncheck and ClearSaleCards.
        /// </summary>
        private MutableCardBoxModel mSaleCards;
        private SaleView mSaleView_mc;

        
        //=========================================================================================
        // Constructor / Destructor
        //=========================================================================================
        public SaleCardBoxViewController(DisplayObjectContainer container) : base(container)
        {
            Content = Content.CARD_BOX_SALE;
            Title = "売却";

            // Starts empty, so confirming before any pick shows the empty-sale alert.
            mSaleCards = new MutableCardBoxModel();
        }


        //=========================================================================================
        // Public Methods
        //=========================================================================================
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }


        //=========================================================================================
        // Abstract Methods
        //=========================================================================================
        protected override void DelegateSelectCard(CardBoxView sender, int index, CardThumbnail thumb)
        {
            // long touch
            if (thumb.IsLongTouch) {
                // A long touch only opens the detail modal and never changes the checked state.
                PresentCardDetail(thumb);
                return;
            }

            // touch
            if (thumb.Checked) {
                // thumb.Checked is set by UpdateThumbnail from mSaleCards, so this toggles the
                // card by its current membership in the set.
                Uncheck(thumb.Card);
            } else {
                // Checking goes through validation and possibly a confirm dialog; the card is
                // added only if that reports it checkable.
                ConfirmThenCheck(thumb.Card);
            }

        }
        protected override void DelegateAppearCards(CardBoxView sender, int index, CardThumbnail thumb)
        {
            // Every thumbnail scrolled into view gets its disable reason and checked mark
            // recomputed against the current picks.
            UpdateThumbnail(thumb);
        }
        protected override CardBoxView CreateCardBoxView()
        {
            mSaleView_mc = new SaleView(16, mDeckList.DeckCount, 
                delegate(SaleView sender) {
                    // The first callback is the sell button and the second is the clear button.
                    ComfirmSaleCards();
                },
                delegate(SaleView sender) {
                    ClearSaleCards();
                }
            );
            return mSaleView_mc;
        }
        protected override void AddCardBoxView()
        {
            base.AddCardBoxView();

            // This runs after the base has added the view, so mSaleView_mc exists when the
            // navigation option triggers Check.
            CheckNavigationOptions();
        }
        protected override void OnDeckListRetrieved(MutableCardDeckTypeListModel deckTypeList)
        {
            mDeckValidator = new DeckValidator(deckTypeList);
        }
        // 選択済みにする（DetailView->図鑑->売却で來たとき）
        private void CheckNavigationOptions()
        {
            // Without options or a card UqId there is nothing to pre-check.
            if (mNavigationOptions == null || mNavigationOptions.CardUqId == null) {
                return;
            }

            // targetカードのindexを探す
            int index = mDeckList.CardBox.SearchIndexByUqId(mNavigationOptions.CardUqId);
            if (index < 0) {
                // If the card is not in the box, it is skipped without any alert.
                return;
            }
            
            ImmutableCardModel card = mDeckList.CardBox[index];

            // 確認ダイアログを挟んでチェックをつける
            ConfirmThenCheck(card, false);
            // Cleared so a later AddCardBoxView does not try to pre-check the same card again.
            mNavigationOptions = null;
        }
        
        private void ComfirmSaleCards()
        {
            if (mSaleCards.Count == 0) {
                AlertsFactory.CreateCantSaleForEmpty(CameraHelper.AlertLayer);
                return;
            }

            // Aランク含んでいたらメッセージをだしわける
            bool containARank = mSaleCards.ContainARankCards;
            // Both alerts send only when the positive button is chosen; they differ only in the
            // message shown when an A-rank card is included.
            if (containARank) {
                AlertsFactory.CreateIncludeARankSale(CameraHelper.AlertLayer, 
                    (IAlert sender, int index) => {
                        if (sender.IsSelectPositive) {
                            SendSaleCards();
                        }
                    }
                ); 
            } else {
                AlertsFactory.CreateSaleCard(CameraHelper.AlertLayer, 
                    (IAlert sender, int index) => {
                        if (sender.IsSelectPositive) {
                            SendSaleCards();
                        }
                    }
                );  
            }
        }

        private void SendSaleCards()
        {
            // dist api
            var api = new CardBoxSaleAPI(UserManager.Instance.Session);
            api.RegisterCallback(delegate(AppAPI sender, ImmutableCardBoxModel saledCards, ImmutableDistRewardsModel result) {
                MainScene.Instance.Unlock();
                AudioManager.PlayAudioEvent("sfx_sys009");


                // 報酬処理
                UserManager.Instance.MergeDistRewards(result);

                // mSaleCards still holds the sold cards here, because ClearSaleCards runs only at
                // the end, so every sold UqId is removed from all three models.
                foreach (ImmutableCardModel card in mSaleCards) {
                    mDeckList.RemoveCardByUqId(card.UqId);
                    mFilteredCardBox.RemoveCardByUqId(card.UqId);
                    mDeckValidator.RemoveCardByUqId(card.UqId);
                }


                // alert 

                //複数売却しているかもしれないので、売却しに行く前とかえってきた後で、ゴールドを取得して、
                //その差分で報酬獲得を表示する。
                long gold = result.Gold != null ? result.Gold.After - result.Gold.Before : 0;
                long coin = result.ReverseCoin != null ? result.ReverseCoin.After - result.ReverseCoin.Before : 0;
                // The count is read before ClearSaleCards empties the set.
                AlertsFactory.CreateSaleCardCompleted(CameraHelper.AlertLayer, mSaleCards.Cards.Count, gold, coin);

                ClearSaleCards();
            }, delegate(AppAPI sender, APIError apiError) {
                MainScene.Instance.Unlock();

                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "閉じる");
            });
            MainScene.Instance.Lock(true);
            // The whole queued set is sent in one request.
            api.Send(mSaleCards);
        }

        private void ClearSaleCards()
        {
            // The model is emptied first so the thumbnail reload reads an empty set and drops
            // every check; then the strip is cleared.
            mSaleCards.ClearAll();

            mSaleView_mc.ReloadVisibleThumbnails();
            mSaleView_mc.ClearCards();
        }
        

        //=========================================================================================
        // View / Presented View Methods
        //=========================================================================================
        private void PresentCardDetail(CardThumbnail thumb)
        {
            // When the modal closes, the cell is reloaded, because its card may have been changed
            // in the detail view.
            PresentModalCardDetailView(thumb.Card as MutableCardModel, null, true, mDeckValidator, delegate {
                // cellを更新する
                mSaleView_mc.ReloadVisibleThumbnailAtIndex(thumb.Index);

                // 売却可能になってたら下のカードからはずす
                if (thumb.Card.IsProtect && mSaleCards.ContainsByUqId(thumb.Card.UqId)) {
                    Uncheck(thumb.Card);
                }
            });
        }
        private void ConfirmThenCheck(ImmutableCardModel card, bool useConfirm = true) 
        {
            // The alert layer, the current picks and the validator decide whether the card may be
            // added. Check runs only on a true result.
            SaleValidator.ShowSaleValidationAlertIfRequired(CameraHelper.AlertLayer, card, mSaleCards.Cards, mDeckValidator, useConfirm, delegate(bool checkable) {
                if (checkable) {
                    Check(card);
                }
            });
        }

        private void Check(ImmutableCardModel card)
        {
            mSaleCards.AddCard(card, true);
            mSaleView_mc.AddSaleCard(card);
            // Adding a card can change which other cards may be sold, so every visible thumbnail
            // is rechecked.
            UpdateVisibleThumbnails();
        }
        private void Uncheck(ImmutableCardModel card)
        {
            mSaleCards.RemoveCardByUqId(card.UqId);
            mSaleView_mc.RemoveSaleCard(card);
            UpdateVisibleThumbnails();
        }

        private void UpdateVisibleThumbnails()
        {
            foreach (var thumb in mSaleView_mc.GetVisibleThumbnails()) {
                UpdateThumbnail(thumb);
            }
        }
        private void UpdateThumbnail(CardThumbnail thumb)
        {
            // The disable reason depends on the current picks, so it must be recomputed after any
            // change to mSaleCards.
            CardDisableReason disableReason = SaleValidator.ValidateSale(thumb.Card, mSaleCards.Cards, mDeckValidator);
            thumb.DisableReason = disableReason;
            thumb.Checked = mSaleCards.ContainsByUqId(thumb.Card.UqId);
        }
    }
}
