/*
 * Lets the player page through their card decks and, when the view is selectable, pick one for
 * battle. On the first Appear it fetches the deck list from the server with the scene locked,
 * sorts it, and starts on the deck number that DeckHistoryHelper returns before building the list
 * view. Later Appears rebuild the view from the cached list and the last active deck. Swipes,
 * arrow taps and the initial display all go through ChangeDeck, which updates the active deck, the
 * view, the saved history and the arrows, then calls the swipe callback. Deck numbers are 1-based,
 * so every lookup subtracts one.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.text;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views.Deck;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Controllers.Battle
{
	public class SelectDeckViewController : AbstractBattleStepViewController
	{
		//--------------------------------------
		// MEMBER METHODS
		//--------------------------------------
		public SelectDeckViewController(DisplayObjectContainer container, bool selectable, ImmutableBattleAreaModel area, System.Action<ImmutableCardDeckModel> selectDeckCallback, System.Action<ImmutableCardDeckModel> swipeDeckCallback = null)
			: base(container)
		{
			Content = Content.SELECT_BATTLE_DECK;
			Title = "デッキ選択";
			
			// mSelectable decides which view AddDeckListView builds: DeckListViewSelect, which
			// also reports deck selection, or the plain DeckListView.
			mSelectable = selectable;
			mArea = area;
			mSelectDeckCallback = selectDeckCallback;
			mSwipeDeckCallback = swipeDeckCallback;
			
			// This rect is later given to the list view as its MaxRect, so the deck list stays
			// clear of the tab navigation bar.
			mMaxContentRect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;
		}
		
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
		{
			// navigationOptions is accepted but not passed on to the base Appear.
			base.Appear(animated, destinationContent);
			
			// The hook is registered on every Appear and removed in Destroy; while it is
			// registered, ValidatePvPReady answers the PvP readiness check.
			PvPReadyHelper.RegisterValidation(ValidatePvPReady);

			// The list is fetched once per controller; Disappear only tears down the view, so a
			// later Appear reuses the cached list without another request.
			if (mDeckList == null)
			{
				RetrieveDeckList();
			}
			else
			{
				AddDeckListView();
			}
		}
		
		public override void Disappear(bool animated)
		{
			base.Disappear(animated);
			
			RemoveDeckListView();
		}
		
		public override void Destroy()
		{
			PvPReadyHelper.UnregisterValidation(ValidatePvPReady);
			
			RemoveDeckListView();
			// The flag defaults to true; because it is protected, a subclass can turn it off.
			if (mDiposeSWFOnDestroy)
			{
				LinkageSWF.UnloadSwf(LinkageSWF.DECK, true);
			}
			mDeckList = null;
			
			// AddArrow always creates both buttons together, so checking the left one is enough.
			if(mLeftArrowButton != null)
			{
				mLeftArrowButton.Destroy();
				mRightArrowButton.Destroy();
			}
			
			base.Destroy();
		}
		
		protected virtual bool ValidatePvPReady()
		{
			// The check logs an error and always reports not ready; it is virtual so a subclass
			// can answer differently.
			Debug.LogError("デッキ選択以降はLiveに接続しない.");
			return false;
		}
		
		// デッキリスト取得
		private void RetrieveDeckList()
		{
			DeckListAPI api = new DeckListAPI(UserManager.Instance.Session);
			api.RegisterCallback(
				(AppAPI sender, MutableCardDeckListModel deckList) => { //成功
					MainScene.Instance.Unlock();
					
					mDeckList = deckList;
					mDeckList.SortForDeckDisplay();
					mActiveDeckNo = DeckHistoryHelper.GetPopularDeckNo(mDeckList);
					AddDeckListView();
				},
				(AppAPI sender, APIError apiError) => { //失敗
					MainScene.Instance.Unlock();
					
					// On failure only an alert is shown and its close does nothing, so the screen
					// stays without a deck list.
					AlertsFactory.CreateAPIError(
						CameraHelper.AlertLayer,
						apiError,
						(IAlert alert, int index) => {},
						"閉じる"
					);
				}
			);
			
			// The scene is locked before Send, and both callbacks unlock it.
			MainScene.Instance.Lock(true);
			
			api.Send();
		}
		
		// デッキ一覧表示
		private void AddDeckListView()
		{
			// Removing first keeps repeated calls from stacking two list views.
			RemoveDeckListView();
			if(mSelectable)
			{
				mDeckList_mc = new DeckListViewSelect(
					mDeckList.DeckCount,
					// スワイプ
					(swipeDeckNo) => {ChangeDeck(swipeDeckNo);},
					// デッキ選択
					(selectDeckNo) => { SelectDeck(selectDeckNo); },
					// カードクリック
					(deckNo, selectedCardIndex, isLongTouch) => { SelectCard(deckNo, selectedCardIndex, isLongTouch); }
				);
			}else
			{
				mDeckList_mc = new DeckListView(
					mDeckList.DeckCount,
					// スワイプ
					(swipeDeckNo) => {ChangeDeck(swipeDeckNo);},
					// カードクリック
					(deckNo, selectedCardIndex, isLongTouch) => { SelectCard(deckNo, selectedCardIndex, isLongTouch); }
				);
			}
			
			mView_mc.addChild(mDeckList_mc);
			mDeckList_mc.MaxRect = mMaxContentRect;
			
			// The arrows do not exist yet here, so UpdateArrow skips them; this call still saves
			// history and fires the swipe callback for the initial deck.
			ChangeDeck(mActiveDeckNo);
			
			// AddArrow comes after ChangeDeck, reads the deck view's scaleX, and ends with its own
			// UpdateArrow call.
			AddArrow();
		}
		
		private void RemoveDeckListView()
		{
			if (mDeckList_mc == null)
				return;
			
			// The arrows are children of the list view's Asset, so they are detached before the
			// list view is destroyed.
			if(mLeftArrow_mc != null)
			{
				mDeckList_mc.Asset.removeChild(mLeftArrow_mc);
				mDeckList_mc.Asset.removeChild(mRightArrow_mc);
				mLeftArrow_mc = null;
				mRightArrow_mc = null;
			}
			
			mDeckList_mc.Destroy();
			mView_mc.removeChild(mDeckList_mc);
			mDeckList_mc = null;
		}
		
		private void SelectCard(int deckNo, int selectedCardIndex, bool isLongTouch)
		{
			mDeckList_mc.Lock(true);
			// deckNo is 1-based; the card is read from the model, not from the view.
			ImmutableCardModel card = mDeckList[deckNo - 1][selectedCardIndex];
			// The list stays locked while the detail modal is open; closing the modal reloads the
			// list and unlocks it.
			PresentModalCardDetailView(card as MutableCardModel, true, ()=>{ mDeckList_mc.Reload(); mDeckList_mc.Lock(false); });
		}
		
		private void SelectDeck(int deckNo)
		{
			ImmutableCardDeckModel deck =  mDeckList[deckNo - 1];
			// An unusable deck shows an alert with its number and locks the list until the alert
			// is dismissed; only a usable deck reaches mSelectDeckCallback.
			if (!deck.UsableDeck)
			{
				mDeckList_mc.Lock(true);
				AlertsFactory.CreateInvalidDeckNo(
					CameraHelper.AlertLayer,
					deck.No,
					(IAlert alert, int index) => {
						mDeckList_mc.Lock(false);
					}
				);
			}else
			{
				mSelectDeckCallback(deck);
			}
		}
		
		/// <summary>
		/// force is 0 for swipes and the initial display; arrow taps pass their direction, -1 or 1.
		/// </summary>
		private void ChangeDeck(int no, int force = 0)
		{
			mActiveDeckNo = no;
			
			ImmutableCardDeckModel deck =  mDeckList[mActiveDeckNo - 1];
			mDeckList_mc.Change(deck, force);
			
			if(mSaveHistoryOnSwipe)
				DeckHistoryHelper.SaveDeckNo(mDeckList, mActiveDeckNo);
			
			UpdateArrow();
			
			if(mSwipeDeckCallback != null)
				mSwipeDeckCallback(deck);
		}
		
		private void AddArrow()
		{
			// Both arrows take the deck view's horizontal scale, and their y of 550 is scaled to
			// match.
			float vScale = mDeckList_mc.DeckView.scaleX;
			
			mLeftArrow_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ArrowLeft");
			mRightArrow_mc = LinkageSWF.CreateMovieClip(LinkageSWF.MAIN_ASSETS, "ArrowRight");
			mLeftArrow_mc.scaleX = mLeftArrow_mc.scaleY = mRightArrow_mc.scaleX = mRightArrow_mc.scaleY = vScale;
			
			mDeckList_mc.Asset.addChild(mLeftArrow_mc);
			mDeckList_mc.Asset.addChild(mRightArrow_mc);
			
			mLeftArrow_mc.x = 0f * vScale;
			// The left arrow sits at x 0 and the right arrow at Screen.width, the screen's right
			// edge.
			mRightArrow_mc.x = Screen.width;
			mLeftArrow_mc.y = mRightArrow_mc.y = 550 * vScale;
			
			mLeftArrowButton = new UIShiftDownButton(mLeftArrow_mc, (UIButton sender)=>{ ChangeDeckByArrow(-1); });
			mRightArrowButton = new UIShiftDownButton(mRightArrow_mc, (UIButton sender)=>{ ChangeDeckByArrow(1); });
			
			UpdateArrow();
		}
		
		private void ChangeDeckByArrow(int deg)
		{
			// For example, tapping left on deck 3 calls ChangeDeck(2, -1).
			ChangeDeck(mActiveDeckNo + deg, deg);
		}
		
		private void UpdateArrow()
		{
			// Both arrows are reset to visible first, so only the one hidden below stays hidden;
			// the null checks cover ChangeDeck calls made before AddArrow.
			if(mLeftArrow_mc != null)
			{
				mRightArrow_mc.visible = true;
				mLeftArrow_mc.visible = true;
			}
			
			// Deck 1 hides the left arrow and deck 5 hides the right; any other number shows both.
			if(mActiveDeckNo == 1)
			{//1はleftを隠す
				if(mLeftArrow_mc != null) mLeftArrow_mc.visible = false;
			}else if(mActiveDeckNo == 5)
			{
				if(mRightArrow_mc != null) mRightArrow_mc.visible = false;		
			}
		}

		//--------------------------------------
		// INSTANCE VALIABLES
		//--------------------------------------
		protected System.Action<ImmutableCardDeckModel> mSelectDeckCallback = null;
		protected System.Action<ImmutableCardDeckModel> mSwipeDeckCallback = null;
		
		protected MutableCardDeckListModel mDeckList = null;
		
		protected DeckListView mDeckList_mc = null;
		protected bool mSelectable = true;
		protected bool mSaveHistoryOnSwipe = true;
		protected bool mDiposeSWFOnDestroy = true;
		
		/// <summary>
		/// The active deck number is 1-based and stays 1 until the list loads.
		/// </summary>
		protected int mActiveDeckNo = 1;
		
		protected Rect mMaxContentRect;

		//矢印クリック対応
		private MovieClip mLeftArrow_mc = null;
		private MovieClip mRightArrow_mc = null;
		private UIShiftDownButton mLeftArrowButton = null;
		private UIShiftDownButton mRightArrowButton = null;
	}
}
