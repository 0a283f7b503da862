/*
 * Shows a horizontally paged battle deck picker with one page per deck, drawn from either the
 * player's own deck list or the trial deck list. On Appear it either fetches both lists through
 * DeckListAPI, locking the scene until the reply, or uses lists given to the constructor.
 * AddChildren then picks the list to open, and SwitchDeckList rebuilds the page control and deck
 * view and jumps to the last used deck. Every page change runs UpdateHorizontalPage then
 * ChangeDeck, which redraws the deck, optionally saves the deck choice, fires SwipeDeckCallback
 * and shows incomplete-deck reasons. A PvP connectable check is registered on Appear, returns
 * false, and is removed in Destroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using pumpkin.display;

using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.UIControls;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{

	public class SelectBattleDeckViewController : PageViewController
	{
		/// <summary>
		/// Area the deck view is fitted into. AddDeckView shrinks a copy of it by the page control
		/// height plus margins at the top and again at the bottom.
		/// </summary>
		public Rect ContentDisplayRect;

		/// <summary>
		/// Invoked by SelectDeck with the shown list and deck No, without a null check, so the
		/// caller must assign it before a selectable deck view can fire it.
		/// </summary>
		public Action<ICardDeckList, int> SelectDeckCallback;

		/// <summary>
		/// Optional; fired from ChangeDeck after each page update with the list, whether the
		/// rule-checked deck is usable, and its No.
		/// </summary>
		public Action<ICardDeckList, bool, int> SwipeDeckCallback;

		/// <summary>
		/// Used only when no TabBarController is present to open deck formation directly.
		/// </summary>
		public Action<int> EditIncompleteDeckCallback;

		public Action IncompleteDeckRuleCallback;

		protected BattleAreaModel mBattleArea;

		/// <summary>
		/// When false the trial list stays null, which hides the switch button and lets the
		/// selectable deck view be used.
		/// </summary>
		private bool mIsUsableTrialDeck;

		private DeckType mDeckType;

		private CardDeckListModel mMyDeckList;

		private CardDeckListModel mTrialDeckList;

		/// <summary>
		/// Whichever of mMyDeckList or mTrialDeckList is on screen; pages index into it starting
		/// from 1.
		/// </summary>
		private CardDeckListModel mCurrentDeckList;

		private DeckView mDeckView_mc;

		private MovieClip mSwitchDeckList_btn;

		public bool IsDisposeDeckSWFOnDestroy = true;

		public bool IsSaveDeckNoOnSwipe = true;

		public bool IsIncompleteDeckEditabled = true;

		/// <summary>
		/// Cleared while a card detail is open so the deck cannot be swiped underneath it.
		/// </summary>
		private bool mIsSwipable = true;

		private bool mSelectable = true;

		public SelectBattleDeckViewController(DisplayObjectContainer container, bool selectable, DeckType deckType, BattleAreaModel battleArea)
			: base(container, 1, 1)
		{
			Content = Content.SELECT_BATTLE_DECK;
			Title = "デッキ選択";
			mSelectable = selectable;
			mDeckType = deckType;
			mBattleArea = battleArea;
			ContentDisplayRect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
		}

		/// <summary>
		/// The deck type comes from myDeckList, so it must not be null; the trial list is dropped
		/// unless usableTrialDeck is true.
		/// </summary>
		public SelectBattleDeckViewController(DisplayObjectContainer container, bool selectable, bool usableTrialDeck, CardDeckListModel myDeckList, CardDeckListModel trialDeckList, BattleAreaModel battleArea)
			: this(container, selectable, myDeckList.Type, battleArea)
		{
			mIsUsableTrialDeck = usableTrialDeck;
			mMyDeckList = myDeckList;
			mTrialDeckList = ((!mIsUsableTrialDeck) ? null : trialDeckList);
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			base.Appear(animated, destinationContent, navigationOptions);
			PvPReadyHelper.RegisterConnectableFunc(IsConnectablePvPServer);
			// A null own list means the first constructor was used, so the lists are fetched and
			// AddChildren runs from the API callback instead.
			if (mMyDeckList == null)
			{
				RetrieveDeckList();
			}
			else
			{
				AddChildren();
			}
		}

		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
			RemoveDeckView();
			CardThumbnailAnimationSync.Stop();
		}

		public override void Destroy()
		{
			PvPReadyHelper.UnregisterConnectableFunc(IsConnectablePvPServer);
			RemoveDeckView();
			CardThumbnailAnimationSync.Stop();
			mMyDeckList = null;
			mTrialDeckList = null;
			base.Destroy();
		}

		public override NavigationBarStyle PreferredNavigationBarStyle()
		{
			if (mBattleArea != null && mBattleArea.IsEvent)
			{
				return NavigationBarStyle.PURPLE;
			}
			return base.PreferredNavigationBarStyle();
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
			if (mBattleArea == null)
			{
				return base.PreferredNavigationBarTitleIcon();
			}
			return (!mBattleArea.IsEvent) ? NavigationBarTitleIcon.BATTLE : NavigationBarTitleIcon.EVENT;
		}

		public CardDeckListModel GetCurrentDeckList()
		{
			return mCurrentDeckList;
		}

		public int GetDisplayDeckNo()
		{
			return GetCurrentDeck().No;
		}

		/// <summary>
		/// Returning false refuses a live PvP connection for as long as this check stays registered
		/// with PvPReadyHelper.
		/// </summary>
		protected virtual bool IsConnectablePvPServer()
		{
			Debug.LogError("デッキ選択中はLiveに接続しない.");
			return false;
		}

		protected override void AddChildren()
		{
			base.AddChildren();
			// DeckHelper decides from the trial list whether to open on the trial decks or the
			// player's own decks.
			DeckType displayDeckType = global::BraleZo.ReversiD.Main.Helpers.DeckHelper.GetDisplayDeckType(mTrialDeckList);
			SwitchDeckList(displayDeckType);
		}

		/// <summary>
		/// One page per deck; zero until a list has been chosen.
		/// </summary>
		protected override int GetTotalHorizontalPages()
		{
			if (mCurrentDeckList == null)
			{
				return 0;
			}
			return mCurrentDeckList.DeckCount;
		}

		protected override void UpdateHorizontalPage()
		{
			// The base class moves the page first, so ChangeDeck reads the new
			// CurrentHorizontalPage.
			base.UpdateHorizontalPage();
			ChangeDeck();
		}

		protected override bool GetHorizontalSwipeEnabled()
		{
			return base.GetHorizontalSwipeEnabled() && mIsSwipable;
		}

		private void RetrieveDeckList()
		{
			// The scene is locked just before Send and unlocked in both callbacks. On error only
			// an alert is shown and no deck view is built.
			DeckListAPI deckListAPI = new DeckListAPI(UserManager.Instance.Session);
			deckListAPI.RegisterCallback(delegate (AppAPI sender, DeckValidator deckValidator)
			{
				MainScene.Instance.Unlock();
				mMyDeckList = deckValidator.GetDeckListModel(mDeckType);
				if (mIsUsableTrialDeck)
				{
					mTrialDeckList = deckValidator.TrialDeckList;
				}
				AddChildren();
			}, delegate(AppAPI sender, APIError apiError)
			{
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, delegate
				{
				}, "閉じる");
			});
			MainScene.Instance.Lock(true);
			deckListAPI.Send(mDeckType, false, mIsUsableTrialDeck);
		}

		private void SwitchDeckList(DeckType newDeckType)
		{
			// Any type other than TRIAL_DECK, including UNKNOWN from the switch button, shows the
			// own deck list.
			switch (newDeckType)
			{
			default:
				mCurrentDeckList = mMyDeckList;
				break;
			case DeckType.TRIAL_DECK:
				mCurrentDeckList = mTrialDeckList;
				break;
			}
			// The page control is reloaded for the new DeckCount before AddDeckView measures its
			// height. Setting the page to the last used deck then goes through
			// UpdateHorizontalPage so ChangeDeck redraws it.
			ReloadPageControl();
			AddDeckView();
			CurrentHorizontalPage = global::BraleZo.ReversiD.Main.Helpers.DeckHelper.GetLastDeckNo(mCurrentDeckList);
			UpdateHorizontalPage();
		}

		private void AddDeckView()
		{
			CardThumbnailAnimationSync.Start();
			RemoveDeckView();
			// Only a selectable controller with no trial list gets a view with a deck-select
			// handler; otherwise a plain DeckView with a null select handler is built.
			if (mSelectable && mTrialDeckList == null)
			{
				mDeckView_mc = new DeckViewSelect(delegate(DeckView sender, ImmutableCardModel selectedCard, bool isLongTouch)
				{
					SelectCard(selectedCard, isLongTouch);
				}, delegate
				{
				}, delegate
				{
					SelectDeck();
				});
				if (mBattleArea != null && !string.IsNullOrEmpty(mBattleArea.StageSelectClick))
				{
					((DeckViewSelect)mDeckView_mc).SeClickEnabled = mBattleArea.StageSelectClick;
				}
			}
			else
			{
				mDeckView_mc = new DeckView(delegate(DeckView sender, ImmutableCardModel selectedCard, bool isLongTouch)
				{
					SelectCard(selectedCard, isLongTouch);
				}, delegate
				{
				}, null);
			}
			mDeckView_mc.TrialHelpButtonCallback = ShowDeckDetailAlert;
			AddPageContent(mDeckView_mc);
			AddSwitchDeckListButtonIfExsitTrialDeck();
			// Example: a page control 40 high gives an offset of 40 + 15 * 3 = 85, so the rect
			// moves down 85 and loses 170 in height. The switch button height is passed so the
			// view leaves room for it.
			int margin = 15;
			float pageControlHeight = GetPageControlHeight();
			float deckViewOffsetY = pageControlHeight + (float)(margin * 3);
			Rect contentDisplayRect = ContentDisplayRect;
			contentDisplayRect.y += deckViewOffsetY;
			contentDisplayRect.height -= deckViewOffsetY * 2f;
			float switchButtonHeight = (mSwitchDeckList_btn != null) ? ((DisplayObject)mSwitchDeckList_btn).height : 0f;
			mDeckView_mc.ContainInRect(contentDisplayRect, switchButtonHeight);
			// The page control is positioned from the deck view's y, which ContainInRect has just
			// set.
			SetPageControlY(((DisplayObject)mDeckView_mc).y, margin);
			if (mSwitchDeckList_btn != null)
			{
				// The button is centred horizontally and placed directly under the deck view.
				mView_mc.Scale(mSwitchDeckList_btn, LayoutUtils.MIN_SCALE);
				((DisplayObject)mSwitchDeckList_btn).x = (LayoutUtils.STAGE_W - ((DisplayObject)mSwitchDeckList_btn).width) * 0.5f;
				((DisplayObject)mSwitchDeckList_btn).y = ((DisplayObject)mDeckView_mc).y + ((DisplayObject)mDeckView_mc).height;
			}
		}

		private void ShowDeckDetailAlert(ICardDeck deck)
		{
			AlertsFactory.CreateTrialDeckDescription(CameraHelper.AlertLayer, deck);
		}

		private void AddSwitchDeckListButtonIfExsitTrialDeck()
		{
			RemoveSwitchDeckListButton();
			// Without trial decks there is no button, and mSwitchDeckList_btn stays null from the
			// removal above.
			if (mTrialDeckList == null || mTrialDeckList.DeckCount == 0)
			{
				return;
			}
			DeckType type = mCurrentDeckList.Type;
			// The button offers the other list: from own decks it switches to TRIAL_DECK, and from
			// trial decks to UNKNOWN, which SwitchDeckList treats as own decks.
			DeckType switchDeckType = ((type != DeckType.TRIAL_DECK) ? DeckType.TRIAL_DECK : DeckType.UNKNOWN);
			string buttonClipName = null;
			switch (switchDeckType)
			{
			default:
				buttonClipName = "SwitchMyDeckButton";
				break;
			case DeckType.TRIAL_DECK:
				buttonClipName = "SwitchTrialDeckButton";
				break;
			}
			if (buttonClipName == null)
			{
				return;
			}
			mSwitchDeckList_btn = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, buttonClipName);
			AddPageContent(mSwitchDeckList_btn);
			new UIButton(mSwitchDeckList_btn, delegate
			{
				SelectSwitchDeckList(switchDeckType);
			});
			// The label names the list currently shown, not the one the button switches to.
			mDeckView_mc.ShowDeckTypeLabel(type);
		}

		private void SelectSwitchDeckList(DeckType newDeckType)
		{
			SwitchDeckList(newDeckType);
		}

		private void RemoveSwitchDeckListButton()
		{
			if (mSwitchDeckList_btn != null)
			{
				RemovePageContent(mSwitchDeckList_btn);
				mSwitchDeckList_btn = null;
			}
		}

		private void RemoveDeckView()
		{
			if (!(mDeckView_mc == null))
			{
				mDeckView_mc.Destroy();
				mDeckView_mc = null;
			}
		}

		private void SelectCard(ImmutableCardModel selectedCard, bool isLongTouch)
		{
			// The tapped card is found in the current deck by UqId. Editable deck types open the
			// possession detail with special info, and others open a read-only detail. Swiping and
			// the deck view stay locked until the detail closes, then ChangeDeck redraws the deck.
			CardDeckModel currentDeck = GetCurrentDeck();
			int index = currentDeck.SearchIndexByUqId(selectedCard.UqId);
			MutableCardModel mutableCardModel = currentDeck[index] as MutableCardModel;
			bool isEditable = global::BraleZo.ReversiD.Main.Helpers.DeckHelper.EditableDeckType(currentDeck.Type);
			mIsSwipable = false;
			mDeckView_mc.Lock(true);
			if (isEditable)
			{
				CardSpecialInfo cardSpecialInfo = mCurrentDeckList.GetCardSpecialInfo(mutableCardModel);
				PresentPosessionCardDetail(mutableCardModel, cardSpecialInfo, true, delegate
				{
					mIsSwipable = true;
					mDeckView_mc.Lock(false);
					ChangeDeck();
				});
			}
			else
			{
				PresentOthersCardDetail(mutableCardModel, delegate
				{
					mIsSwipable = true;
					mDeckView_mc.Lock(false);
					ChangeDeck();
				});
			}
		}

		private void SelectDeck()
		{
			SelectDeckCallback((ICardDeckList)mCurrentDeckList, GetCurrentDeck().No);
		}

		private void ChangeDeck()
		{
			// With an area deck rule the current deck is wrapped, so Usable and the incomplete
			// reasons reflect the area's rule rather than the plain deck.
			ICardDeck battleRuleDeck = GetBattleRuleDeck();
			mDeckView_mc.Update(battleRuleDeck);
			if (IsSaveDeckNoOnSwipe)
			{
				// Trial lists remember the trial deck id, while own lists remember the deck No per
				// list.
				if (mCurrentDeckList.IsTrial)
				{
					global::BraleZo.ReversiD.Main.Helpers.DeckHelper.SaveLastUseTrialDeckId(battleRuleDeck.TrialDeckId);
				}
				else
				{
					global::BraleZo.ReversiD.Main.Helpers.DeckHelper.SaveLastUseDeckNo(mCurrentDeckList, battleRuleDeck.No);
				}
			}
			if (SwipeDeckCallback != null)
			{
				SwipeDeckCallback((ICardDeckList)mCurrentDeckList, battleRuleDeck.Usable(), battleRuleDeck.No);
			}
			CheckIncompleteDeck(battleRuleDeck);
		}

		private void CheckIncompleteDeck(ICardDeck targetDeck)
		{
			List<IncompleteDeckReason> incompleteReasons = targetDeck.GetIncompleteReasons();
			mDeckView_mc.CheckIncompleteDeck(incompleteReasons, IsIncompleteDeckEditabled);
			// The reason view exists only when the deck has reasons to show; its callbacks are
			// re-attached on every deck change.
			if (mDeckView_mc.incompleteReasonView != null)
			{
				IncompleteDeckReasonView incompleteReasonView = mDeckView_mc.incompleteReasonView;
				incompleteReasonView.SetEditCallback(delegate(ICardDeck deck)
				{
					// With a tab bar, it jumps to deck formation in the card box tab for this deck
					// No; otherwise it hands the No to EditIncompleteDeckCallback if set.
					if (TabBarController != null)
					{
						NavigationOptions navigationOptions = new NavigationOptions();
						navigationOptions.DeckNo = deck.No;
						TabBarController.Select(TabContent.CARD_BOX, Content.DECK_FORMATION, navigationOptions);
					}
					else if (EditIncompleteDeckCallback != null)
					{
						EditIncompleteDeckCallback(deck.No);
					}
				});
				incompleteReasonView.SetRuleCallback(delegate(ICardDeck deck)
				{
					// Area regulation text, when present, takes priority over the deck's own rule
					// text.
					if (mBattleArea != null && !string.IsNullOrEmpty(mBattleArea.Regulation))
					{
						AlertsFactory.CreateDeckRule(CameraHelper.AlertLayer, true, mBattleArea.Regulation);
					}
					else
					{
						AlertsFactory.CreateDeckRule(CameraHelper.AlertLayer, deck.Info.Type, deck.Info.RegulationText);
					}
				});
			}
		}

		private CardDeckModel GetCurrentDeck()
		{
			// Pages start at 1, so page 1 maps to index 0.
			return mCurrentDeckList[CurrentHorizontalPage - 1];
		}

		private bool HasBattleDeckRule()
		{
			return mBattleArea != null && mBattleArea.DeckRule.HasRule;
		}

		private ICardDeck GetBattleRuleDeck()
		{
			CardDeckModel currentDeck = GetCurrentDeck();
			if (!HasBattleDeckRule())
			{
				return currentDeck;
			}
			return new BattleRuleCardDeckModel(currentDeck, (mBattleArea == null) ? null : mBattleArea.DeckRuleModel);
		}
	}

}
