/*
 * Card-box screen for swapping one card in a deck. The constructor records the card being replaced
 * and a mutable copy of the deck. Each valid tap swaps the slot holding the currently selected
 * card for the tapped card and refreshes the totals. The done button sends the copy through
 * SetDeckAPI unless the selected card is back to the original; on success it writes the copy into
 * the shared list and pops the screen. DelegateAppearCards sets each thumbnail's disable reason,
 * check mark and leader flag against the copy.
 */
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.Deck;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Controllers.CardBox
{
	public class DeckEditCardViewController : CardBoxViewController
	{
		//--------------------------------------
		// MEMBER METHODS
		//--------------------------------------
		public DeckEditCardViewController(AppDisplayObjectContainer container, MutableCardDeckListModel deckList, int deckNo, int selectedCardIndex)
			: base(container, deckList)
		{
			Content = Content.DECK_EDIT;
			Title = "駒を変更";
			
			// mOriginalCard stays fixed so the done button can tell whether anything changed;
			// mSelectedCard follows whichever card currently fills the edited slot.
			mOriginalCard = mSelectedCard = mDeckList[deckNo - 1][selectedCardIndex];
			// All edits go to this copy; mDeckList itself changes only after a successful
			// SetDeckAPI call.
			mTmpEditingDeck = mDeckList[deckNo - 1].MutableCopy();
		}
		
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN)
		{
			base.Appear(animated, destinationContent);
			
			UpdateStatus();
		}
		
		public override void DelegateSelectCard(CardBoxView sender, int index, CardThumbnail thumb)
		{
			base.DelegateSelectCard(sender, index, thumb);
			
			// Long touches are handled by the base class call above and go no further.
			if(thumb.IsLongTouch)
			{
				return;
    		}
    		
    		// 変更カードと同じカードが選択された時 return。
    		if(thumb.Card.UqId == mSelectedCard.UqId)
  				return;
  			
			// Only thumbnails marked OK can be swapped in; any other reason shows an alert.
			if(thumb.DisableReason != CardDisableReason.OK)
			{
				ShowDisableReason(thumb.DisableReason, thumb.Card);
				return;
			}
			
			// The slot is found by the current card's UqId because each swap replaces it; for
			// example, if slot 2 held A and B was tapped, the next tap searches for B.
			int selectedCardIndex = mTmpEditingDeck.CardBox.SearchIndexByUqId(mSelectedCard.UqId);
			if(selectedCardIndex < 0)
			{
				Debug.LogError("somthing wrong.");
			}
			mTmpEditingDeck.ChangeCard(selectedCardIndex, thumb.Card);
			mSelectedCard = thumb.Card;
			UpdateStatus();
		}
		
		public void DelegateAppearCards(CardBoxView sender, int index, CardThumbnail thumb)
		{
			// This sets the state each thumbnail shows as it comes into view.
			thumb.DisableReason = ValidateSelectable(thumb.Card);
			thumb.Checked = thumb.Card.UqId == mSelectedCard.UqId;
			thumb.IsLeaderCard = thumb.Card.UqId == mTmpEditingDeck.LeaderCardUqId;
		}
		
		protected override CardBoxView CreateCardBoxView()
		{
			mEditView_mc = new DeckEditCardView(
				mSelectedCard,
				(DeckEditCardView sender)=>{
					// Swapping A to B and then back to A leaves the selected card equal to the
					// original, so no request is sent.
					if(mSelectedCard.UqId == mOriginalCard.UqId)
					{
						// 完了ボタン押下時に駒が変更されていない場合はWebAPIを叩かない
						NavigationController.PopViewController();
						return;
					}
					RegisterEditDeck();
				}
			);
			return mEditView_mc;
		}

		private void RegisterEditDeck()
		{
			SetDeckAPI api = new SetDeckAPI(UserManager.Instance.Session);
			api.RegisterCallback(
				(AppAPI sender, ImmutableCardDeckModel deck) => {
					MainScene.Instance.Unlock();
					
					// The edited copy replaces the deck in the shared list only after the server
					// accepts it.
					mDeckList.ChangeCardDeck(mTmpEditingDeck);
					NavigationController.PopViewController();
				},
				(AppAPI sender, APIError apiError) => {
					MainScene.Instance.Unlock();
					Debug.LogError( apiError );
					AlertsFactory.CreateAPIError(
						CameraHelper.AlertLayer,
						apiError,
						(IAlert alert, int index) => {},
						"閉じる"
					);	
				}
			);
			MainScene.Instance.Lock(true);
			api.Send(mTmpEditingDeck);
		}
		
		private void UpdateStatus()
		{
			// The visible thumbnails are reloaded, then the view gets the selected card and the
			// copy's HP, cost and attack totals.
			mEditView_mc.ReloadVisibleThumbnails();
			mEditView_mc.Update(mSelectedCard, mTmpEditingDeck.HPTotal, mTmpEditingDeck.CostTotal, mTmpEditingDeck.AttackTotal);
		}
		
		private CardDisableReason ValidateSelectable(ImmutableCardModel card)
		{
			// The selected card is itself in the deck and would get BUSY here, but
			// DelegateSelectCard returns on a same-UqId tap before it checks the reason.
			if(mTmpEditingDeck.Contains(card.UqId))
			{
				return CardDisableReason.BUSY;
			}
			
			// The same-card limit is checked with mSelectedCard as the card that would leave the
			// deck.
			if(mTmpEditingDeck.InvalidSameCardLimit(card, mSelectedCard))
			{
				return CardDisableReason.SAME_CARD_LIMIT;
			}
			
			int maxCost = UserManager.Instance.User.MaxCost;
			// The cost limit is the user's MaxCost, checked as if mSelectedCard were swapped out
			// for the candidate card.
			if(mTmpEditingDeck.ValidMaxCost(maxCost, mSelectedCard, card) == false)
			{
				return CardDisableReason.MAX_COST;
			}
			
			return CardDisableReason.OK;
		}
		
		private void ShowDisableReason(CardDisableReason reason, ImmutableCardModel card)
		{
			DisplayObjectContainer alertLayer = CameraHelper.AlertLayer;
			
			switch (reason)
			{
			case CardDisableReason.BUSY:
				AlertsFactory.CreateCantEditDeckReasonBusy(alertLayer, null);
				break;
			case CardDisableReason.SAME_CARD_LIMIT:
				AlertsFactory.CreateCantEditDeckReasonSameCardLimit(alertLayer, card.DeckLimitCount, null);
				break;
			case CardDisableReason.MAX_COST:
				AlertsFactory.CreateCantEditDeckReasonMaxCostMax(alertLayer, null);
				break;
			// Callers only pass reasons other than OK, so this branch just logs an error.
			default:
				Debug.LogError("Invalid disable reason.Check your logic.");
				break;
			}
		}
		//--------------------------------------
		// INSTANCE VALIABLES
		//--------------------------------------
		
		private MutableCardDeckModel mTmpEditingDeck;
		
		// カード変更が発生したかどうかのためのカード情報
		private ImmutableCardModel mOriginalCard;

		//--------------------------------------
		// ACCESSORS
		//--------------------------------------
		private DeckEditCardView mEditView_mc;
	}
}
