/*
 * Runs a card-box screen where the player picks material cards for one evolution requirement.
 * Picks go into a working copy of the requirement's selected cards. That copy is written back only
 * when the status view's complete callback fires, which then pops the screen. Each thumbnail's
 * selectable state comes from ValidateSelectable, which is re-run on every visible thumbnail after
 * each check or uncheck. The status view must exist before the card box is added, because the
 * box's bottom margin is measured from the status view's position.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class EvolutionNeedCardBoxViewController : AbstractCardBoxViewController
	{
		/// <summary>
		/// The card being evolved; it can never be picked as its own material.
		/// </summary>
		ImmutableCardModel mTargetCard;
		MutableEvolutionCheckModel mEvolutionCheck;
		MutableEvolutionNeedItemModel mTargetNeedItem;
		/// <summary>
		/// Cards already taken as material by other requirements; they count toward the
		/// deck-creatability check but are never selectable here.
		/// </summary>
		List<ImmutableCardModel> mUsingOtherMaterialList;
		/// <summary>
		/// Working selection, seeded from the need item's selected cards in the constructor; edits
		/// here leave the need item untouched until completion.
		/// </summary>
		List<ImmutableCardModel> mSelectedMaterialList;
		EvolutionNeedItemStatusView mStatus_mc;
		EvolutionType mEvolutionType;
		
		public EvolutionNeedCardBoxViewController (DisplayObjectContainer container, DeckValidator deckValidator, ImmutableCardModel targetCard, MutableEvolutionCheckModel evolutionCheck, MutableEvolutionNeedItemModel needItem, List<ImmutableCardModel> usingOtherMaterialList, EvolutionType evolutionType) : base(container, DeckType.NORMAL, deckValidator)
		{
			Content = global::Content.CARD_BOX_EVOLUTION_NEED_CARD;
			this.Title = "素材駒 選択";

			mTargetCard = targetCard;
			mEvolutionCheck = evolutionCheck;
			mTargetNeedItem = needItem;
			mUsingOtherMaterialList = usingOtherMaterialList;
			// Copying rather than aliasing means leaving the screen without completing discards
			// every pick made on it.
			mSelectedMaterialList = new List<ImmutableCardModel>(mTargetNeedItem.SelectedCards);

			mEvolutionType = evolutionType;
		}

		public override void Appear (bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear (animated, destinationContent, navigationOptions);
			// Re-adds the status view on each appearance, since Disappear destroys it and sets it
			// to null.
			StartAppeaerTask ();
		}

		public override void Disappear (bool animated)
		{
			base.Disappear (animated);
			RemoveStatusView ();
		}

		public override void Destroy ()
		{
			base.Destroy ();
		}

		protected override float GetCardBoxBottomMargin ()
		{
			// Reads mStatus_mc, so it is valid only after AddStatusView; the 10 mirrors the offset
			// used when placing the status view.
			return LayoutUtils.STAGE_H - mStatus_mc.y - 10;
		}

		protected override bool CardBoxTabViewRequired ()
		{
			return false;
		}

		protected override bool CardBoxHeaderRequired ()
		{
			return false;
		}

		protected override List<CardBoxStateType> GetDisplayableCardBoxStateTypeList ()
		{
			var cardBoxStateList = new List<CardBoxStateType> ();
			cardBoxStateList.Add (CardBoxStateType.EVOLUTION_NEED_ITEM);
			return cardBoxStateList;
		}

		protected override ICardBoxState CreateCardBoxState (CardBoxStateType newCardBoxState)
		{
			switch (newCardBoxState) {
			case CardBoxStateType.EVOLUTION_NEED_ITEM:
				// Only this state is offered, so any other type falls through to the error log and
				// returns null.
				return new EvolutionNeedItemCardBoxState (mTargetCard, mTargetNeedItem);
			}

			Debug.LogError ("subcrass override.Invalid CardBoxStateType is " + newCardBoxState);
			return null;
		}

		protected override CardFilterInfoList CreateCurrentFilterInfoList ()
		{
			switch (CurrentCardBoxStateType) {
			case CardBoxStateType.EVOLUTION_NEED_ITEM:
				// No filter is applied in this state.
				return null;
			}

			Debug.LogError ("Invalid CurrentCardBoxStateType." + CurrentCardBoxStateType);
			return null;
		}

		protected override CardSortInfo CreateCurrentCardSortInfo ()
		{
			switch (CurrentCardBoxStateType) {
			case CardBoxStateType.EVOLUTION_NEED_ITEM:
				return CardSortInfoFactory.GetEvolutionNeedItemCardBox ();
			}

			Debug.LogError ("Invalid CurrentCardBoxStateType." + CurrentCardBoxStateType);
			return null;
		}

		protected override void OnSelectCard (CardThumbnail thumb)
		{
			// A long touch opens the detail view; a short tap toggles selection. An
			// already-checked card is unchecked without consulting its disable reason.
			if (thumb.IsLongTouch) {
				PresentCardDetail (thumb);
			} else {
				if (thumb.Checked) {
					Uncheck (thumb.Card);
				} else {
					ConfirmThenCheck (thumb);
				}
			}
		}

		protected override void DelegateAppearCard (int index, CardThumbnail thumb)
		{
			UpdateThumbnail (thumb);
		}

		protected override void UpdateThumbnail (CardThumbnail thumb)
		{
			base.UpdateThumbnail (thumb);
			// The disable reason is recomputed against the current selection, so it changes as
			// other cards are checked or unchecked.
			thumb.DisableReason = ValidateSelectable (thumb.Card);
			thumb.Checked = mSelectedMaterialList.Contains (thumb.Card);
		}

		void StartAppeaerTask ()
		{
			// AddViews must run before UpdateStatusView, which dereferences mStatus_mc.
			AddViews ();
			UpdateStatusView ();
		}

		void AddViews ()
		{
			AddStatusView ();
			// Added after the status view so GetCardBoxBottomMargin can read its y.
			AddCardBoxView ();
		}

		void AddStatusView ()
		{
			mStatus_mc = new EvolutionNeedItemStatusView (completeCallback: () => {
				// Commits by replacing the need item's selection wholesale with the working list,
				// in selection order.
				mTargetNeedItem.RemoveAllSelectedCards ();
				mSelectedMaterialList.ForEach ((ImmutableCardModel card) => {
					mTargetNeedItem.AddSelectedCard (card);
				});
				NavigationController.PopViewController ();
			}, clearCallback: () => {
				ClearAll ();
			});

			AddToBottomCenter (mStatus_mc, 10);
		}

		void RemoveStatusView ()
		{
			if (mStatus_mc == null) {
				return;
			}

			mStatus_mc.Destroy ();
			// Destroy runs before detaching, and the field is nulled so a second Disappear returns
			// early.
			mStatus_mc.parent.removeChild (mStatus_mc);
			mStatus_mc = null;
		}

		void ClearAll ()
		{
			mSelectedMaterialList.Clear ();
			UpdateVisibleThumbnails ();
			UpdateStatusView ();
		}

		void UpdateStatusView ()
		{
			// Shows the required count against the current count, e.g. 3 needed and 1 picked.
			mStatus_mc.Update (mTargetNeedItem.NeedCount, mSelectedMaterialList.Count);
		}

		void PresentCardDetail (CardThumbnail thumb)
		{
			PresentNavigatablePosessionCardDetail (thumb.Card as MutableCardModel, null, true, mDeckValidator, (Content toContent, ImmutableCardModel targetCard) => {
				// 本controllerは、進化デッキで使用することからcontentは常にUNKNOWNとなっている。
			}, (ImmutableCardModel saledCard) => {
				// A non-null argument means the card was sold from the detail view; null means it
				// still exists.
				if (saledCard != null) {
					RemoveCard (saledCard);
					mEvolutionCheck.RemoveSaledCard (saledCard);
					// If the sold card is the evolution target, this screen has nothing left to
					// act on, so it jumps to the evolution top content.
					if (mTargetCard == saledCard) {
						MainSceneHelper.SelectTab (TabContent.CARD_BOX, global::Content.CARD_BOX_EVOLUTION_TOP);
					} else {
						Uncheck (saledCard);
						mCardBoxView_mc.ReloadVisibleThumbnails ();
					}
				} else {
					// The card may have been protected in the detail view; a protected card cannot
					// stay selected, so it is dropped from the selection.
					if (thumb.Card.IsProtect && thumb.Checked) {
						Uncheck(thumb.Card);
					}
					mCardBoxView_mc.ReloadVisibleThumbnailAtIndex (thumb.Index);
					UpdateVisibleThumbnails();
				}
			});
		}

		void ConfirmThenCheck (CardThumbnail thumb)
		{
			var newMaterialCard = thumb.Card;
			// DisableReason was set by UpdateThumbnail, so this reflects the selection at the last
			// refresh.
			if (thumb.DisableReason != CardDisableReason.OK) {
				ShowDisableReasonAlert (thumb.DisableReason, newMaterialCard);
				return;
			}

			var message = EvolutionValidator.GetCautionMessageWhenMaterialSelected (newMaterialCard, mDeckValidator);
			if (!string.IsNullOrEmpty (message)) {
				// Picks the label shown in the caution alert: the combat type gets one word, every
				// other type gets the other.
				var evolutionMessage = (mEvolutionType != EvolutionType.COMBAT) ? "進化" : "闘化";
				AlertsFactory.CreateEvolutionStateCheck (CameraHelper.AlertLayer, message, evolutionMessage, (IAlert alert, int index) => {
					if (alert.IsSelectPositive) {
						// The card is added only if the player confirms; a negative answer leaves
						// the selection unchanged.
						Check (newMaterialCard);
					}
				});

				return;
			} 

			Check (newMaterialCard);
		}

		void Check (ImmutableCardModel newMaterial)
		{
			mSelectedMaterialList.Add (newMaterial);
			UpdateVisibleThumbnails ();
			UpdateStatusView ();
		}

		void Uncheck (ImmutableCardModel card)
		{
			mSelectedMaterialList.Remove (card);
			UpdateVisibleThumbnails ();
			UpdateStatusView ();
		}

		CardDisableReason ValidateSelectable (ImmutableCardModel materialCard)
		{
			if (mTargetCard == materialCard) {
				return CardDisableReason.EVOLUTION_TARGET;
			}

			if (!mTargetNeedItem.ValidateMaterialCard (materialCard)) {
				return CardDisableReason.MISMATCH_ITEM;
			}

			if (materialCard.IsProtect) {
				return CardDisableReason.PROTECTED;
			}
			
			// Builds the hypothetical material set of current picks, the candidate and other
			// requirements' materials, so the validator can tell whether a normal deck could still
			// be formed without them.
			var cards = new List<ImmutableCardModel> (mSelectedMaterialList);
			cards.Add (materialCard);
			cards.AddRange (mUsingOtherMaterialList);
				
			if (!mDeckValidator.IsCreatableNormalDeck (cards)) {
				return CardDisableReason.DECK;
			}

			if (mDeckValidator.IsUsingLeaderCard (materialCard)) {
				return CardDisableReason.LEADER;
			}
			
			if (UserManager.Instance.User.Favorite.IsExist (materialCard)) {
				return CardDisableReason.FAVORITE;
			}

			// Comes last so other reasons take priority; with NeedCount 2 and two cards picked,
			// any further card gets MAX_SELECTED.
			if (mTargetNeedItem.NeedCount <= mSelectedMaterialList.Count) {
				return CardDisableReason.MAX_SELECTED;
			}

			return CardDisableReason.OK;
		}

		void ShowDisableReasonAlert (CardDisableReason reason, ImmutableCardModel card)
		{
			var alertLayer = CameraHelper.AlertLayer;
			switch (reason) {
			case CardDisableReason.MAX_SELECTED:
				AlertsFactory.CreateCantEvolutionForTooManyItem (alertLayer, mTargetNeedItem.NeedCount);
				break;

			case CardDisableReason.EVOLUTION_TARGET:
				AlertsFactory.CreateCantEvolutionForTarget (alertLayer);
				break;

			case CardDisableReason.MISMATCH_ITEM:
				AlertsFactory.CreateCantEvolutionForMismatchItem (alertLayer);
				break;

			case CardDisableReason.LEADER:
				var deckName = mDeckValidator.GetUsingDeckNameAsLeader (card);
				AlertsFactory.CreateCantEvolutionForUsingLeaderCard (alertLayer, deckName);
				break;

			case CardDisableReason.FAVORITE:
				AlertsFactory.CreateCantEvolutionForFavoriteCard (alertLayer);
				break;

			case CardDisableReason.DECK:
				AlertsFactory.CreateCantEvolutionForCreateDeck (alertLayer);
				break;

			case CardDisableReason.PROTECTED:
				AlertsFactory.CreateCantEvolutionForProtect (alertLayer);
				break;

			// OK and any other unlisted reason reach here; callers only pass a non-OK reason.
			default:
				Debug.LogError ("Invalid disable reason? Check your logic.\n" + reason);
				break;
			}
		}
	}
}
