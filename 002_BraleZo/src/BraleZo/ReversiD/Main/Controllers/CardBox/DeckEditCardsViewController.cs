/*
 * Lets the player choose all sixteen cards of one deck at once, working on a mutable copy of that
 * deck taken from the shared deck list. This controller writes the copy back into the list only in
 * the success callback of the save request. Tapping a thumbnail toggles its card in the copy. Each
 * toggle keeps a leader assigned, re-evaluates the disabled, checked and leader state of the
 * visible thumbnails, and refreshes the HP, cost and attack totals. The view built in
 * CreateCardBoxView receives the auto-build, done and reset actions as callbacks.
 */
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.CardBox;
using BraleZo.ReversiD.Main.Views.Deck;

namespace BraleZo.ReversiD.Main.Controllers.CardBox
{
  /// <summary>
  /// デッキのカードをまとめて変更する画面。
  /// </summary>
  public class DeckEditCardsViewController : CardBoxViewController
  {
    private bool mNewDeck;

    // 編集中のデッキです。
    private MutableCardDeckModel mTmpEditingDeck;

    // 表示ビュー。
    private DeckEditCardsView mEditView_mc;

    /// <summary>
    /// deckNo is 1-based, so deck 1 is copied from mDeckList[0].
    /// </summary>
    public DeckEditCardsViewController(AppDisplayObjectContainer container, MutableCardDeckListModel deckList, int deckNo) : base(container, deckList)
    {
      this.Content = Content.DECK_EDIT;
      Title        = "まとめて変更";

      // 編集用の一時的なデッキ情報を生成
      mTmpEditingDeck = mDeckList[deckNo - 1].MutableCopy();

      // A deck that is not usable yet counts as new, and its copy is emptied so selection starts
      // from no cards instead of a partial set.
      mNewDeck = !mTmpEditingDeck.UsableDeck;

      if (mNewDeck) {
        // 全てのカードを選択解除しておく
        mTmpEditingDeck.ClearAll();
      }
    }

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN)
    {
      base.Appear(animated, destinationContent);

      // 編集中のデッキのカードをビューに加える
      foreach (ImmutableCardModel card in mTmpEditingDeck.CardBox) {
        mEditView_mc.AddCard(card);
      }
      UpdateDeckStatus();

      // Run after the cards and totals are shown, so the tutorial judges the deck as it now
      // stands.
      CheckTutorial();
    }

    public override void DelegateSelectCard(CardBoxView sender, int index, CardThumbnail thumb)
    {
      base.DelegateSelectCard(sender, index, thumb);

      // A long touch stops after the base handling, so a long press never toggles selection.
      if (thumb.IsLongTouch == true) {
        return;
      }

      // A checked card can always be removed; only adding is gated by the DisableReason that
      // UpdateThumbnail computed.
      if (thumb.Checked == true) {
        Uncheck(thumb.Card);
        CheckTutorial();
      } else {
        if (thumb.DisableReason != CardDisableReason.OK) {
          ShowDisableReason(thumb.DisableReason, thumb.Card);
          return;
        }
        Check(thumb.Card);
      }
    }

    private void Uncheck(ImmutableCardModel card)
    {
      mTmpEditingDeck.RemoveCardByUqId(card.UqId);

      // リーダーだったらその時先頭をリーダーにする
      if (mTmpEditingDeck.LeaderCardUqId == card.UqId) {
        // If the removed card was the leader, the card now at index 0 takes over. An empty deck
        // gets a null leader, so the next Check makes that card the leader.
        if (mTmpEditingDeck.CardBox.Count > 0) {
          mTmpEditingDeck.ChangeLeaderCard(mTmpEditingDeck[0].UqId);
        } else {
          mTmpEditingDeck.ChangeLeaderCard(null);
        }
      }

      mEditView_mc.RemoveCard(card);
      // Every visible thumbnail is re-evaluated because removing one card can lift the count,
      // same-name or cost limit on others.
      UpdateVisibleThumbnails();
      UpdateDeckStatus();
    }

    private void Check(ImmutableCardModel card)
    {
      mTmpEditingDeck.AddCard(card);

      // リーダーがいなければ自身のカードをリーダーにする
      if (mTmpEditingDeck.LeaderCardUqId == null) {
        mTmpEditingDeck.ChangeLeaderCard(card.UqId);
      }

      mEditView_mc.AddCard(card);
      UpdateVisibleThumbnails();
      UpdateDeckStatus();
    }

    #region CardBoxViewDelegate

    /// <summary>
    /// Thumbnails coming into view get their state here, since UpdateVisibleThumbnails only reaches
    /// the ones already visible.
    /// </summary>
    public void DelegateAppearCards(CardBoxView sender, int index, CardThumbnail thumb)
    {
      UpdateThumbnail(thumb);
    }

    #endregion

    protected override CardBoxView CreateCardBoxView()
    {
      // 16 is the deck size used throughout this class: for the full check, the done check and the
      // alerts.
      mEditView_mc = new DeckEditCardsView(16, AutoDeck, DoneEditDeck, ResetDeck);
      return mEditView_mc;
    }

    #region アクション

    // オート編集
    private void AutoDeck()
    {
      // 自動編成の候補カードを取得する。
      var rest = AutoDeckHelper.Rest(UserManager.Instance.User.MaxCost, mTmpEditingDeck, mDeckList.CardBox);

      // 構築。
      foreach (var card in rest) {
        // Each Check updates the count and cost, so validation sees earlier additions. The loop
        // stops at the first candidate that cannot be added, and later candidates are not tried.
        if (ValidateSelectable(card) != CardDisableReason.OK) {
          break;
        }
        Check(card);
      }

      // とは言え最終的に完成しなかったらエラー。
      if (!mTmpEditingDeck.UsableDeck) {
        // On failure only an alert is shown; cards added so far stay checked.
        AlertsFactory.CreateAutoDeckFailure(CameraHelper.AlertLayer);
      }
    }

    private void DoneEditDeck()
    {
      // Saving needs exactly 16 cards; with 15 the short-card alert is shown and nothing is sent.
      if (mTmpEditingDeck.CardBox.Count != 16) {
        AlertsFactory.CreateCantEditDeckReasonShortCard(CameraHelper.AlertLayer, 16);
        return;
      }

      RegisterEditDeck();
    }

    private void ResetDeck()
    {
      // 全てのカードを選択解除しておく
      mTmpEditingDeck.ClearAll();
      mEditView_mc.ClearAll();
      UpdateVisibleThumbnails();
      UpdateDeckStatus();

      CheckTutorial();
    }

    #endregion

    // デッキを登録
    private void RegisterEditDeck()
    {
      // Input is locked while the request runs, and each of the two callbacks unlocks it.
      var api = new SetDeckAPI(UserManager.Instance.Session);

      api.RegisterCallback(
        (AppAPI sender, ImmutableCardDeckModel deck) => {
          MainScene.Instance.Unlock();

          // On error this line is not reached, so the edited copy stays on screen and can be sent
          // again.
          mDeckList.ChangeCardDeck(mTmpEditingDeck);
          NavigationController.PopViewController();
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
      api.Send(mTmpEditingDeck);
    }

    #region その他

    // ビジブルなカードを更新
    private void UpdateVisibleThumbnails()
    {
      var thumbs = this.mEditView_mc.VisibleThumbnails;
      int count = thumbs.Length;
      for (int i = 0; i < count; i++) {
        UpdateThumbnail(thumbs[i]);
      }
    }

    // サムネイルの状態を判定して表示を更新
    private void UpdateThumbnail(CardThumbnail thumb)
    {
      // Checked is set after DisableReason. A card already in a full deck therefore reads
      // MAX_SELECTED yet stays checked, and a tap on it still removes it.
      thumb.DisableReason  = ValidateSelectable(thumb.Card);
      thumb.Checked        = mTmpEditingDeck.Contains(thumb.Card.UqId);
      thumb.IsLeaderCard   = mTmpEditingDeck.LeaderCardUqId == thumb.Card.UqId;
    }

    // デッキのステータスを更新
    private void UpdateDeckStatus()
    {
      mEditView_mc.Update(mTmpEditingDeck.HPTotal, mTmpEditingDeck.CostTotal, mTmpEditingDeck.AttackTotal);
    }

    private bool IsMaxSelected()
    {
      return (mTmpEditingDeck.CardBox.Count >= 16);
    }

    // カードを選択中のデッキに追加できるか検証する
    private CardDisableReason ValidateSelectable(ImmutableCardModel card)
    {
      // 枚数
      if (IsMaxSelected()) {
        // Checks run in order and the first failure wins: a card added to a deck that already
        // holds 16 reports MAX_SELECTED even if it would also exceed the cost.
        return CardDisableReason.MAX_SELECTED;
      }
      // 同名限界
      if (mTmpEditingDeck.InvalidSameCardLimit(card)) {
        return CardDisableReason.SAME_CARD_LIMIT;
      }
      int maxCost = UserManager.Instance.User.MaxCost;
      // 最大コスト
      if (!mTmpEditingDeck.ValidMaxCost(maxCost, null, card)) {
        return CardDisableReason.MAX_COST;
      }

      return CardDisableReason.OK;
    }

    // 選択できない理由を表示する
    private void ShowDisableReason(CardDisableReason reason, ImmutableCardModel card)
    {
      var asset = CameraHelper.AlertLayer;

      switch (reason) {
      case CardDisableReason.MAX_SELECTED:
        AlertsFactory.CreateCantEditDeckReasonFull(asset, 16);
        break;
      case CardDisableReason.SAME_CARD_LIMIT:
        AlertsFactory.CreateCantEditDeckReasonSameCardLimit(asset, card.DeckLimitCount);
        break;
      case CardDisableReason.MAX_COST:
        AlertsFactory.CreateCantEditDeckReasonMaxCostMax(asset);
        break;
      // The caller only passes reasons other than OK, so this branch catches an unexpected value.
      default:
        Debug.LogError("Invalid disable reason.Check your logic.");
        break;
      }
    }

    #endregion

    #region チュートリアル
    private void CheckTutorial()
    {
      // The auto-build tutorial points at the auto button and is shown only while the deck is
      // still unusable.
      if (!mTmpEditingDeck.UsableDeck && TutorialHelper.RequiredAutoDeck) {
        var rect = mEditView_mc.AutoButtonRect;
        TutorialDeckAutoController.Create(CameraHelper.ModalLayer, rect);
      }
    }
    #endregion
  }
}
