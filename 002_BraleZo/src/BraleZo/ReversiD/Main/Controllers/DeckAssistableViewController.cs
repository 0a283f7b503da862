/*
 * Base controller for card-box screens that edit a working copy of a deck under a deck assist. The
 * active IDeckAssist supplies the cost ceiling, the per-card selectability and the whole-deck
 * rules, and subclasses query these through the Validate helpers. The assist starts as a default
 * built from the user's max cost and the target deck list's info. It is replaced when the modal
 * assist menu completes, and the virtual UpdateDeckAssist then lets subclasses refresh. Card-box
 * state is loaded from CardBoxStateCache under DECK_EDIT on construction and written back on
 * Disappear, so it carries over between edit screens.
 */
using System;

using pumpkin.display;

using BraleZo.ReversiD.Caches;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

using BraleZo.ReversiD.Utils;

using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Helpers;

using BraleZo.ReversiD.Alerts;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class DeckAssistableViewController : AbstractCardBoxViewController
	{
		/// <summary>
		/// Working copy of the deck being edited. Every Validate helper dereferences it, so a
		/// subclass must assign it before any of them runs.
		/// </summary>
		protected CardDeckModel mTmpEditingDeck;
		protected float mContentBottomMargin;

		protected DeckAssistTopMenuViewController mDeckAssistMenuViewController;
		protected IDeckAssist mActiveDeckAssist;

		/// <summary>
		/// The last cost chosen in the assist menu, passed back in when the menu reopens so it
		/// starts from the previous choice. It is 0 until the menu first completes.
		/// </summary>
		private int mSelectedAssistDeckCost;
		private DeckMaster mSelectedAssistDeckMaster;
		/// <summary>
		/// Used only to pick the navigation bar style and title icon. It is kept apart from the
		/// validator's target deck type, which the base class receives.
		/// </summary>
		private DeckType mNavigationBarDeckType;

		public DeckAssistableViewController(DisplayObjectContainer container, DeckType navigationBarDecKType, DeckValidator deckValidator, float contentBottomMargin) : base(container, deckValidator.TargetDeckType, deckValidator)
		{
			// Building the default assist here means the Validate helpers have an assist before
			// the menu is ever used.
			SetDefaultAssist();
			mNavigationBarDeckType = navigationBarDecKType;
			mContentBottomMargin = contentBottomMargin;

			mCardBoxStates = CardBoxStateCache.Get(CardBoxCacheKey.DECK_EDIT);
		}

		public override NavigationBarStyle PreferredNavigationBarStyle()
		{
			return NavigationBarStyleUtils.GetStyle(mNavigationBarDeckType);
		}
		
		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
			return NavigationBarStyleUtils.GetTitleIcon(mNavigationBarDeckType);
		}
		
		public override string PreferredNavigationBarSubTitle()
		{
			return null;
		}

		public override void Destroy()
		{
			base.Destroy();
			DestroyDeckAssistMenuViewController();
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			SetNavigationBarRightItemDeckType();
		}

		public override void Disappear(bool animated)
		{
			// The deck-type button is cleared so it does not stay on the next screen. The card-box
			// state is cached for the next constructor to restore.
			NavigationController.NavigationBar.SetRightItem(null);
			CardBoxStateCache.Set(CardBoxCacheKey.DECK_EDIT, mCardBoxStates);
			base.Disappear(animated);
		}

		/*
		 * Abstract Override
		 */
		protected override float GetContentBottomMargin()
		{
			return mContentBottomMargin;
		}

		protected override CardSortInfo CreateCurrentCardSortInfo()
		{
			return CardSortInfoFactory.GetDeckCardBox(CurrentCardBoxStateType);
		}
		
		protected virtual void UpdateDeckAssist(IDeckAssist newAssist)
		{
			// A null assist means reverting to the default rather than keeping the previous one.
			// The assist button highlight is refreshed in both cases.
			if (newAssist != null) {
				mActiveDeckAssist = newAssist;
			} else {
				SetDefaultAssist();
			}

			UpdateAssistButton();
		}

		protected void AddDeckAssistButtonIfRequired()
		{
			if (mCardBoxView_mc == null) { return; }
			// The assist button is offered only for NORMAL target decks, and only once the card
			// box view exists.
			if (TargetDeckType != DeckType.NORMAL) { return; }

			mCardBoxView_mc.AddHeaderAssistButton(() => {
				PresentDeckAssistMenuViewController();
			});
			UpdateAssistButton();
		}

		protected override void OnSelectCard(CardThumbnail thumb)
		{
			UnityEngine.Debug.LogError("Subclass Override.");
		}

		protected CardDisableReason ValidateSelectable(ImmutableCardModel beforeCard, ImmutableCardModel afterCard)
		{
			return mActiveDeckAssist.SelectableCard(mTmpEditingDeck, beforeCard, afterCard);
		}

		protected bool ValidateCost()
		{
			// Passes when the deck's total cost is within the assist's ceiling. With AssistCost
			// 50, a total of 50 passes and 51 fails.
			return mActiveDeckAssist.AssistCost >= mTmpEditingDeck.GetCostTotal();
		}

		protected bool ValidateDeckAssist()
		{
			return mActiveDeckAssist.ValidateDeck(mTmpEditingDeck);
		}

		protected bool ValidateCompleteButton()
		{
			bool isValidCost = ValidateCost();
			if (isValidCost == false) { return false; }

			// Cost is always checked. The assist's deck rules are enforced only once the deck
			// reports every slot selected, so a partly filled deck under the cost limit can still
			// complete.
			return (mTmpEditingDeck.IsMaxSelected() == false || ValidateDeckAssist());
		}

		protected void ShowCostOverAlert()
		{
			AlertsFactory.CreateIncompleteDeckReasonCostOver(CameraHelper.AlertLayer);
		}

		protected  void ShowInvalidAssistDeckAlert()
		{
			// Uses the assist's own description when it has one, otherwise a fixed message.
			string description = !string.IsNullOrEmpty(mActiveDeckAssist.Description) ? mActiveDeckAssist.Description : "デッキアシストのルールに違反しています。";
			AlertsFactory.CreateInvalidDeckAssist(CameraHelper.AlertLayer, description);
		}

		protected void ShowDisableReasonAlert(CardDisableReason reason, ImmutableCardModel card)
		{
			DisplayObjectContainer layer = CameraHelper.AlertLayer;
			switch (reason) {
			case CardDisableReason.MAX_SELECTED:
				AlertsFactory.CreateCantEditDeckReasonFull(layer, 16); break;
			case CardDisableReason.BUSY:
				AlertsFactory.CreateCantEditDeckReasonBusy(layer); break;
			case CardDisableReason.SAME_CARD_LIMIT:
				AlertsFactory.CreateCantEditDeckReasonSameCardLimit(layer, card.DeckLimitCount); break;
			case CardDisableReason.MAX_COST:
				AlertsFactory.CreateCantEditDeckReasonMaxCostMax(layer); break;
			case CardDisableReason.DECK_MASTER:
				AlertsFactory.CreateCantEditDeckReasonDeckMaster(layer, mActiveDeckAssist.AssistDecKMaster); break;
			default:
				// Any reason without a case here, including NONE, only logs an error and shows no
				// alert.
				UnityEngine.Debug.LogError("Invalid disable reason.Check your logic."); break;
			}
		}

		/* 
		 * Private Methods
		 */
		private void SetDefaultAssist()
		{
			mActiveDeckAssist = DeckAssistFactory.CreateDefaultAssist(UserManager.Instance.User.MaxCost, TargetDeckList.Info);
		}

		private void UpdateAssistButton()
		{
			// Only a CustomDeckAssistModel lights the button; the default assist leaves it
			// unhighlighted.
			mCardBoxView_mc.HighlightAssistButton(mActiveDeckAssist is CustomDeckAssistModel);
		}

		private void SetNavigationBarRightItemDeckType()
		{
			if (NavigationController != null && TargetDeckList != null) {
				NavigationBarRightItemDeckType item = new NavigationBarRightItemDeckType(TargetDeckType);
				item.SetInfoSelectCallback(() => {
					AlertsFactory.CreateDeckRule(CameraHelper.AlertLayer, TargetDeckList.Info.Type, TargetDeckList.Info.RegulationText);
				});
				NavigationController.NavigationBar.SetRightItem(item);
			}
		}

		private void PresentDeckAssistMenuViewController()
		{
			// Any menu still open is torn down first, so at most one exists at a time.
			DestroyDeckAssistMenuViewController();
			mDeckAssistMenuViewController = new DeckAssistTopMenuViewController(CameraHelper.ModalLayer, mSelectedAssistDeckCost, mSelectedAssistDeckMaster, mDeckValidator);
			mDeckAssistMenuViewController.CompleteCallback = () => {
				// Resetting to the default first means a result with no cost and no master leaves
				// the default assist active.
				SetDefaultAssist();

				mSelectedAssistDeckCost = mDeckAssistMenuViewController.ActiveCost;
				mSelectedAssistDeckMaster = mDeckAssistMenuViewController.ActiveDeckMaster;
				if (mSelectedAssistDeckCost > 0 || (mSelectedAssistDeckMaster != DeckMaster.NONE && mSelectedAssistDeckMaster != DeckMaster.UNKNOWN)) {
					// For example, cost 0 with a chosen master keeps the default assist's
					// AssistCost as the ceiling. Cost 30 with master NONE gives a custom assist
					// with cost 30 and master NONE.
					int cost = mSelectedAssistDeckCost > 0 ? mSelectedAssistDeckCost : mActiveDeckAssist.AssistCost;
					mActiveDeckAssist = new CustomDeckAssistModel(cost, mSelectedAssistDeckMaster);
				}

				// UpdateDeckAssist is virtual, so subclass refreshes run here before the menu is
				// destroyed.
				UpdateDeckAssist(mActiveDeckAssist);
				DestroyDeckAssistMenuViewController();
			};
			mDeckAssistMenuViewController.Appear(true);
		}

		private void DestroyDeckAssistMenuViewController()
		{
			if (mDeckAssistMenuViewController != null) {
				// The menu is hidden without animation and then destroyed. The field is cleared,
				// so later calls such as the one in Destroy do nothing.
				mDeckAssistMenuViewController.Disappear(false);
				mDeckAssistMenuViewController.Destroy();
				mDeckAssistMenuViewController = null;
			}
		}
	}
}
