/*
 * Shared base for the deck warehouse screens. It fixes the navigation bar styling and provides
 * alerts plus server calls that rename, re-comment, delete, favorite or fetch the detail of a
 * stocked deck. Each server call locks MainScene input before sending and unlocks it in its
 * success or error callback. Results reach the subclass only through the callbacks it passes in.
 * Delete and favorite responses overwrite the StockDeckStatus held by the shared DeckValidator.
 * Leaving the warehouse goes through Dismiss, which hands the chosen deck, or null, to the dismiss
 * callback at most once.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers
{
    /// <summary>
    /// 載せかえを行わないデッキ情報画面を表示・操作するコントローラー
    /// </summary>
    public abstract class StockDeckBaseViewController : AppViewController
    {
        /// <summary>
        /// デッキ倉庫から戻った際に呼ばれるコールバック
        /// </summary>
        protected System.Action<StockDeckModel> mDismissCallback;

        /// <summary>
        /// デッキ倉庫に入る際のデッキの状態
        /// </summary>
        protected DeckValidator mDeckValidator;

        /// <summary>
        /// 載せ替え中のデッキ
        /// </summary>
        protected ICardDeck mTargetCardDeck;

        /// <summary>
        /// インスタンスを生成します
        /// </summary>
        public StockDeckBaseViewController(DisplayObjectContainer container, DeckValidator deckValidator, ICardDeck targetCardDeck, System.Action<StockDeckModel> dismissCallback)
            : base(container)
        {
            // The target deck is stored as given and may be null. ShowApplyStockDeckAlert calls
            // mTargetCardDeck.IsEmpty() without a null check, so a subclass must not reach it when
            // no target deck was supplied.
            Title = "デッキ倉庫";
            mDeckValidator = deckValidator;
            mTargetCardDeck = targetCardDeck;
            mDismissCallback = dismissCallback;
        }

        /// <summary>
        /// ナビゲーションバーの背景スタイルを返す
        /// </summary>
        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            // Fixed brown bar with the warehouse icon, no shadow and a null subtitle for every
            // warehouse screen.
            return NavigationBarStyle.BROWN;
        }

        /// <summary>
        /// ナビゲーションバーのタイトルに表示するアイコンの種類を返す
        /// </summary>
        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.STOCKDECK;
        }

        /// <summary>
        /// ナビゲーションバーの影を見えないようにするかを返す
        /// </summary>
        public override bool PreferredNavigationBarShadowHidden()
        {
            return true;
        }

        /// <summary>
        /// ナビゲーションバーのサブタイトルを返す
        /// </summary>
        public override string PreferredNavigationBarSubTitle()
        {
            return null;
        }

        /// <summary>
        /// 画面に現れる直前にコールされます
        /// </summary>
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
        }


        /// <summary>
        /// 画面から隠れる直前にコールされます
        /// </summary>
        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        /// <summary>
        /// このビューコントローラーを解放できる状態にするよ。
        /// 何回よんでもいいよ。
        /// </summary>
        public override void Destroy()
        {
            // Clearing the callback before base teardown turns any later Dismiss, for example from
            // an alert closed after destruction, into a no-op.
            mDismissCallback = null;
            base.Destroy();
        }

        /// <summary>
        /// デッキ倉庫を閉じます
        /// </summary>
        protected void Dismiss(StockDeckModel targetReadStockDeck = null)
        {
            // The callback is nulled right after it runs, so a second Dismiss, say from both an
            // alert and an error path, does not close the warehouse twice.
            if (mDismissCallback != null) {
                mDismissCallback.Invoke(targetReadStockDeck);
                mDismissCallback = null;
            }
        }

        /// <summary>
        /// Opens the comment input alert. The comment is sent only on a positive choice; on cancel
        /// resultCallback is never called.
        /// </summary>
        protected void ShowChangeDeckCommentAlert(StockDeckModel deck, System.Action<bool> resultCallback)
        {
            InputCommentAlert alert = null;
            // The delegate reads alert.Comment, so the local is declared first and then assigned
            // the factory result the delegate captures.
            alert = AlertsFactory.CreateStockDeckChangeComment(CameraHelper.AlertLayer, delegate (IAlert sender, int index) {
                if (alert.IsSelectPositive) {
                    ChangeDeckComment(deck, alert.Comment, resultCallback);
                }
            });
        }

        /// <summary>
        /// Same flow as the comment alert, but the input starts filled with the deck's current
        /// name.
        /// </summary>
        protected void ShowChangeDeckNameAlert(StockDeckModel deck, System.Action<bool> resultCallback)
        {
            InputDeckNameAlert alert = null;
            alert = AlertsFactory.CreateChangeDeckName(CameraHelper.AlertLayer, deck.DeckName, delegate (IAlert sender, int index) {
                if (sender.IsSelectPositive) {
                    ChangeDeckName(deck, alert.DeckName, resultCallback);
                }
            });
        }

        /// <summary>
        /// Unlocks input and stops the subclass's appear task before showing the error, so a
        /// stalled fetch cannot keep the screen locked. Dismiss runs only after the user closes the
        /// alert and only when isDismiss is true; every call in this file uses the default false.
        /// </summary>
        protected void OnAPIError(APIError apiError, bool isDismiss = false)
        {
            MainScene.Instance.Unlock();
            StopAppearTask();
            AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, delegate(IAlert alert, int index) {
                    if( isDismiss ) {
                        Dismiss();
                    }
                },
                "閉じる");
        }

        protected void ShowConfirmRemoveStockDeckAlert(StockDeckModel deck, System.Action successCallback)
        {
            // Only the positive button sends the delete request; the negative one just closes the
            // alert.
            Alert.Create(CameraHelper.AlertLayer, "デッキ削除", "このデッキを削除しますか？", "はい", "いいえ", delegate (IAlert alert, int index) {
                    if (alert.IsSelectPositive) {
                        RemoveStockDeck(deck, successCallback);
                    }
                },
                "sfx_sys005");
        }

        protected void ShowCompleteRemoveStockDeckAlert(StockDeckModel deck, System.Action successCallback)
        {
            // successCallback runs when this completion alert is closed, not when the server
            // responds, so a subclass that pops its screen there waits for the user.
            Alert.Create(CameraHelper.AlertLayer, "デッキ削除", "削除しました。", delegate (IAlert alert, int index) {
                    successCallback();
                },
                "閉じる", "sfx_sys005");
        }

        protected void RemoveStockDeck(StockDeckModel stockDeck, System.Action successCallback)
        {
            // Input stays locked from here until the server answers.
            MainScene.Instance.Lock ();

            ImmutableSessionModel session = UserManager.Instance.Session;
            StockDeckRemoveAPI api = new StockDeckRemoveAPI(session);
            api.RegisterCallback(
                delegate (AppAPI sender, StockDeckModel deck, StockDeckStatusModel newStockDeckStatus) {
                    MainScene.Instance.Unlock();
                    ShowCompleteRemoveStockDeckAlert(deck, successCallback);
                    // The validator's status is replaced with the server's post-delete status.
                    // This is skipped when no validator was given.
                    if( mDeckValidator != null ) {
                        mDeckValidator.StockDeckStatus = newStockDeckStatus;
                    }
                },
                delegate(AppAPI sender, APIError apiError) {
                    MainScene.Instance.Unlock();
                    OnAPIError(apiError);
                }
            );
            api.Send(stockDeck);
        }

        protected void ShowApplyStockDeckAlert(StockDeckModel stockDeck, System.Action removedCallback)
        {
            // Details are fetched first if the deck has no cards. Then one of three cases is
            // chosen. If the validator reports exactly 16 names from the deck's cards, deletion is
            // offered instead of loading. If the target deck is empty, the stock deck is handed
            // back through Dismiss without asking. Otherwise a confirmation naming the target
            // deck's type, its name and the stock deck's name is shown, and Dismiss runs only on a
            // positive choice.
            RetrieveStockDeckDetailIfRequired(stockDeck, delegate (StockDeckModel detailStockDeck) {
                List<string> notExistCardNames = mDeckValidator.GetNotExistCardNames(stockDeck.ToList());
                if (notExistCardNames.Count == 16) {
                    AlertsFactory.CreateStockDeckRemove(CameraHelper.AlertLayer, delegate (IAlert sender, int index) {
                        if( sender.IsSelectPositive ) {
                            RemoveStockDeck(stockDeck, removedCallback);
                        }
                    });
                } else if( mTargetCardDeck.IsEmpty() ) {
                    Dismiss(stockDeck);
                } else {
                    AlertsFactory.CreateStockDeckRead(CameraHelper.AlertLayer, DeckHelper.GetDeckTypeName(mTargetCardDeck.Type), mTargetCardDeck.DeckName, stockDeck.DeckName, delegate (IAlert sender, int index) {
                        if( sender.IsSelectPositive ) {
                            Dismiss(stockDeck);
                        }
                    });
                }
            });
        }

        protected void SwitchFavoriteStockDeck(StockDeckModel stockDeck, System.Action successCallback)
        {
            // Sends the negation of the current flag: a deck with Favorite false is sent true.
            MainScene.Instance.Lock();

            ImmutableSessionModel session = UserManager.Instance.Session;
            StockDeckFavoriteAPI api = new StockDeckFavoriteAPI(session);
            api.RegisterCallback(
                delegate (AppAPI sender, StockDeckModel changedStockDeck, StockDeckStatusModel newStockDeckStatus) {
                    MainScene.Instance.Unlock();
                    if( mDeckValidator != null ) {
                        mDeckValidator.StockDeckStatus = newStockDeckStatus;
                    }
                    // successCallback may be null; it is only invoked after the validator status
                    // is updated.
                    if (successCallback != null) {
                        successCallback();
                    }
                },
                delegate(AppAPI sender, APIError apiError) {
                    // No Unlock here because OnAPIError performs it.
                    OnAPIError(apiError);
                }
            );
            api.Send(stockDeck, !stockDeck.Favorite);
        }

        private void RetrieveStockDeckDetailIfRequired(StockDeckModel stockDeck, System.Action<StockDeckModel> successCallback)
        {
            // A deck with at least one card counts as already detailed, and the same instance is
            // passed back synchronously. An empty deck is fetched, and the response model, not the
            // argument, reaches the callback.
            if( stockDeck.Count > 0 ) {
                successCallback( stockDeck );
                return;
            }
            MainScene.Instance.Lock();

            StockDeckDetailAPI api = new StockDeckDetailAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                delegate (AppAPI sender, StockDeckModel stockDeckDetail) {
                    MainScene.Instance.Unlock();
                    successCallback( stockDeckDetail );
                },
                delegate (AppAPI sender, APIError apiError) {
                    // On error successCallback never runs, so the caller's flow simply stops after
                    // the error alert.
                    OnAPIError(apiError);
                }
            );
            api.Send(stockDeck);
        }

        /// <summary>
        /// Reports success as true immediately. On failure it reports false only after the error
        /// alert is closed. Unlike OnAPIError, it neither stops the appear task nor dismisses.
        /// </summary>
        private void ChangeDeckName(StockDeckModel deck, string newDeckName, System.Action<bool> resultCallback)
        {
            MainScene.Instance.Lock();
            var api = new StockDeckChangeNameAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                delegate (AppAPI sender, StockDeckModel stockDeck) {
                    MainScene.Instance.Unlock();
                    resultCallback(true);
                },
                delegate(AppAPI sender, APIError apiError) {
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, delegate(IAlert alert, int index) {
                            resultCallback(false);
                        },
                        "閉じる");
                }
            );
            api.Send(deck, newDeckName);
        }

        /// <summary>
        /// Mirrors ChangeDeckName, sending the new comment instead of a name.
        /// </summary>
        private void ChangeDeckComment(StockDeckModel deck, string newDeckComment, System.Action<bool> resultCallback)
        {
            MainScene.Instance.Lock();
            var api = new StockDeckChangeCommentAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                delegate (AppAPI sender, StockDeckModel stockDeck) {
                    MainScene.Instance.Unlock();
                    resultCallback(true);
                },
                delegate (AppAPI sender, APIError apiError) {
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, delegate (IAlert alert, int index) {
                        resultCallback(false);
                    },
                        "閉じる");
                }
            );
            api.Send(deck, newDeckComment);
        }
    }
}
