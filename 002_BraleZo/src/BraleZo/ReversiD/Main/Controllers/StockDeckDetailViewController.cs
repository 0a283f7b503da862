/*
 * Shows one stocked deck with favorite, delete and load buttons, relying on the base controller
 * for API calls and alerts. On Appear it locks input, fetches deck detail when the model holds no
 * cards, then builds the deck view and buttons and paints the favorite state. Disappear cancels
 * that task and tears the views down, so views exist only between the two calls. A deletion,
 * whether chosen directly or offered during loading, runs mRemoveCallback and pops this
 * controller. Renaming opens the name alert, either from the name area or from a deck menu modal
 * this controller creates and destroys.
 */
using System.Collections;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers
{
    /// <summary>
    /// 載せかえを行わないデッキ情報画面を表示・操作するコントローラー
    /// </summary>
    public class StockDeckDetailViewController : StockDeckBaseViewController
    {
        /// <summary>
        /// 保持しているデッキ
        /// </summary>
        private StockDeckModel mStockDeck;
        private StockDeckView mStockDeckView_mc;

        // ボタン群
        private MovieClip mButtons_mc;
        private MovieClip mFavorite_mc;
        private UIShiftDownButton mFavorite_btn;
        private UIShiftDownButton mTrash_btn;
        private UIShiftDownButton mLoad_btn;

        private System.Action mRemoveCallback;

        private DeckMenuViewController mDeckMenuViewController;

        public StockDeckDetailViewController(DisplayObjectContainer container, DeckValidator deckValidator, ICardDeck targetCardDeck, StockDeckModel stockDeck, System.Action removeCallback, System.Action<StockDeckModel> dismissCallback)
            : base(container, deckValidator, targetCardDeck, dismissCallback)
        {
            Content = Content.STOCK_DECK_DETAIL;
            Title = "デッキ倉庫";
            mRemoveCallback = removeCallback;
            mStockDeck = stockDeck; 
        }

        /// <summary>
        /// 画面に現れる直前にコールされます
        /// </summary>
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            // Views are not built synchronously; they appear only when the appear task finishes.
            StartAppearTask();
        }
            
        /// <summary>
        /// 画面から隠れる直前にコールされます
        /// </summary>
        public override void Disappear(bool animated)
        {
            // Stopping the task first keeps a fetch still in flight from adding views after
            // RemoveViews has cleared them.
            StopAppearTask();
            RemoveViews();
            base.Disappear(animated);
        }

        /// <summary>
        /// このビューコントローラーを解放できる状態にするよ。
        /// 何回よんでもいいよ。
        /// </summary>
        public override void Destroy()
        {
            mStockDeck = null;
            mRemoveCallback = null;
            base.Destroy();
        }

        private void StartAppearTask()
        {
            // StopAppearTask cancels any earlier run so two tasks cannot both add views. The lock
            // is released only in the final step or by OnAPIError on a failed fetch.
            MainScene.Instance.Lock();
            StopAppearTask();
            mAppearTask = Routine.Serial(
                RetrieveStockDeckDetail(),
                Routine.Func(delegate() {
                        MainScene.Instance.Unlock();
                        AddViews();
                        OnUpdateStockDeck();
                    })
            );
            UnityUtils.StartCoroutine(mAppearTask);
        }

        private IEnumerator RetrieveStockDeckDetail()
        {
            // A deck that already has cards needs no fetch, and the serial routine moves straight
            // to building views.
            if( mStockDeck.Count > 0 ) {
                yield break;
            }

            // waiting is polled once per frame. Only success clears it; on error OnAPIError calls
            // StopAppearTask, so the routine is stopped rather than resumed. The response model is
            // not stored, and later steps read mStockDeck.
            bool waiting = true;
            ImmutableSessionModel session = UserManager.Instance.Session;
            StockDeckDetailAPI api = new StockDeckDetailAPI(session);
            api.RegisterCallback(
                delegate (AppAPI sender, StockDeckModel stockDeck) {
                    waiting = false;
                },
                delegate (AppAPI sender, APIError apiError) {
                    OnAPIError(apiError);
                }
            );
            api.Send(mStockDeck);
            while (waiting) {
                yield return null;
            }
        }

        private void AddViews()
        {
            // The deck view must exist first because AddButtons positions and scales itself from
            // its x, y, height and scaleX.
            AddDeckView();
            AddButtons();
        }

        private void RemoveViews()
        {
            // The modal menu is closed before the views it was opened from are removed.
            DestroyDeckMenuViewController();
            RemoveDeckView();
            RemoveButtons();
        }

        private void AddDeckView()
        {
            mStockDeckView_mc = new StockDeckView(
                delegate (DeckView sender) { // OnSelectNameCallback
                    ShowChangeDeckNameAlert();
                },
                delegate (DeckView sender) { // OnSelectTagCallback
                    PresentDeckMenuViewController();
                },
                delegate (DeckView sender, ImmutableCardModel selectedCard, bool isLongTouch) { // OnSelectCardCallback
                    // Finds the deck's own entry by UqId rather than using the tapped model
                    // directly. The last two view callbacks are intentionally empty.
                    int cardIndex = mStockDeck.SearchIndexByUqId(selectedCard.UqId);
                    MutableCardModel targetCard = mStockDeck[cardIndex].CopyAsMutableCardModel();

                    PresentOthersCardDetail(targetCard);
                },
                delegate (DeckView sender) {
                },
                delegate (DeckView sender) {
                }
            );

            mView_mc.addChild(mStockDeckView_mc);

            // Fits the deck view into the area between the navigation bar and the close footer.
            Rect safeRect = LayoutUtils.CalculateContentRect(LayoutUtils.NAV_BAR_H, LayoutUtils.FOOTER_CLOSE_H);
            mStockDeckView_mc.ContainInRect(safeRect, 145f);
        }

        private void RemoveDeckView()
        {
            if (mStockDeckView_mc != null) {
                mStockDeckView_mc.Destroy();
                mView_mc.removeChild(mStockDeckView_mc);
                mStockDeckView_mc = null;
            }
        }

        private void AddButtons()
        {
            mButtons_mc = LinkageSWF.CreateMovieClip(LinkageSWF.STOCKDECK, "StockDeckDetailButtons");
            mView_mc.addChild(mButtons_mc);

            float scale = mStockDeckView_mc.scaleX;

            mButtons_mc.x = mStockDeckView_mc.x;
            // The buttons overlap the bottom of the deck view by 25 units at its scale. For
            // example, with y 100, height 500 and scale 0.8, the buttons sit at 100 + 500 − 20 =
            // 580.
            mButtons_mc.y = mStockDeckView_mc.y + (mStockDeckView_mc.height) - (25.0f * scale);
            mButtons_mc.scaleX = mButtons_mc.scaleY = scale;

            mFavorite_mc = mButtons_mc.getChildByName<MovieClip>("fav_btn");
            mFavorite_btn = new UIShiftDownButton(mFavorite_mc, delegate (UIButton sender) {
                    SwitchFavorite();
                },
                null);

            MovieClip trash_mc = mButtons_mc.getChildByName<MovieClip>("trash_btn");
            mTrash_btn = new UIShiftDownButton(trash_mc, delegate(UIButton sender) {
                    StartRemoveStockDeck();
                },
                null);

            MovieClip load_mc = mButtons_mc.getChildByName<MovieClip>("load_btn");
            mLoad_btn = new UIShiftDownButton(load_mc, delegate(UIButton sender) {
                    StartApplyStockDeck();
                },
                null);
            // Without a target deck there is nothing to load into, and ShowApplyStockDeckAlert
            // would dereference the null mTargetCardDeck.
            mLoad_btn.Visible = (mTargetCardDeck == null) ? false : true;
        }

        private void StartApplyStockDeck()
        {
            // Loading can end in deletion when ShowApplyStockDeckAlert offers it, so its removal
            // path shares OnRemovedStockDeck.
            ShowApplyStockDeckAlert(mStockDeck, delegate () {
                    OnRemovedStockDeck();
                }
            );
        }

        private void StartRemoveStockDeck()
        {
            ShowConfirmRemoveStockDeckAlert(mStockDeck, delegate () {
                OnRemovedStockDeck();
                }
            );
        }

        private void OnRemovedStockDeck()
        {
            // The owner is told first and then this screen is popped, which triggers Disappear and
            // tears the views down.
            if (mRemoveCallback != null) {
                mRemoveCallback();
            }
            NavigationController.PopViewController();
        }

        private void SwitchFavorite()
        {
            SwitchFavoriteStockDeck(mStockDeck, delegate() {
                    OnUpdateStockDeck();
                }
            );
        }

        private void RemoveButtons()
        {
            // Every step is null-guarded, so this works even when AddButtons never ran because the
            // fetch failed.
            if( mButtons_mc != null ) {
                mView_mc.removeChild(mButtons_mc);
                mButtons_mc = null;
            }

            if( mFavorite_btn != null ) {
                mFavorite_btn.Destroy();
                mFavorite_btn = null;
                mFavorite_mc = null;
            }

            if( mTrash_btn != null ) {
                mTrash_btn.Destroy();
                mTrash_btn = null;
            }

            if( mLoad_btn != null ) {
                mLoad_btn.Destroy();
                mLoad_btn = null;
            }
        }

        private void OnUpdateStockDeck()
        {
            // Frame 2 shows a favorite deck and frame 1 a normal one.
            mFavorite_mc.gotoAndStop( mStockDeck.Favorite ? 2 : 1 );
            mStockDeckView_mc.Update(mStockDeck);
        }

        private void PresentDeckMenuViewController()
        {
            // The modal goes on the modal layer. Both callbacks are set right after Appear and
            // before any user input can fire them.
            mDeckMenuViewController = new DeckMenuViewController(CameraHelper.ModalLayer, mStockDeck);
            mDeckMenuViewController.Appear (true);
            mDeckMenuViewController.SelectMenuCellCallback = delegate (int index, ISelectMenuInfo selectedInfo) {
                SelectDeckMenuCell(selectedInfo);
            };
            mDeckMenuViewController.CloseCallback = delegate () {
                DestroyDeckMenuViewController();
            };
        }

        private void SelectDeckMenuCell(ISelectMenuInfo info)
        {
            // Only DECK_CHANGE_NAME is handled; any other destination is logged. The menu is
            // destroyed in both cases.
            switch( info.DestinationContent ) {
            case Content.DECK_CHANGE_NAME:
                ShowChangeDeckNameAlert();
                break;
            default:
                UnityEngine.Debug.LogError("Invalid info.DestinationContent >>> " + info.DestinationContent);
                break;
            }
            DestroyDeckMenuViewController();
        }

        private void DestroyDeckMenuViewController()
        {
            // The null check lets both CloseCallback and RemoveViews call this without destroying
            // the menu twice.
            if( mDeckMenuViewController != null ) {
                mDeckMenuViewController.Disappear(true);
                mDeckMenuViewController.Destroy();
                mDeckMenuViewController = null;
            }
        }

        private void ShowChangeDeckNameAlert()
        {
            // The deck view is refreshed only on a successful rename; a failure leaves the view as
            // it was.
            ShowChangeDeckNameAlert(mStockDeck, delegate (bool result) {
                    if( result ) {
                        OnUpdateStockDeck();
                    }
                }
            );
        }
    }
}
