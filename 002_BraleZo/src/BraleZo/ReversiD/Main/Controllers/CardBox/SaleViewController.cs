/*
 * Drives the card-box sale screen. Each time it appears, it fetches the card box from the server
 * and builds a SaleView over it. Cards the player picks go into mSaleCards, which lasts for the
 * controller's whole life and is shown again when the view is rebuilt. Selling asks for
 * confirmation, sends the queue, removes the sold cards from the local box, updates the user's
 * gold, and clears the queue. The screen is locked to taps while each request is running.
 */
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Audio;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Caches;
using pumpkin.display;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Views.CardBox;
using io = System.IO;
using BraleZo.ReversiD.Main.Helpers;

namespace BraleZo.ReversiD.Main.Controllers.CardBox {
  /* 売却 */
  public class SaleViewController : AppViewController {
    SaleView mSaleView_mc;
    ImmutableCardModel mCard; /* 詳細画面用に保存しておくカード */

    MutableCardBoxModel mCardBox; /* カードボックス取得用 */
    /// <summary>
    /// Created once in the constructor, so chosen cards survive Disappear and Appear;
    /// ClearSaleCards and Uncheck are the only places they leave it.
    /// </summary>
    MutableCardBoxModel mSaleCards; /* 売却カード */

    /* ---------------------------
     * constructor
     * ***************************/

    public SaleViewController (DisplayObjectContainer container)
      : base(container) {
      Content = Content.CARD_BOX_SALE;
      Title = "売却";
      mSaleCards = new MutableCardBoxModel(); /* リセット用 */
    }

    /* ---------------------------
     * override function
     * ***************************/

    public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN) {
      base.Appear(animated, destinationContent);
      // The card box is fetched again on every appearance; the view is built only after the
      // response arrives.
      RetrieveCardBox();
    }

    public override void Disappear(bool animated) {
      // Passing through RemoveSaleView is harmless here even though Destroy also calls it, because
      // it checks for null and sets the field to null.
      RemoveSaleView();
      base.Disappear(animated);
    }

    public override void Destroy() {
      RemoveSaleView();
      LinkageSWF.Dispose("swf/main/card_box.swf", true);
      base.Destroy();
    }

    /// <summary>
    /// After a long touch opens the detail modal, a card that became protected while queued is
    /// taken out of the queue. A normal tap follows the same rules as selecting a material: show
    /// why a disabled card can't be picked, queue an enabled one, or unqueue one already checked.
    /// </summary>
    public void DelegateSelectCard(CardBoxView sender, int index, CardThumbnail thumb) {
      ImmutableCardModel card = thumb.Card;
      if (thumb.IsLongTouch) {
        PresentModalCardDetailView(card as MutableCardModel, true, delegate() {
          mSaleView_mc.ReloadVisibleThumbnailAtIndex(index);
          /* Protect付与しているのに売却キューに入っていたら削除 */
          if (card.IsProtect && mSaleCards.ContainsByUqId(card.UqId)) {
            Debug.LogWarning("Cannot sale for protected.");
            Uncheck(thumb.Card);
          }
        });
      } else {
        if (thumb.Checked == false && thumb.DisableReason != CardDisableReason.NONE) {
          ShowDisableReason(thumb.DisableReason);
        } else if (thumb.Checked == false) {
          Check(thumb.Card);
        } else {
          Uncheck(thumb.Card);
        }
      }
    }

    public void DelegateAppearCards(CardBoxView sender, int index, CardThumbnail thumb) {
      UpdateThumbnail(thumb);
    }

    public void DelegateSelectCardSort(CardSort sort) {
      // The sort order is stored on the card box model, and reloading the table redraws it in that
      // order.
      mCardBox.SortOrder = sort;
      mSaleView_mc.ReloadTable();
    }

    /* ---------------------------
     * function
     * ***************************/

    /* カードボックス取得 */
    public void RetrieveCardBox() {
      CardBoxAPI cardBoxAPI = new CardBoxAPI(UserManager.Instance.Session);
      cardBoxAPI.RegisterCallback(
        delegate(AppAPI sender, MutableCardBoxModel cardBox) {
          /* 通信成功 */
          Utils.Timer.SetTimeout(UNLOCK_DELAY_TIME, delegate() {
            MainScene.Instance.Unlock();
          });

          mCardBox = cardBox;

          AddSaleView();
        },
        delegate(AppAPI sender, APIError apiError) {
          /* 通信失敗 */
          MainScene.Instance.Unlock();
          AlertsFactory.CreateAPIError(
            CameraHelper.AlertLayer,
            apiError,
            null,
            "閉じる"
            );
        }
        );

      /* API実行中はタップ不可 */
      MainScene.Instance.Lock(true);
      cardBoxAPI.Send(false);
    }

    /* ---------------------------
     * private function
     * ***************************/

    private void SaleCards() {
      // An empty queue shows an alert and sends nothing. Otherwise one of two confirm alerts
      // appears, depending on whether the queue holds A-rank cards, and the sale is sent only on a
      // positive answer.
      if (mSaleCards.Count == 0) {
        AlertsFactory.CreateCantSaleForEmpty(CameraHelper.AlertLayer);
        return;
      }

      bool contain = mSaleCards.ContainARankCards;
      if (contain) {
        AlertsFactory.CreateIncludeARankSale(CameraHelper.AlertLayer,
          delegate(IAlert sender, int index) {
          if (sender.IsSelectPositive) {
            SendSaleCards();
          }
        });
      } else {
        AlertsFactory.CreateSaleCard(CameraHelper.AlertLayer,
          delegate(IAlert sender, int index) {
          if (sender.IsSelectPositive) {
            SendSaleCards();
          }
        });
      }

    }

    private void SendSaleCards() {
      CardBoxSaleAPI cardBoxSaleAPI = new CardBoxSaleAPI(UserManager.Instance.Session);
      cardBoxSaleAPI.RegisterCallback(
        delegate(AppAPI sender, ImmutableCardBoxModel saledCards, ImmutableBeforeAfterModel<long> gold, ImmutableBeforeAfterModel<int> currentCard) {
        MainScene.Instance.Unlock();
        AudioManager.Instance.PlaySE(SE_MAIN.SOLD);

        /* キャッシュ情報更新 */
        foreach (ImmutableCardModel card in mSaleCards) {
          mCardBox.RemoveCardByUqId(card.UqId);
        }

        /* ユーザー情報更新 */
        UserManager.Instance.UpdateSaleResult(gold.After, currentCard.After);

        /* 売却成功 */
        ClearSaleCards();
        // The alert shows the gold gained and the new total; for example, Before 1000 and After
        // 1600 shows 600 gained with 1600 total.
        AlertsFactory.CreateSaleAfter(CameraHelper.AlertLayer,
          gold.After - gold.Before, gold.After);
      },
        delegate(AppAPI sender, APIError apiError) {
        /* 通信失敗 */
        MainScene.Instance.Unlock();
        AlertsFactory.CreateAPIError(
          CameraHelper.AlertLayer,
          apiError,
          null,
          "閉じる"
          );

      }
        );

      MainScene.Instance.Lock(true);

      cardBoxSaleAPI.Send(mSaleCards);
    }

    /* セールビュー追加 */
    private void AddSaleView() {
      // The 16 is the queue limit, matching the MAX_SELECTED alert below. The two delegates handle
      // the sell button and the clear button.
      mSaleView_mc = new SaleView(16, delegate(SaleView sender) { SaleCards(); }, delegate(SaleView sender) { ClearSaleCards(); });
      mView_mc.addChild(mSaleView_mc);
      mSaleView_mc.Delegate = this;
      mSaleView_mc.BuildTable(mCardBox, CardFilter.ALL);
      // Cards queued before the view was rebuilt are put back into the new view's sale list.
      foreach (ImmutableCardModel card in mSaleCards) {
        mSaleView_mc.AddSaleCard(card);
      }
    }

    /* セールビュー削除 */
    private void RemoveSaleView() {
      if (mSaleView_mc != null) {
        mSaleView_mc.Destroy();
        mView_mc.removeChild(mSaleView_mc);
        mSaleView_mc = null;
      }
    }

    /* 売却しようとしたカードをクリアする */
    private void ClearSaleCards() {
      /* キャッシュ削除 */
      mSaleCards.ClearAll();
      // The thumbnails are reloaded after the model is emptied so their checked marks disappear.
      mSaleView_mc.ReloadVisibleThumbnails();
      /* 売却カード削除 */
      mSaleView_mc.ClearCards();
    }

    /* クリックされたカードを売却リストに追加する
     * card: 追加するカード */
    private void Check(ImmutableCardModel card) {
      // Check and Uncheck change the model and the view's sale list together, so the two stay in
      // step.
      mSaleCards.AddCard(card);
      mSaleView_mc.AddSaleCard(card);
      UpdateVisibleThumbnails();
    }

    /* クリックされたカードを売却リストから削除する
     * card: 除外するカード */
    private void Uncheck(ImmutableCardModel card) {
      mSaleCards.RemoveCardByUqId(card.UqId);
      mSaleView_mc.RemoveSaleCard(card);
      UpdateVisibleThumbnails();
    }

    private void UpdateVisibleThumbnails() {
      foreach (var thumb in mSaleView_mc.VisibleThumbnails) {
        UpdateThumbnail(thumb);
      }
    }

    /* サムネイルの情報を更新する
     * thumb: サムネイル */
    private void UpdateThumbnail(CardThumbnail thumb) {
      // Membership is checked by UqId, not by model equality.
      thumb.DisableReason = SaleValidation.ValidateSale(thumb.Card, mSaleCards.Cards);
      thumb.Checked = mSaleCards.ContainsByUqId(thumb.Card.UqId);
    }

    /* 選択不可の理由を出力する処理 */
    private void ShowDisableReason(CardDisableReason reason) {
      DisplayObjectContainer layer = CameraHelper.AlertLayer;
      // Only these three reasons can come up on this screen; anything else is logged as an error.
      switch(reason) {
      case CardDisableReason.MAX_SELECTED:
        AlertsFactory.CreateCantSaleForTooMany(layer, 16);
        break;
      case CardDisableReason.BUSY:
        AlertsFactory.CreateCantSaleForBusy(layer);
        break;
      case CardDisableReason.PROTECTED:
        AlertsFactory.CreateCantSaleForProtect(layer);
        break;
      default:
        Debug.LogError("Invalid sale reason.Check your logic.");
        break;
      }
    }
  }
}
