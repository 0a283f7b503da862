/*
 * Shows the player's decks one page at a time, with the page number equal to the 1-based deck
 * number. On Appear the list is either fetched through DeckListAPI or taken from the constructor,
 * and then AddChildren builds a DeckViewEdit and turns to the last-used deck. ChangeDeck saves the
 * current page as last used and redraws the deck view. The deck view's callbacks push editing
 * controllers that share this controller's deck list and validator, so their changes appear when
 * this page returns and rebuilds its view. Long presses and the tutorial block swiping through
 * mIsSwipable and the view's Lock, and their close callbacks unblock it.
 */
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.Deck;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Views.CardBox;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers.Deck
{
	/// <summary>
	/// デッキ一覧ビューを表示するビューコントローラクラスです.
	/// </summary>
	public class DeckListViewController : PageViewController
	{
		private DeckViewEdit mDeckView_mc;

		/// <summary>
		/// Protected so subclasses can read it; it stays null until the constructor or DeckListAPI
		/// supplies it.
		/// </summary>
		protected MutableCardDeckListModel mDeckList = null;

		/// <summary>
		/// Created only when the list is fetched while the card box tab is selected; otherwise it
		/// stays null and is passed on as null.
		/// </summary>
		private DeckValidator mDeckValidator = null;

		private DeckType mDeckType;
		/// <summary>
		/// Stored only for non-normal deck types and used as the key for the last-used deck number.
		/// </summary>
		private string mSpecialDeckKey;

		private bool mIsSwipable = true;

		public DeckListViewController ( DisplayObjectContainer container, DeckType deckType, string specialDeckKey ) : base ( container, 1 )
		{
			this.Content = Content.DECK_FORMATION;
			this.Title   = "デッキ編成";

			mDeckType = deckType;

			if ( mDeckType != DeckType.NORMAL )
			{
				mSpecialDeckKey = specialDeckKey;
			}
		}

		/// <summary>
		/// 新規.
		/// </summary>
		public DeckListViewController ( DisplayObjectContainer container, MutableCardDeckListModel deckList, string specialDeckKey ) : this ( container, deckList.Type, specialDeckKey )
		{
			mDeckList = deckList;
		}

		public override void Appear ( bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null )
		{
			base.Appear ( animated, destinationContent, navigationOptions );

			StartAppearTask ();
		}

		/// <summary>
		/// The deck view is destroyed on every Disappear and rebuilt on the next Appear.
		/// </summary>
		public override void Disappear ( bool animated )
		{
			RemoveDeckView ();

			base.Disappear ( animated );
		}

		public override void Destroy ()
		{
			RemoveDeckView ();

			mDeckList = null;

			base.Destroy ();
		}

		public override NavigationBarStyle PreferredNavigationBarStyle ()
		{
			return mDeckType != DeckType.NORMAL ? NavigationBarStyle.METAL : NavigationBarStyle.USER_INFO;
		}

		public override string PreferredNavigationBarSubTitle ()
		{
			return mDeckType != DeckType.NORMAL ? "イベント" : null;
		}

		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon ()
		{
			return mDeckType != DeckType.NORMAL ? NavigationBarTitleIcon.EVENT : NavigationBarTitleIcon.NONE;
		}

		protected virtual void StartAppearTask ()
		{
			if ( mDeckList == null )
			{
				RetrieveDeckList ();
			}
			else
			{
				AddChildren ();
			}
		}

		/// <summary>
		/// Hook called after the deck view is built and the tutorial is checked; subclasses
		/// override it.
		/// </summary>
		protected virtual void OnDeckListViewAdded ()
		{
		}

		protected override void AddChildren ()
		{
			base.AddChildren ();

			// The deck view must exist before CurrentPage is set, because UpdatePage calls
			// ChangeDeck, which draws into mDeckView_mc.
			AddDeckView ();

			CurrentPage = DeckHelper.GetLastDeckNo ( mSpecialDeckKey, mDeckList );

			UpdatePage ();

			CheckTutorial ();

			OnDeckListViewAdded ();
		}

		protected override int GetTotalPages ()
		{
			return mDeckList.DeckCount;
		}

		protected override void UpdatePage ()
		{
			base.UpdatePage ();

			ChangeDeck ( CurrentPage );
		}

		protected override bool GetSwipeEnabled ()
		{
			// Swiping needs both the base condition and mIsSwipable, which a long-press modal or
			// the tutorial clears.
			return base.GetSwipeEnabled () && mIsSwipable;
		}

		private void RetrieveDeckList ()
		{
			DeckListAPI api = new DeckListAPI ( UserManager.Instance.Session );
			api.RegisterCallback ( ( sender, deckTypeList ) => 
			{
				mDeckList = deckTypeList.GetDeckList ( mDeckType );

				if ( MainSceneHelper.GetSelectedTabContent () == TabContent.CARD_BOX )
				{
					mDeckValidator = new DeckValidator ( deckTypeList );
				}

				// The success callback does not unlock the scene itself; AddDeckView, reached
				// through AddChildren, releases the lock.
				AddChildren ();
			}, ( sender, apiError ) => 
			{
				MainScene.Instance.Unlock ();

				AlertsFactory.CreateAPIError ( CameraHelper.AlertLayer, apiError, null, "閉じる" );
			} );

			MainScene.Instance.Lock ();
			api.Send ();
		}

		private void AddDeckView ()
		{
			// Releases the lock taken in RetrieveDeckList or in a subclass's StartAppearTask.
			MainScene.Instance.Unlock ();

			this.mDeckList.SortForDeckDisplay ();

			RemoveDeckView ();

			// Handlers in order: card tap (long press or plain), edit all cards, change leader,
			// remove deck.
			mDeckView_mc = new DeckViewEdit ( ( sender, selectedCardIndex, isLongTouch ) => 
			{
				if ( isLongTouch )
				{
					mIsSwipable = false;

					mDeckView_mc.Lock ( true );

					// The deck on the current page is index CurrentPage - 1, and the card is
					// picked by its index within that deck.
					ImmutableCardModel card = mDeckList [ CurrentPage - 1 ] [ selectedCardIndex ];
					CardSpecialInfo specialInfo = mDeckList.GetCardSpecialInfo ( card );

					// 画面遷移開始直後 mDeckView_mc はすでに破棄されているのでモーダルビュー終了後に戻ったときにアクティブにする。
					PresentModalCardDetailView ( card as MutableCardModel, specialInfo, true, mDeckValidator, () => 
					{
						mIsSwipable = true;

						mDeckView_mc.Lock ( false );

						// The deck is redrawn after the modal closes because the detail view may
						// have changed the card.
						ChangeDeck ( CurrentPage );
					} );
				}
				else
				{
					PushEditCardViewController ( CurrentPage, selectedCardIndex );
				}
			}, ( sender ) => 
			{
				PushEditCardsViewController ( CurrentPage );
			}, ( sender ) => 
			{
				PushChangeLeaderViewController ( CurrentPage );
			}, ( sender ) => 
			{
				ShowRemoveDeckConfirm ( CurrentPage );
			} );

			Rect rect = DeckHelper.GetStandardDisplayRect ();

			AddPageContent ( mDeckView_mc );
			mDeckView_mc.ContainInRect ( rect, 0f );

			SetPageControlY ( mDeckView_mc.y, 15f );
		}

		private void RemoveDeckView ()
		{
			if ( mDeckView_mc != null )
			{
				mDeckView_mc.Destroy ();
				mDeckView_mc = null;
			}
		}

		private void PushEditCardsViewController ( int deckNo )
		{
			CurrentPage = deckNo;
			
			DeckEditCardsViewController vc = new DeckEditCardsViewController ( NavigationController.ContentView, mDeckList, mDeckValidator, CurrentPage );
			NavigationController.PushViewController ( vc );
		}

		private void PushEditCardViewController ( int deckNo, int selectedCardIndex )
		{
			CurrentPage = deckNo;

			DeckEditCardViewController vc = new DeckEditCardViewController ( NavigationController.ContentView, mDeckList, mDeckValidator, CurrentPage, selectedCardIndex );
			NavigationController.PushViewController ( vc );
		}

		private void PushChangeLeaderViewController ( int deckNo )
		{
			CurrentPage = deckNo;

			// The leader can only be changed on a usable deck; otherwise an alert is shown and
			// nothing is pushed.
			if ( !mDeckList [ CurrentPage - 1 ].Usable () )
			{
				AlertsFactory.CreateCantChangeLeader ( CameraHelper.AlertLayer, null );
				return;
			}

			// The deck view's global position, width and asset y are passed on so the next screen
			// can line up with this layout.
			Vector2 deckViewGlobalPos = mDeckView_mc.parent.localToGlobal ( new Vector2 ( mDeckView_mc.x, mDeckView_mc.y ) );

			DeckChangeLeaderViewController vc = new DeckChangeLeaderViewController ( NavigationController.ContentView, mDeckList, mDeckValidator, CurrentPage, mDeckView_mc.width, deckViewGlobalPos, mDeckView_mc.Asset.y );
			NavigationController.PushViewController ( vc );
		}

		private void ShowRemoveDeckConfirm ( int deckNo )
		{
			AlertsFactory.CreateRemoveDeckConfirm ( CameraHelper.AlertLayer, deckNo, ( alert, index ) => 
			{
				if ( alert.IsSelectPositive )
				{
					RemoveDeck ( deckNo );
				}
			} );
		}

		/// <summary>
		/// The request sends the deck on the current page; the success callback removes the deck
		/// number reported back from the list and passes the returned deck to the validator when
		/// one exists.
		/// </summary>
		private void RemoveDeck ( int no )
		{
			RemoveDeckAPI api = new RemoveDeckAPI ( UserManager.Instance.Session );
			api.RegisterCallback ( ( sender, deckNo ) => 
			{
				MainScene.Instance.Unlock ();

				MutableCardDeckModel deck = mDeckList.RemoveDeck ( deckNo );

				if ( mDeckValidator != null )
				{
					mDeckValidator.ChangeCardDeck ( deck );
				}

				ChangeDeck ( CurrentPage );
			}, ( sender, apiError ) => 
			{
				MainScene.Instance.Unlock ();

				AlertsFactory.CreateAPIError ( CameraHelper.AlertLayer, apiError, ( alert, selectedIndex ) => 
				{
					// 最後の１つは作成できないエラーのときにもここに来るので何もしないでリターン。
				}, "閉じる" );
			} );

			MainScene.Instance.Lock ();
			api.Send ( mDeckList [ CurrentPage - 1] );
		}

		private void ChangeDeck ( int no )
		{
			// The no parameter is not used; both saving and drawing use CurrentPage.
			DeckHelper.SaveLastUseDeckNo ( mSpecialDeckKey, mDeckList, CurrentPage );

			mDeckView_mc.Update ( mDeckList [ CurrentPage - 1 ] );
			mDeckView_mc.CheckIncompleteDeck ( false );
		}

		/// <summary>
		/// チュートリアル表示チェック
		/// </summary>
		private void CheckTutorial ()
		{
			if ( !TutorialHelper.RequiredDeckLeader || mDeckList.Type != DeckType.NORMAL )
			{
				return;
			}

			// リーダーを変更ボタンと、カードの並び替えをハイライト表示する.
			Rect allArrowRect = mDeckView_mc.LeaderCardRect;
			Rect rect = mDeckView_mc.DeckRect;

			TutorialDeckController.Create ( CameraHelper.ModalLayer, allArrowRect, rect, () => 
			{
				mIsSwipable = true;

				mDeckView_mc.Lock ( false );
			} );

			// Swiping and the deck view stay locked until the tutorial's close callback releases
			// them.
			mIsSwipable = false;

			mDeckView_mc.Lock ( true );
		}
	}
}
