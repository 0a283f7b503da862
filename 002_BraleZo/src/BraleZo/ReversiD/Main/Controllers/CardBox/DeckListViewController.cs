/*
 * Shows the player's decks one at a time. The deck list is fetched from the server on the first
 * appearance, and the cached list is reused after that. The list view is rebuilt on every Appear
 * and torn down on Disappear. The pushed edit screens receive this same MutableCardDeckListModel,
 * so their changes show when the user returns. The view's callbacks route taps to bulk editing,
 * single-card editing, leader change and deck removal. Each records the 1-based active deck
 * number, and every switch saves that number through DeckHistoryHelper.
 */
using pumpkin.display;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.Deck;

namespace BraleZo.ReversiD.Main.Controllers.CardBox
{
  /// <summary>
  /// デッキ編成画面――表示内容。
  /// </summary>
  public class DeckListViewController : AppViewController
  {
    private MutableCardDeckListModel mDeckList = null; // デッキ関連情報。

    private DeckListViewEdit mDeckListView_mc = null;

    /// <summary>
    /// 1-based deck number; the list index is mActiveDeckNo - 1. It stays 1 until the fetched list
    /// replaces it.
    /// </summary>
    private int mActiveDeckNo = 1;

    // 矢印（デッキ切り替え）
    private MovieClip mLeftArrow_mc  = null;
    private MovieClip mRightArrow_mc = null;
    private UIShiftDownButton mLeftArrowButton  = null;
    private UIShiftDownButton mRightArrowButton = null;

    public DeckListViewController(DisplayObjectContainer container) : base(container)
    {
      this.Content = Content.DECK_FORMATION;
      Title        = "デッキ編成";
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN)
    {
      base.Appear(animated, destinationContent);

      // 初期表示
      if (mDeckList == null) {
        RetrieveDeckList();
      } else {
        AddDeckListView();
      }
    }

    public override void Disappear(bool animated)
    {
      // The view is dropped here and rebuilt in the next Appear, so it never shows a stale deck.
      RemoveDeckListView();

      base.Disappear(animated);
    }

    public override void Destroy()
    {
      RemoveDeckListView();
      LinkageSWF.Dispose("swf/main/deck.swf", true);

      mDeckList = null;

      // Both arrow buttons are created together in AddArrows, so checking one covers both.
      if (mLeftArrowButton != null) {
        mLeftArrowButton.Destroy();
        mRightArrowButton.Destroy();
      }

      base.Destroy();
    }

    #region デッキ編集

    // デッキを取得します
    private void RetrieveDeckList()
    {
      var api = new DeckListAPI(UserManager.Instance.Session);

      api.RegisterCallback(
        (AppAPI sender, MutableCardDeckListModel deckList) => {
          MainScene.Instance.Unlock();

          mDeckList = deckList;
          // The first deck shown comes from the saved history instead of always being deck 1.
          mActiveDeckNo = DeckHistoryHelper.GetPopularDeckNo(mDeckList);

          AddDeckListView();
        },
        (AppAPI sender, APIError apiError) => {
          MainScene.Instance.Unlock();
          AlertsFactory.CreateAPIError(
            CameraHelper.AlertLayer,
            apiError
          );
        }
      );
      MainScene.Instance.Lock(true);
      api.Send();
    }

    // デッキリストビュー(edit)
    private void AddDeckListView()
    {
      mDeckList.SortForDeckDisplay();

      // Any existing view is removed first, so repeated Appear calls do not stack views.
      RemoveDeckListView();
      mDeckListView_mc = new DeckListViewEdit(
        mDeckList.DeckCount,
        (int toDeckNo) => ChangeDeck(toDeckNo),
        SelectCard,
        EditDeck,
        ChangeLeader,
        ShowRemoveDeckConfirm
      );
      mView_mc.addChild(mDeckListView_mc);
      // ChangeDeck runs before the arrows exist, so its UpdateArrows does nothing here. AddArrows
      // then sets their visibility itself.
      ChangeDeck(mActiveDeckNo);
      AddArrows();

      CheckTutorial();
    }

    // デッキリストビュー除去(edit)
    private void RemoveDeckListView()
    {
      if (mDeckListView_mc != null) {
        // The arrows are children of the list view's Asset, so they are detached before that view
        // is destroyed.
        if (mLeftArrow_mc != null) {
          mDeckListView_mc.Asset.removeChild(mLeftArrow_mc);
          mDeckListView_mc.Asset.removeChild(mRightArrow_mc);
          mLeftArrow_mc  = null;
          mRightArrow_mc = null;
        }
        mDeckListView_mc.Destroy();
        mView_mc.removeChild(mDeckListView_mc);
        mDeckListView_mc = null;
      }
    }

    #endregion

    #region アクション

    // デッキのカードをまとめて変更する
    private void EditDeck(int deckNo)
    {
      mActiveDeckNo = deckNo;

      DeckEditCardsViewController viewController = null;

      viewController = new DeckEditCardsViewController(
        NavigationController.ContentView,
        mDeckList,
        mActiveDeckNo
      );

      NavigationController.PushViewController(viewController);
    }

    // カードの詳細を表示
    private void SelectCard(int deckNo, int selectedCardIndex, bool isLongTouch)
    {
      // A long touch opens the card detail modal. The list is locked until the modal closes, and
      // then the same deck is redrawn.
      if(isLongTouch) {
        mDeckListView_mc.Lock(true);
        var detail = mDeckList[deckNo - 1][selectedCardIndex];
        PresentModalCardDetailView(detail as MutableCardModel, true, () => {
          mDeckListView_mc.Lock(false);
          ChangeDeck(deckNo);
        });
        return;
      }

      // A short tap opens the single-card editor for that slot and remembers the deck so it is
      // shown again on return.
      mActiveDeckNo = deckNo;

      DeckEditCardViewController viewController = null;

      viewController = new DeckEditCardViewController(
        NavigationController.ContentView,
        mDeckList,
        mActiveDeckNo,
        selectedCardIndex
      );

      NavigationController.PushViewController(viewController);
    }

    // デッキリーダーカードの変更
    private void ChangeLeader(int deckNo)
    {
      mActiveDeckNo = deckNo;

      // 現在画面中のデッキレイアウトを利用してリーダー変更の座標を算出する
      if (mDeckList[mActiveDeckNo - 1].UsableDeck == true) {
        // The deck view's local position is converted through its parent to global coordinates for
        // the leader screen's layout.
        var deck = mDeckListView_mc.DeckView.parent.localToGlobal(new UnityEngine.Vector2(mDeckListView_mc.DeckView.x, mDeckListView_mc.DeckView.y));
        DeckChangeLeaderViewController viewController = null;
        var p = mDeckListView_mc.GlobalDeckPosition;
        Debug.Log(p.x + ", " + mDeckListView_mc.GlobalDeckPosition.y);
        viewController = new DeckChangeLeaderViewController(
          NavigationController.ContentView,
          mDeckList,
          mActiveDeckNo,
          mDeckListView_mc.DeckView.width,
          deck,
          mDeckListView_mc.Asset.y
        );
        NavigationController.PushViewController(viewController);
      } else {
        AlertsFactory.CreateCantChangeLeaderReasonShortCard(CameraHelper.AlertLayer);
      }
    }

    // デッキを削除（確認ダイアログ表示）
    private void ShowRemoveDeckConfirm(int deckNo)
    {
      AlertsFactory.CreateRemoveDeckConfirm(
        CameraHelper.AlertLayer,
        deckNo,
        (IAlert alert, int index) => {
          // Only the positive button removes the deck.
          if (alert.IsSelectPositive) {
            RemoveDeck(deckNo);
          }
        }
      );
    }
    // デッキを削除（API通信）
    private void RemoveDeck(int no)
    {
      // After the server confirms, the view is redrawn at this same deck number.
      mActiveDeckNo = no;
      var api = new RemoveDeckAPI(UserManager.Instance.Session);

      api.RegisterCallback(
        (AppAPI sender, int deckNo) => {
          MainScene.Instance.Unlock();

          mDeckList.RemoveDeck(deckNo);
          ChangeDeck(mActiveDeckNo);
        },
        (AppAPI sender, APIError apiError) => {
          MainScene.Instance.Unlock();

          AlertsFactory.CreateAPIError(
            CameraHelper.AlertLayer,
            apiError,
            (IAlert alert, int index) => { },
            "閉じる"
          );
        }
      );
      MainScene.Instance.Lock(true);
      api.Send(mActiveDeckNo);
    }

    // デッキを切り替える
    private void ChangeDeck(int no, int force = 0)
    {
      // force is passed through to the view. Arrows pass -1 or 1 and other callers pass 0.
      mActiveDeckNo = no;

      DeckHistoryHelper.SaveDeckNo(mDeckList, mActiveDeckNo);

      mDeckListView_mc.Change(mDeckList[mActiveDeckNo - 1], force);
      UpdateArrows();
    }

    #endregion

    #region 矢印

    // 矢印を加える
    private void AddArrows()
    {
      var scale = mDeckListView_mc.DeckView.scaleX;

      mLeftArrow_mc  = LinkageSWF.MainAssets("ArrowLeft");
      mRightArrow_mc = LinkageSWF.MainAssets("ArrowRight");
      this.mLeftArrow_mc.scaleY = this.mLeftArrow_mc.scaleX = this.mRightArrow_mc.scaleY = this.mRightArrow_mc.scaleX = scale;

      mDeckListView_mc.Asset.addChild(mLeftArrow_mc);
      mDeckListView_mc.Asset.addChild(mRightArrow_mc);

      // The left arrow sits at x 0 and the right arrow at the screen width. Both are placed at y
      // 550 times the deck view's scale.
      mLeftArrow_mc.x = (float)0 * scale;
      mRightArrow_mc.x = UnityEngine.Screen.width;
      mLeftArrow_mc.y  = mRightArrow_mc.y = (float)550 * scale;

      mLeftArrowButton = new UIShiftDownButton(mLeftArrow_mc, (UIButton sender) => {
        ChangeDeckByArrow(-1);
      });
      mRightArrowButton = new UIShiftDownButton(mRightArrow_mc, (UIButton sender) => {
        ChangeDeckByArrow(1);
      });

      UpdateArrows();
    }

    // デッキを切り替える
    private void ChangeDeckByArrow(int deg)
    {
      // From deck 3, the left arrow gives ChangeDeck(2, -1). The hidden end arrows keep the number
      // within 1 to 5.
      ChangeDeck(mActiveDeckNo + deg, deg);
    }

    // 矢印の表示状態を更新
    private void UpdateArrows()
    {
      // Both arrows are shown first, then the left one is hidden on deck 1 or the right one on
      // deck 5. The upper bound is fixed at 5, not taken from DeckCount.
      if (mLeftArrow_mc != null) {
        mRightArrow_mc.visible = true;
        mLeftArrow_mc.visible  = true;
      }
      if (mActiveDeckNo == 1) {
        if (mLeftArrow_mc != null) {
          mLeftArrow_mc.visible = false;
        }
      } else if (mActiveDeckNo == 5) {
        if (mRightArrow_mc != null) {
          mRightArrow_mc.visible = false;
        }
      }
    }
    #endregion

    #region チュートリアル
    private void CheckTutorial()
    {
      // The tutorial leaves the list locked until its close callback unlocks it.
      if (TutorialHelper.RequiredDeckLeader) {
        var leader = mDeckListView_mc.DeckView.LeaderCardRect;
        var deckRect = mDeckListView_mc.DeckView.DeckRect;
        TutorialDeckController.Create(CameraHelper.ModalLayer, leader, deckRect, () => {
          mDeckListView_mc.Lock(false);
        });
        mDeckListView_mc.Lock(true);
      }
    }

    #endregion
  }
}
