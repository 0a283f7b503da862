/*
 * A screen for editing one deck from TargetDeckList in bulk. All edits go to a working copy,
 * mTmpEditingDeck. Appear builds the status, tab and card box views and loads the copy's cards
 * into the status view. Tapping thumbnails runs Check or Uncheck, which keep the copy, its leader,
 * the status view, the thumbnails and the totals in step. The status view's three buttons trigger
 * auto-fill, save and clear. Saving sends the copy to the server and hands it to the validator
 * only after success.
 */
using System;
using pumpkin.geom;
using pumpkin.display;
using pumpkin.events;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class DeckEditCardsViewController : DeckAssistableViewController
	{
		/// <summary>
		/// Created in AddStatusView during Appear and set to null on Disappear.
		/// GetCardBoxBottomMargin and UpdateDeckStatus dereference it, so they rely on the screen
		/// being shown.
		/// </summary>
		private DeckEditCardsStatusView mStatus_mc;
		
		public DeckEditCardsViewController(DisplayObjectContainer container, DeckType navigationBarDeckType, DeckValidator deckValidator, int targetDeckNo, float contentBottomMargin)
			: base(container, navigationBarDeckType, deckValidator, contentBottomMargin)
		{
			Content = global::Content.DECK_EDIT;
			Title = "まとめて変更";
			// targetDeckNo is 1-based: deck number 1 reads index 0. The list itself is not written
			// here; edits stay in mTmpEditingDeck until RegisterEditDeck succeeds.
			mTmpEditingDeck = TargetDeckList[targetDeckNo - 1].MutableCopy();
			if (mTmpEditingDeck.IsEmpty()) {
				mTmpEditingDeck.ClearAll();
			}
			mDeckValidator = deckValidator;
		}
		
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			StartAppearTask();
		}
		
		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
			RemoveStatusView();
		}
		
		protected override float GetCardBoxBottomMargin()
		{
			// The card box ends where the status view begins. For example, with STAGE_H 960 and a
			// status view at y 800, the margin is 160.
			return LayoutUtils.STAGE_H - mStatus_mc.y;
		}
		
		protected override void OnSelectCard(CardThumbnail thumb)
		{
			// A long touch only opens the card detail and never toggles the selection.
			if (thumb.IsLongTouch) {
				PresentDetail(thumb);
				return;
			}
			if (thumb.Checked) {
				Uncheck(thumb.Card);
				CheckTutorial();
			} else {
				ConfirmThenCheck(thumb);
			}
		}
		
		protected override void DelegateAppearCard(int index, CardThumbnail thumb)
		{
			UpdateThumbnail(thumb);
		}
		
		protected override void UpdateDeckAssist(IDeckAssist newAssist)
		{
			base.UpdateDeckAssist(newAssist);
			UpdateVisibleThumbnails();
			UpdateDeckStatus();
		}
		
		protected override void UpdateThumbnail(CardThumbnail thumb)
		{
			base.UpdateThumbnail(thumb);
			thumb.IsLeaderCard = mTmpEditingDeck.LeaderCardUqId == thumb.Card.UqId;
			// The result is cached on the thumbnail, and ConfirmThenCheck reads it before allowing
			// a check.
			thumb.DisableReason = ValidateSelectable(null, thumb.Card);
			thumb.Checked = mTmpEditingDeck.Contains(thumb.Card.UqId);
			// Per-card special info is shown only for decks that are not of the normal kind.
			if (!TargetDeckList.IsNormal) {
				thumb.UpdateSpecialInfo(TargetDeckList.GetCardSpecialInfo(thumb.Card));
			}
		}
		
		private void StartAppearTask()
		{
			AddViews();
			// The fresh status view starts empty, so the copy's existing cards are replayed into
			// it before the totals are computed.
			foreach (ImmutableCardModel card in mTmpEditingDeck) {
				mStatus_mc.AddCard(card);
			}
			UpdateDeckStatus();
			// This runs after AddViews, because the tutorial needs the bounds of the status view's
			// auto button.
			CheckTutorial();
			AddDeckAssistButtonIfRequired();
		}
		
		private void AddViews()
		{
			AddStatusView();
			AddTabView();
			AddCardBoxView();
		}
		
		private void AddStatusView()
		{
			mStatus_mc = new DeckEditCardsStatusView(
				new Action(() => {
					AutoCompleteDeck();
				}),
				new Action(() => {
					CompleteDeck();
				}),
				new Action(() => {
					ClearDeck();
				})
			);
			AddToBottomCenter(mStatus_mc, 10);
		}
		
		private void RemoveStatusView()
		{
			if (mStatus_mc == null) {
				return;
			}
			
			mStatus_mc.Destroy();
			// Destroy runs first, then the view is detached. Nulling the field makes a second
			// Disappear return early.
			mStatus_mc.parent.removeChild(mStatus_mc);
			mStatus_mc = null;
		}
		
		private void PresentDetail(CardThumbnail thumb)
		{
			int index = thumb.Index;
			ImmutableCardModel card = thumb.Card;
			CardSpecialInfo hotDogOrNull = TargetDeckList.GetCardSpecialInfo(card);
			
			// The first callback dismisses the event modal when the navigation controller is of
			// that type. In the second, a non-null card was sold: it is removed from the box and
			// the deck, and all visible thumbnails reload. Otherwise only the thumbnail at the
			// captured index reloads.
			PresentNavigatablePosessionCardDetail(card as MutableCardModel, hotDogOrNull, true, mDeckValidator, (Content toContent, ImmutableCardModel targetCard) => {
				
				EventDeckModalNavigationController deckEventNavi = NavigationController as EventDeckModalNavigationController;
				if (deckEventNavi != null) {
					deckEventNavi.DismissCallback();
				}
				
			}, (ImmutableCardModel saledCard) => {
				if (saledCard != null) {
					RemoveCard(saledCard);
					Uncheck(saledCard);
					mCardBoxView_mc.ReloadVisibleThumbnails();
				} else {
					mCardBoxView_mc.ReloadVisibleThumbnailAtIndex(index);
				}
			});
		}
		
		private void AutoCompleteDeck()
		{
			// The cost check runs before the helper fills the rest of the deck.
			if (!ValidateCost()) {
				ShowCostOverAlert();
				return;
			}
			
			AutoDeckHelperInfo info = AutoDeckHelper.Rest(mActiveDeckAssist, mTmpEditingDeck, mDeckValidator.CardBox);
			if (!info.isSuccess) {
				AlertsFactory.CreateAutoDeckFailure(CameraHelper.AlertLayer, info.errorCode);
				return;
			}
			
			// Cards are checked in the helper's order until the first one that is not selectable.
			// Cards checked before that point stay selected, and each Check refreshes the UI.
			foreach (ImmutableCardModel cardModel in info.deck) {
				CardDisableReason validateState = ValidateSelectable(null, cardModel);
				if (validateState != CardDisableReason.OK) {
					break;
				}
				Check(cardModel);
			}
			
			// A partial fill that leaves the deck unusable shows the best-effort alert, but the
			// cards already checked are kept.
			if (!mTmpEditingDeck.Usable()) {
				AlertsFactory.CreateAutoDeckFailure(CameraHelper.AlertLayer, AlertDefinition.Message.AUTO_DECK_FAILURE_BEST_EFFORT_BUT_ERROR);
			}
		}
		
		private void CompleteDeck()
		{
			if (!ValidateCost()) {
				ShowCostOverAlert();
				return ;
			}
			// The deck must hold exactly 16 cards, so both 15 and 17 are rejected.
			if (mTmpEditingDeck.Count != 16) {
				AlertsFactory.CreateCantEditDeckReasonShortCard(CameraHelper.AlertLayer, 16);
				return ;
			}
			if (!ValidateDeckAssist()) {
				ShowInvalidAssistDeckAlert();
				return ;
			}
			
			RegisterEditDeck();
		}
		
		private void ClearDeck()
		{
			mTmpEditingDeck.ClearAll();
			mCardBoxView_mc.ReloadVisibleThumbnails();
			mStatus_mc.ClearAll();
			CheckTutorial();
		}
		
		private void RegisterEditDeck()
		{
			// The scene stays locked until the API answers, and both callbacks unlock it.
			MainScene.Instance.Lock(true);
			
			SetDeckAPI setDeckAPI = new SetDeckAPI(UserManager.Instance.Session);
			setDeckAPI.RegisterCallback(
				delegate(AppAPI sender, CardDeckModel deck) {
					MainScene.Instance.Unlock();
					// The validator receives the edited deck only after the server accepts it, and
					// then the screen closes.
					mDeckValidator.ChangeCardDeck(mTmpEditingDeck);
					NavigationController.PopViewController();
				},
				delegate(AppAPI sender, APIError apiError) {
					MainScene.Instance.Unlock();
					AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, delegate(IAlert alert, int index) {
						// The screen closes only for set-deck errors that count as cancelable. For
						// any other error it stays open so the user can retry.
						if (APIStatusHelper.IsSetDeckCancelableError(apiError.Status)) { 
							NavigationController.PopViewController();
						}
					}, "閉じる");
				}
			);
			
			setDeckAPI.Send(mTmpEditingDeck);
		}
		
		private void UpdateDeckStatus()
		{
			mStatus_mc.Update(
				mTmpEditingDeck.GetHPTotal(),
				mTmpEditingDeck.GetCostTotal(),
				mTmpEditingDeck.GetAttackTotal(),
				mActiveDeckAssist.AssistCost
			);
			
			mStatus_mc.EnableCompleteButton(ValidateCompleteButton());
			// The max-selected message appears once the deck is full and is cleared otherwise.
			mCardBoxView_mc.UpdateMessage((!mTmpEditingDeck.IsMaxSelected()) ? null : "ErrorsMaxSelected_16");
		}
		
		private void CheckTutorial()
		{
			// The auto-deck tutorial applies only to NORMAL deck lists.
			if (TargetDeckList.Type != DeckType.NORMAL) {
				return;
			}
			
			// デッキが設定されていないかつ「デッキのかんたんじどうへんこうをおこなう」フラグがtrue
			if (!mTmpEditingDeck.Usable() && TutorialHelper.RequiredAutoDeck) {
				UnityEngine.Rect rect = UniSWFUtils.GetBounds(mStatus_mc.AutoButton, mStatus_mc.stage);
				TutorialDeckAutoController.Create(CameraHelper.ModalLayer, rect);
			}
		}
		
		private void ConfirmThenCheck(CardThumbnail thumb)
		{
			if (thumb.DisableReason != CardDisableReason.OK) {
				ShowDisableReasonAlert(thumb.DisableReason, thumb.Card);
				return ;
			}
			Check(thumb.Card);
		}
		
		private void Check(ImmutableCardModel card)
		{
			mTmpEditingDeck.AddCard(card);
			
			// リーダーカード未選択の場合は、選択中のカードをリーダーにする
			if (mTmpEditingDeck.LeaderCardUqId == null) {
				mTmpEditingDeck.ChangeLeaderCard(card.UqId);
			}
			
			mStatus_mc.AddCard(card);
			UpdateVisibleThumbnails();
			UpdateDeckStatus();
		}
		
		private void Uncheck(ImmutableCardModel card)
		{
			mTmpEditingDeck.RemoveCardByUqId(card.UqId);
			
			// リーダーカードを除去する場合は、選択中のカードの先頭をリーダーにする
			if (mTmpEditingDeck.LeaderCardUqId == card.UqId) {
				if (mTmpEditingDeck.Count > 0) {
					mTmpEditingDeck.ChangeLeaderCard(mTmpEditingDeck[0].UqId);
				} else {
					// If no cards remain, the leader is cleared to null. The next Check then makes
					// its card the leader.
					mTmpEditingDeck.ChangeLeaderCard(null);
				}
			}
			
			// The status view, thumbnails and totals refresh in the same order as in Check.
			mStatus_mc.RemoveCard(card);
			UpdateVisibleThumbnails();
			UpdateDeckStatus();
		}
	}
}
