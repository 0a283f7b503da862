/*
 * Replaces one card of a deck with another card from the box. The constructor records the original
 * card and the current selection, and takes a mutable copy of the deck. Each valid tap swaps the
 * current selection for the tapped card inside that copy and refreshes the totals. Confirming pops
 * straight away if the selection is back to the original card. Otherwise it sends the copy with
 * SetDeckAPI and, on success, writes it into the shared deck list and validator. Thumbnails are
 * marked selectable, checked or leader against the copy, and event decks also show special info.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Controllers.CardBox;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.Deck;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using AppDisplayObjectContainer = BraleZo.ReversiD.Views.AppDisplayObjectContainer;
using LayoutUtils = BraleZo.ReversiD.Utils.LayoutUtils;

namespace BraleZo.ReversiD.Main.Controllers.Deck
{
    public class DeckEditCardViewController : CardBoxViewController
    {
        //=========================================================================================
        // Member
        //=========================================================================================
        private MutableCardDeckModel mTmpEditingDeck; // 編集用にコピーしたdeck
        private DeckValidator mDeckValidator;
        private ImmutableCardModel mOriginalCard;
        private DeckEditCardView mEditView_mc;

        
        //=========================================================================================
        // Constructor / Destructor
        //=========================================================================================
        public DeckEditCardViewController(AppDisplayObjectContainer container, MutableCardDeckListModel deckList, DeckValidator deckValidator, int deckNo, int selectedCardIndex) : 
            base(container, deckList)
        {
            Content = Content.DECK_EDIT;
            Title = "駒を変更";

            // デッキから選択させ、モデルをコピーして変更できるようにする
            mOriginalCard = mSelectedCard = mDeckList[deckNo - 1][selectedCardIndex];
            mTmpEditingDeck = mDeckList[deckNo - 1].MutableCopy();
            mDeckValidator = deckValidator;
        }


        //=========================================================================================
        // Public Methods
        //=========================================================================================
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            // The special-info sync engine is started only for non-normal deck lists, which are
            // also the only ones whose thumbnails get special info.
            if (!mDeckList.IsNormal) {
                CardThumbnailSpecialInfo.StartSyncEngine();
            }
            base.Appear(animated, destinationContent, navigationOptions);

            // Runs after base.Appear and uses mEditView_mc, so it relies on the view having been
            // built by then.
            UpdateStatus();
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
            ImmutableCardModel card = thumb.Card;

            if (thumb.IsLongTouch) {
                // 詳細表示
                CardSpecialInfo specialInfo = mDeckList.GetCardSpecialInfo(card);
                // After the detail modal closes, only the touched cell is reloaded.
                PresentModalCardDetailView(card as MutableCardModel, specialInfo, true, mDeckValidator, delegate {
                    mCardBoxView_mc.ReloadVisibleThumbnailAtIndex(index);
                });
                return;
            } 

            // cancel
            if (thumb.Card.UqId == mSelectedCard.UqId) {
                return;
            }

            // selectable
            if (thumb.DisableReason != CardDisableReason.NONE) {
                ShowDisableReasonAlert(thumb.DisableReason, thumb.Card);
                return;
            }

            // change card
            mTmpEditingDeck.ChangeCard(mSelectedCard, thumb.Card);
            mSelectedCard = thumb.Card;
            UpdateStatus();
        }
        protected override void DelegateAppearCards(CardBoxView sender, int index, CardThumbnail thumb)
        { 
            // Validity is judged against the copy with the current selection excluded, so it
            // changes as the user swaps cards.
            thumb.DisableReason = ValidateSelectable(thumb.Card);
            thumb.Checked = thumb.Card.UqId == mSelectedCard.UqId;
            // The leader is read from the copy's LeaderCardUqId.
            thumb.IsLeaderCard = thumb.Card.UqId == mTmpEditingDeck.LeaderCardUqId;

            if (!mDeckList.IsNormal) {
                thumb.UpdateSpecialInfo(mDeckList.GetCardSpecialInfo(thumb.Card));
            }
        }
        protected override CardBoxView CreateCardBoxView()
        {
            // Normal decks get TAB_BAR_H as the height passed to the view; any other type gets 0.
            float deckViewHeight = mTmpEditingDeck.Type == DeckType.NORMAL ? LayoutUtils.TAB_BAR_H : 0.0f;

            mEditView_mc = new DeckEditCardView(deckViewHeight, mDeckList.DeckCount, mSelectedCard, delegate(DeckEditCardView sender) {
                // The comparison is against the original card, so going A to B and back to A sends
                // no request.
                if (mSelectedCard.UqId == mOriginalCard.UqId) {
                    // 変更が無ければAPI呼ばない
                    NavigationController.PopViewController();
                } else {
                    // API
                    RegisterEditDeck();
                }
            });
            return mEditView_mc;
        }

        private void RegisterEditDeck()
        {
            var api = new SetDeckAPI(UserManager.Instance.Session);
            api.RegisterCallback(delegate (AppAPI sender, ImmutableCardDeckModel deck) {
                MainScene.Instance.Unlock();

                // The same copy that was sent is stored in the shared list only after the server
                // accepts it.
                mDeckList.ChangeCardDeck(mTmpEditingDeck);
   
                if (mDeckValidator != null) {
                    mDeckValidator.ChangeCardDeck(mTmpEditingDeck);
                }

                NavigationController.PopViewController();
                    
            }, delegate (AppAPI sender, APIError apiError) {
                MainScene.Instance.Unlock();

                // ここ特殊処理！！
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, delegate (IAlert alert, int index) {
                    // After the error alert is closed, the screen pops only for cancelable
                    // statuses; otherwise the edit stays open.
                    if (APIStatusHelper.IsSetDeckCancelableError(apiError.Status)) {
                        NavigationController.PopViewController();
                    } 
                }, "閉じる");
            });
            MainScene.Instance.Lock(true);
            api.Send(mTmpEditingDeck);
        }
        
        private void UpdateStatus()
        {
            mEditView_mc.ReloadVisibleThumbnails();
            // HP, cost and attack totals come from the edited copy, and max cost comes from the
            // copy's type info.
            mEditView_mc.Update(mSelectedCard, mTmpEditingDeck.GetHPTotal(), mTmpEditingDeck.GetCostTotal(), mTmpEditingDeck.GetAttackTotal(), mTmpEditingDeck.TypeInfo.MaxCost);
        }

        private CardDisableReason ValidateSelectable(ImmutableCardModel card)
        {
            return mTmpEditingDeck.SelectableCard(card, mSelectedCard);
        }
        private void ShowDisableReasonAlert(CardDisableReason reason, ImmutableCardModel card)
        {
            DisplayObjectContainer container = CameraHelper.AlertLayer;
            switch (reason) {
                case CardDisableReason.BUSY:
                    AlertsFactory.CreateCantEditDeckReasonBusy(container);
                    break;
                case CardDisableReason.SAME_CARD_LIMIT:
                    AlertsFactory.CreateCantEditDeckReasonSameCardLimit(container, card.DeckLimitCount);
                    break;
                case CardDisableReason.MAX_COST:
                    AlertsFactory.CreateCantEditDeckReasonMaxCostMax(container);
                    break;
                default:
                    // Only BUSY, SAME_CARD_LIMIT and MAX_COST have alerts; any other reason just
                    // logs an error and shows nothing.
                    Debug.LogError("Invalid disable reason.Check your logic.");
                    break;
            }
        }
    }
}
