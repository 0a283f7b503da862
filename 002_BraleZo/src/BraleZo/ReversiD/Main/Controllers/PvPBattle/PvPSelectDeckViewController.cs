/*
 * Lets the player pick a deck for the PvP type given to the constructor. Appear registers the back
 * key and asks the server for the deck list while the main scene is locked. On success it
 * preselects the deck from DeckHistoryHelper, then builds the footer and a swipeable
 * ChangeDeckViewController. The footer's select button hands the chosen deck to the select
 * callback, and its back button or the device back key runs the back callback. An API error shows
 * an alert whose close runs the error callback, and mDestroy makes responses that arrive after
 * Destroy return without effect.
 */
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.PvPBattle;
using pumpkin.display;
using BraleZo.ReversiD.Services;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers.PvPBattle
{
    /// <summary>
    /// PvP デッキ選択.
    /// </summary>
    public class PvPSelectDeckViewController : AbstractPvPReadyViewController
    {
        #region private member variables

        /// <summary>
        /// Cleared after its first call in ReadyComplete, so the deck is handed over at most once.
        /// </summary>
        System.Action<ImmutableCardDeckModel> mSelectDeckCallback;

        System.Action mBackCallback;

        System.Action mErrorCallback;

        MutableCardDeckListModel mDeckList;

        /// <summary>
        /// Holds the last usable deck; swiping to an unusable deck never replaces it.
        /// </summary>
        ImmutableCardDeckModel mSelectedDeck;

        /// <summary>
        /// デッキ変更コントローラー.
        /// </summary>
        ChangeDeckViewController mDeckController;

        SelectDeckViewFooter mFooter_mc;

        /// <summary>
        /// Set in Destroy so server callbacks that arrive afterwards return without touching views
        /// or the scene lock.
        /// </summary>
        bool mDestroy;
        #endregion
        #region constructor

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="container">このコントローラが管理する Viewの親 Container.</param>
        public PvPSelectDeckViewController(DisplayObjectContainer container,
                                           PvPReadyType type,
                                           System.Action<ImmutableCardDeckModel> selectDeckCallback,
                                           System.Action backCallback,
                                           System.Action errorCallback
                                          ) : base(container)
        {
            Content = Content.PVP_BATTLE_READY;
            this.Title = "デッキ選択";

            this.PvPType = type;

            this.mSelectDeckCallback = selectDeckCallback;
            this.mBackCallback = backCallback;
            this.mErrorCallback = errorCallback;
        }

        #endregion

        #region public method

        /// <summary>
        /// ビュー表示.
        /// </summary>
        /// <param name="animated">アニメーション.</param>
        /// <param name="destinationContent">このコントローラが登場した際の、遷移元のコンテンツID</param>
        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent);

            HardKeyInputService.Instance.RegisterBackEvent(OnBackEvent);
            // The list is fetched again on every Appear.
            RetrieveDeck();
        }

        /// <summary>
        /// ビュー非表示.
        /// </summary>
        /// <param name="animated">アニメーション.</param>
        public override void Disappear(bool animated)
        {
            base.Disappear(animated);

            HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);
        }

        /// <summary>
        /// このコントローラを / このコントローラが管理する Viewを破棄.
        /// </summary>
        public override void Destroy()
        {
            mDestroy = true;

            RemoveFooterView();
            RemoveChangeDeckViewController();

            HardKeyInputService.Instance.UnregisterBackEvent(OnBackEvent);
            base.Destroy();
        }
        #endregion

        #region private method

        void AddFooterView()
        {
            RemoveFooterView();

            mFooter_mc = new SelectDeckViewFooter(()=>
            {
                ReadyComplete();
            }, ()=>
            {
                Back();
            });

            mView_mc.addChild(mFooter_mc);
        }

        void RemoveFooterView()
        {
            if (mFooter_mc != null)
            {
                mView_mc.removeChild(mFooter_mc);
                mFooter_mc = null;
            }
        }

        void AddChangeDeckViewController()
        {
            RemoveChangeDeckViewController();

            // Needs mFooter_mc to exist, since the swipe callback writes its SelectButtonEnabled;
            // RetrieveDeck adds the footer first.
            mDeckController = new ChangeDeckViewController(
                CameraHelper.PvPReadyLayer, false, mDeckList, mSelectedDeck, null,
                (ImmutableCardDeckModel swipeDeck) =>
                {
                    // The select button follows whether the deck in view is usable, while
                    // mSelectedDeck only moves to usable decks; swiping from usable deck A to
                    // unusable deck B disables the button but leaves A selected.
                    mFooter_mc.SelectButtonEnabled = swipeDeck.UsableDeck;
                    if (swipeDeck.UsableDeck)
                    {
                        mSelectedDeck = swipeDeck;
                    }
                }
            );
            mDeckController.Appear(true);
        }

        void RemoveChangeDeckViewController()
        {
            if (mDeckController != null)
            {
                // The controller is destroyed, not just dropped, because it lives on the
                // PvPReadyLayer camera rather than in mView_mc.
                mDeckController.Destroy();
                mDeckController = null;
            }
        }

        void RetrieveDeck()
        {
            DeckListAPI sender = new DeckListAPI(UserManager.Instance.Session);

            sender.RegisterCallback(
                (AppAPI api, MutableCardDeckListModel deckList) =>
                {
                    if (mDestroy)
                    {
                        return;
                    }
                    MainScene.Instance.Unlock();

                    mDeckList = deckList;
                    int deckNo = DeckHistoryHelper.GetPopularDeckNo(mDeckList);
                    // GetPopularDeckNo yields a 1-based number, so deck 3 is read from index 2.
                    mSelectedDeck = mDeckList[deckNo - 1];

                    AddFooterView();
                    AddChangeDeckViewController();
                },
                (AppAPI api, APIError apiError) =>
                {
                    if (mDestroy)
                    {
                        return;
                    }
                    MainScene.Instance.Unlock();

                    AlertsFactory.CreateAPIError(CameraHelper.PvPReadyLayer, apiError, (alert, index) =>
                    {
                        // Closing the alert hands control back through the error callback.
                        mErrorCallback();
                    }, "閉じる");
                }
            );

            // The scene is locked before sending, so input stays blocked until one of the
            // callbacks unlocks it.
            MainScene.Instance.Lock(true);
            sender.Send();
        }

        void ReadyComplete()
        {
            if (mSelectDeckCallback != null)
            {
                // The change-deck controller is torn down before the callback, so it does not
                // outlive the selection.
                RemoveChangeDeckViewController();
                mSelectDeckCallback(mSelectedDeck);
                mSelectDeckCallback = null;
            }
        }

        void Back()
        {
            if (mBackCallback != null)
            {
                mBackCallback();
                // Cleared after use, so the footer's back button and the device back key can only
                // go back once between them.
                mBackCallback = null;
            }
        }

        void OnBackEvent(System.Object sender, HardKeyBackEventArgs args)
        {
            // Goes back only when the navigation currently allows it.
            if (AndroidBackable.BackablePvPReadyNavigation())
            {
                Back();
            }
        }
        #endregion
    }
}
