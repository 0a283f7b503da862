/*
 * Swaps one card of a deck. The screen keeps the card that was originally in the chosen slot and
 * the currently picked card, and applies each pick to a mutable copy of the deck. A status view
 * shows the copy's HP, cost and attack totals against the active assist's cost. Thumbnails are
 * marked disabled through the inherited assist checks. Completing runs the cost and assist checks,
 * pops without a request when the pick is unchanged, and otherwise sends the copy with SetDeckAPI
 * and hands it to the DeckValidator on success.
 */
using System;

using pumpkin.display;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

using BraleZo.ReversiD.Utils;

using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Helpers;

using BraleZo.ReversiD.Alerts;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class DeckEditCardViewController : DeckAssistableViewController
	{
		/// <summary>
		/// The card originally in the edited slot. The current pick starts as this same object, and
		/// UpdateStatus treats the two being the same object as no change.
		/// </summary>
		private ImmutableCardModel mOriginalCard;
		private ImmutableCardModel mSelectedCard;

		private SwitchCardStatusView mStatus_mc;

		/*
		 * Constructors
		 */
		public DeckEditCardViewController(DisplayObjectContainer container, DeckType navigationBarDeckType, DeckValidator deckValidator, int targetDeckNo, int selectedCardIndex, float bottomMargin) : base(container, navigationBarDeckType, deckValidator, bottomMargin)
		{
			Content = Content.DECK_EDIT;
			Title = "駒を変更";

			// Both deck lookups take the one-based deck number, so deck 1 reads TargetDeckList[0].
			mOriginalCard = mSelectedCard = TargetDeckList[targetDeckNo - 1][selectedCardIndex];
			mTmpEditingDeck = TargetDeckList[targetDeckNo - 1].MutableCopy();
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

		/*
		 * Super Override
		 */
		protected override float GetCardBoxBottomMargin()
		{
			// Ends the card box where the status view starts. It reads mStatus_mc, which AddViews
			// creates before the tab and card box views.
			return LayoutUtils.STAGE_H - mStatus_mc.y;
		}

		protected override void OnSelectCard(CardThumbnail thumb)
		{
			if (thumb.IsLongTouch) {
				PresentDetail(thumb);
				return;
			}

			if ((mSelectedCard != null) && (thumb.Card.UqId == mSelectedCard.UqId)) { return; }	// 同じカード
			// A disabled card shows the reason instead of becoming the pick.
			if (thumb.DisableReason != CardDisableReason.NONE) {
				ShowDisableReasonAlert(thumb.DisableReason, thumb.Card);
				return;
			}

			// When the working copy is not Usable, the pick is added rather than swapped in for
			// the previous pick.
			if (mTmpEditingDeck.Usable() == false) {
				mTmpEditingDeck.AddCard(thumb.Card);
			} else {
				mTmpEditingDeck.ReplaceCard(mSelectedCard, thumb.Card);
			}
			mSelectedCard = thumb.Card;
			UpdateStatus();
		}

		protected override void DelegateAppearCard(int index, CardThumbnail thumb)
		{
			UpdateThumbnail(thumb);
			// チェックステータスをセット
			thumb.IsLeaderCard = (thumb.Card.UqId == mTmpEditingDeck.LeaderCardUqId);
			// Selectability is judged as replacing the current pick with this card, under the
			// active assist.
			thumb.DisableReason = ValidateSelectable(mSelectedCard, thumb.Card);
			thumb.Checked = (mSelectedCard != null && thumb.Card.UqId == mSelectedCard.UqId);
			// Special info is shown only for non-normal deck lists.
			if (!TargetDeckList.IsNormal) {
				thumb.UpdateSpecialInfo(TargetDeckList.GetCardSpecialInfo(thumb.Card));
			}
		}

		protected override void UpdateDeckAssist(IDeckAssist newAssist)
		{
			base.UpdateDeckAssist(newAssist);
			// A new assist can change disable reasons and the cost ceiling, so thumbnails and
			// status are refreshed.
			UpdateVisibleThumbnails();
			UpdateStatus();
		}

		/*
		 * Private Methods
		 */
		// 生成処理
		private void StartAppearTask()
		{
			AddViews();
			// UpdateStatus needs the status view and card box that AddViews creates, and the
			// assist button needs the card box, so this order is required.
			UpdateStatus();	// 画面更新
			AddDeckAssistButtonIfRequired();
		}

		private void AddViews()
		{
			AddStatusView();	// ステータス更新画面の追加
			AddTabView();		// カードゾーンタブの追加
			AddCardBoxView();	// カード一覧表示部の追加
		}

		// ステータスView
		private void AddStatusView()
		{
			mStatus_mc = new SwitchCardStatusView(CompleteDeck);
			mStatus_mc.SetOriginalCard(mOriginalCard);
			AddToBottomCenter(mStatus_mc, 10.0f);
		}

		private void RemoveStatusView()
		{
			if(mStatus_mc == null){ return; }
			mStatus_mc.Destroy();
			mStatus_mc.parent.removeChild(mStatus_mc);
			mStatus_mc = null;
		}

		/*
		 * 補助メソッド
		 */
		// デッキを完成させる
		private void CompleteDeck()
		{
			if (!ValidateCost()) {
				ShowCostOverAlert();
				return;
			}
			if (!ValidateDeckAssist()) {
				ShowInvalidAssistDeckAlert();
				return;
			}

			// The edit counts as unchanged when there is no pick, or the pick has the same UqId as
			// the original card; then nothing is sent.
			if ((mSelectedCard == null) || ((mOriginalCard != null) && (mSelectedCard.UqId == mOriginalCard.UqId))) {
				NavigationController.PopViewController();		// 何も変化していない場合はそのまま戻る
				return;
			}

			RegisterEditDeck();
		}

		private void RegisterEditDeck()
		{
			SetDeckAPI setDeckAPI = new SetDeckAPI(UserManager.Instance.Session);
			setDeckAPI.RegisterCallback((AppAPI sender, CardDeckModel deck) => {
				MainScene.Instance.Unlock();
				// The validator takes the edited copy only after the server accepts it.
				mDeckValidator.ChangeCardDeck(mTmpEditingDeck);
				NavigationController.PopViewController();
			}, (AppAPI sender, APIError apiError) => {
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (IAlert alert, int index) => {
					// The screen pops only for statuses the helper classes as cancelable;
					// otherwise it stays open after the alert.
					if (APIStatusHelper.IsSetDeckCancelableError(apiError.Status)) {
						NavigationController.PopViewController();
					}
				});
			});
			MainScene.Instance.Lock();
			setDeckAPI.Send(mTmpEditingDeck);
		}

		private void UpdateStatus()
		{
			// This is a reference comparison: while the pick is still the original card object,
			// the status view gets null and shows no replacement card.
			ImmutableCardModel tmpCard = ((mSelectedCard == mOriginalCard) ? null : mSelectedCard);
			mCardBoxView_mc.ReloadVisibleThumbnails();
			mStatus_mc.Update(tmpCard, mTmpEditingDeck.GetHPTotal(), mTmpEditingDeck.GetCostTotal(), mTmpEditingDeck.GetAttackTotal(), mActiveDeckAssist.AssistCost);
			// The complete button follows ValidateCompleteButton, so any deck over cost, or a full
			// deck that breaks the assist rules, cannot be completed.
			mStatus_mc.EnableCompleteButton(ValidateCompleteButton());
		}

		// 詳細表示
		private void PresentDetail(CardThumbnail thumb)
		{
			int index = thumb.Index;
			ImmutableCardModel card = thumb.Card;
			CardSpecialInfo cardSpecialInfo = TargetDeckList.GetCardSpecialInfo(card);
			PresentNavigatablePosessionCardDetail(
				card as MutableCardModel, cardSpecialInfo, true, mDeckValidator,
				(Content toContent, ImmutableCardModel targetCard) => {
				EventDeckModalNavigationController eventDeckModalNavigationController = NavigationController as EventDeckModalNavigationController;
				if(eventDeckModalNavigationController != null) {
					eventDeckModalNavigationController.DismissCallback();
				}
				},
				(ImmutableCardModel saledCard) => {
				if (saledCard != null) {
					RemoveCard(saledCard);
					// The sold card is dropped both from the card box and from the working copy.
					mTmpEditingDeck.RemoveCardByUqId(saledCard.UqId);
					// If the slot's original card was sold, the screen closes.
					if (mOriginalCard == saledCard) {
						NavigationController.PopViewController();
						return;
					}
					// If the current pick was sold, the original card is put back into the working
					// copy and becomes the pick again.
					if (mSelectedCard == saledCard) {
						mSelectedCard = mOriginalCard;
						mTmpEditingDeck.AddCard(mSelectedCard);
					}
					// The screen stays open only while the working copy is still Usable.
					if (mTmpEditingDeck.Usable()) {
						UpdateStatus();
						mCardBoxView_mc.ReloadVisibleThumbnails();
					} else {
						NavigationController.PopViewController();
					}
				} else {
					// When nothing was sold, only the touched thumbnail and the status are
					// refreshed.
					mCardBoxView_mc.ReloadVisibleThumbnailAtIndex(index);
					UpdateStatus();
				}
			});
		}

	}
}
