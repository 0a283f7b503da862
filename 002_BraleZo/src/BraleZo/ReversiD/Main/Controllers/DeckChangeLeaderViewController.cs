/*
 * Shows one deck's cards and makes the tapped card the leader. A short tap copies the deck,
 * changes the leader on the copy and sends it with SetDeckAPI; only on success is the copy pushed
 * into the DeckValidator and the screen popped. A long touch opens the card's detail instead,
 * where selling the card removes it from the validator and pops the screen. The deck view is
 * rebuilt on every Appear and removed on Disappear and on Destroy.
 */
using System;

using UnityEngine;
using pumpkin.display;

using BraleZo.ReversiD.Common;

using BraleZo.ReversiD.Models;

using BraleZo.ReversiD.Utils;

using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views;

using BraleZo.ReversiD.Alerts;

namespace BraleZo.ReversiD.Main.Controllers
{
	public class DeckChangeLeaderViewController : AppViewController
	{
		private DeckType mSourceDeckType;
		private DeckValidator mDeckValidator;
		/// <summary>
		/// Zero-based index into the validator's deck list, taken from the one-based deck number
		/// passed in, so deck 1 is index 0.
		/// </summary>
		private int mTargetDeckIndex;

		public DeckViewLeader mDeckView_mc;

		/*
		 * Constructors
		 */
		public DeckChangeLeaderViewController(DisplayObjectContainer container, DeckType sourceDeckType, DeckValidator deckValidator, int deckNo, float deckViewWidth, Vector2 deckViewPosition, float assetY) : base(container)
		{
			Content = Content.DECK_CHANGE_LEADER;
			Title = "リーダー変更";
			mSourceDeckType = sourceDeckType;
			mDeckValidator = deckValidator;

			mTargetDeckIndex = deckNo - 1;
		}

		public CardDeckListModel TargetDeckList { get { return mDeckValidator.TargetDeckList; } }
		/// <summary>
		/// Read through the validator on each access, so it reflects the deck after ChangeCardDeck
		/// or RemoveCardByUqId.
		/// </summary>
		public CardDeckModel TargetDeck { get { return TargetDeckList[mTargetDeckIndex]; } }

		/*
		 * Override
		 */
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			CardThumbnailAnimationSync.Start();		// NavigationController内で使われているキャラクターのアニメーションを同期
			base.Appear(animated, destinationContent, navigationOptions);
			SetNavigationBarRightItemDeckType();
			AddChangeLeaderView();
		}

		public override void Disappear(bool animated)
		{
			RemoveChangeLeaderView();
			CardThumbnailAnimationSync.Stop();		// アニメーション再生を停止
			// Clears the deck-type button so it does not carry over to the next screen.
			NavigationController.NavigationBar.SetRightItem(null);
			base.Disappear(animated);
		}

		public override void Destroy()
		{
			// RemoveChangeLeaderView is null-guarded, so calling it here after Disappear has
			// already removed the view has no effect.
			RemoveChangeLeaderView();
			CardThumbnailAnimationSync.Stop();		// アニメーション再生を停止
			base.Destroy();
		}

		public override NavigationBarStyle PreferredNavigationBarStyle()
		{
			return NavigationBarStyleUtils.GetStyle(mSourceDeckType);
		}
		
		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
			return NavigationBarStyleUtils.GetTitleIcon(mSourceDeckType);
		}
		
		public override string PreferredNavigationBarSubTitle()
		{
			return null;
		}

		/*
		 * Private Methods
		 */
		private void SetNavigationBarRightItemDeckType()
		{
			if (NavigationController != null && mDeckValidator != null) {
				// The info button shows the deck list's type and regulation text in an alert.
				NavigationBarRightItemDeckType item = new NavigationBarRightItemDeckType(TargetDeckList.Type);
				item.SetInfoSelectCallback(() => {
					AlertsFactory.CreateDeckRule(CameraHelper.AlertLayer, TargetDeckList.Info.Type, TargetDeckList.Info.RegulationText);
				});
				NavigationController.NavigationBar.SetRightItem(item);
			}
		}

		private void RegisterEditDeck(CardDeckModel editDeck)
		{
			SetDeckAPI setDeckAPI = new SetDeckAPI(UserManager.Instance.Session);
			setDeckAPI.RegisterCallback((AppAPI sender, CardDeckModel deck) => {
				// The scene is locked before sending and unlocked in both callbacks. On success
				// the validator takes the locally edited copy, not the deck passed to the
				// callback.
				MainScene.Instance.Unlock();
				mDeckValidator.ChangeCardDeck(editDeck);
				NavigationController.PopViewController();
			}, (AppAPI sender, APIError apiError) => {
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (IAlert alert, int index) => {
					// After the error alert is dismissed, the screen pops only for statuses the
					// helper classes as cancelable; otherwise it stays open.
					if (APIStatusHelper.IsSetDeckCancelableError(apiError.Status)) {
						NavigationController.PopViewController();
					}
				});
			});
			MainScene.Instance.Lock();
			setDeckAPI.Send(editDeck);
		}

		private void AddChangeLeaderView()
		{
			// Removing first keeps a single deck view when Appear runs again.
			RemoveChangeLeaderView();
			mDeckView_mc = new DeckViewLeader((DeckView sender, ImmutableCardModel selectedCard, bool isLongTouch) => {
				// The card is located by UqId in the validator's current deck, so the index
				// matches whichever deck the validator holds at that moment.
				int selectedIndex = TargetDeck.SearchIndexByUqId(selectedCard.UqId);
				if(isLongTouch)
				{
					ImmutableCardModel card = TargetDeck[selectedIndex];
					CardSpecialInfo cardSpecialInfo = TargetDeckList.GetCardSpecialInfo(card);
					PresentNavigatablePosessionCardDetail(
						card as MutableCardModel, cardSpecialInfo, true, mDeckValidator, (Content toContent, ImmutableCardModel targetCard) => {
							EventDeckModalNavigationController eventDeckModalNavigationController = NavigationController as EventDeckModalNavigationController;
							if(eventDeckModalNavigationController != null) {
								eventDeckModalNavigationController.DismissCallback();
							}
						}, (ImmutableCardModel saledCard) => {
							if(saledCard != null)
							{
								// A sold card is removed from the validator's deck and the screen
								// closes. When nothing was sold, the view is redrawn from
								// TargetDeck.
								mDeckValidator.RemoveCardByUqId(saledCard.UqId);
								NavigationController.PopViewController();
							}
							else
							{	
								mDeckView_mc.Update(TargetDeck);
							}
						}
					);
				}
				else
				{
					// The leader change is made on a mutable copy, so the validator's deck stays
					// as it was unless the server accepts the copy.
					CardDeckModel editDeck = TargetDeck.MutableCopy();
					string changeLeaderUqId = editDeck[selectedIndex].UqId;
					editDeck.ChangeLeaderCard(changeLeaderUqId);
					RegisterEditDeck(editDeck);
				}
			}, (DeckView sender) => {
			});
			mView_mc.addChild(mDeckView_mc);
			// The view is fitted to the standard display rect before the first Update fills it
			// with the deck.
			mDeckView_mc.ContainInRect(DeckHelper.GetStandardDisplayRect());
			mDeckView_mc.Update(TargetDeckList[mTargetDeckIndex]);
		}

		private void RemoveChangeLeaderView()
		{
			if (mDeckView_mc != null) {
				mDeckView_mc.Destroy();
				mView_mc.removeChild(mDeckView_mc);
				mDeckView_mc = null;
			}
		}
	}
}
