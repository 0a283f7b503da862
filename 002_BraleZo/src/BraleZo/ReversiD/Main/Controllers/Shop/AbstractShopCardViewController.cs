/*
 * Shows a filterable, sortable table of shop cards that can be exchanged for a coin currency. Each
 * concrete subclass supplies RetrieveCards, which must fill mAllList before the appear sequence
 * reaches its last step. That last step creates the card view. Every later refresh goes through
 * UpdateDisplay, which rebuilds the list and the table. Sort and filter menus open as modal
 * controllers, and their completion callbacks feed the chosen sort or filter back into
 * UpdateDisplay. Purchase and sale-state events from the shared purchase delegate trigger a
 * refresh that keeps the current sort.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Utils;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers.Shop
{
    public abstract class AbstractShopCardViewController : AbstractShopViewController
    {
        /// <summary>
        /// Full card list for this shop, assigned by the subclass's RetrieveCards; UpdateDisplay
        /// reads it, so it must be set before the view is added.
        /// </summary>
        protected ImmutableShopCardListModel mAllList = null;
        /// <summary>
        /// Filtered and sorted list last passed to the table; row indexes reported by the view
        /// index into this list, so it is only replaced together with BuildTable.
        /// </summary>
        private List<IShopCard> mPurchasableList;

        private ShopCardView mShopCardView_mc = null;
        private CardSortMenuViewController mSortViewController;
        private MultiFilterViewController mFilterViewController;
        /// <summary>
        /// Indexes of the checked filters, kept across refreshes so that updates without a new
        /// filter rebuild the same filter; it starts as null.
        /// </summary>
        private List<List<int>> mCheckedFilterIndexList;

        public AbstractShopCardViewController(DisplayObjectContainer container) : base(container)
        {
            Title = "駒交換";
            // mPurchaseDelegate is created in the base constructor, which runs first, so it can be
            // wired here.
            mPurchaseDelegate.CardPurchasedSuccess = OnCardPurchaseSuccess;
            mPurchaseDelegate.SaleStateChanged = OnSaleStateChanged;
        }

        public override bool ProfileHeaderHidden()
        {
            return false;
        }

        public override bool PreferredNavigationBarShadowHidden()
        {
            return true;
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.SHOP;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
        }

        public override void Disappear(bool animated)
        {
            // The card view is torn down on every disappear and rebuilt by the next appear
            // sequence.
            RemoveShopCardView();
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            // Both modal menus are also closed here, because they can outlive the view that opened
            // them.
            RemoveShopCardView();
            DestroyCardSortViewController();
            DestroyCardFilterViewController();
            base.Destroy();
        }

        /// <summary>
        /// Implementations must assign mAllList and finish only once the list is available; the
        /// final appear step builds the view from it.
        /// </summary>
        protected abstract IEnumerator RetrieveCards();

        protected void StartAppearTask()
        {
            // Any previous appear sequence is stopped before mAppearTask is replaced, and the
            // screen is locked until the final step or an error callback unlocks it.
            StopAppearTask();

            MainScene.Instance.Lock(true);

            // The order matters: bundles load, then cards are retrieved, then the final step
            // unlocks the screen and adds the view, which needs mAllList.
            mAppearTask = Routine.Serial(
                LoadSwfBundles(LinkageSWF.CARD_BOX),
                RetrieveCards(),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    AddShopCardView();
                })
            );

            UnityUtils.StartCoroutine(mAppearTask);
        }

        private void AddShopCardView()
        {
            RemoveShopCardView();

            // The first callback starts a purchase for the tapped row and the second opens its
            // detail, both by indexing mPurchasableList with the row index.
            mShopCardView_mc = new ShopCardView(
                TargetShopType,
                (int index) =>
                {
                    IShopCard card = mPurchasableList[index];
                    mPurchaseDelegate.SelectPurchaseCard(card);
                },
                (int index) =>
                {
                    // The detail screen receives a mutable copy rather than the shop card's own
                    // model.
                    MutableCardModel selectedCardModel = mPurchasableList[index].Card.CopyAsMutableCardModel();
                    PresentOthersCardDetail(selectedCardModel, null);
                }
            );
            mShopCardView_mc.SelectSortCallback = OnSelectSortCallback;
            mShopCardView_mc.SelectFilterCallback = OnSelectFilterCallback;
            mView_mc.addChild(mShopCardView_mc);

            // The initial sort comes from the saved preference, and passing a null filter makes
            // UpdateDisplay reuse the stored checked indexes.
            CardSort sort = UserPrefs.GetShopCardCardSort(CardSortInfoFactory.SHOP);
            UpdateDisplay(true, sort, null);
        }

        private void RemoveShopCardView()
        {
            if (mShopCardView_mc != null)
            {
                mShopCardView_mc.Destroy();
                mView_mc.removeChild(mShopCardView_mc);
                mShopCardView_mc = null;
            }
        }

        private void OnSelectSortCallback()
        {
            DestroyCardSortViewController();

            // The menu opens with the view's current sort preselected.
            mSortViewController = new CardSortMenuViewController(CameraHelper.ModalLayer, CardSortInfoFactory.SHOP, mShopCardView_mc.CurrentCardSort);
            mSortViewController.Appear(true, Content.UNKNOWN, null);
            mSortViewController.CompleteCallback = delegate ()
            {
                // Only a changed sort refreshes the table (with a scroll reset) and is saved; the
                // menu is destroyed in either case.
                if (mSortViewController.ActiveCardSort != mShopCardView_mc.CurrentCardSort)
                {
                    CardSort sort = mSortViewController.ActiveCardSort;
                    UpdateDisplay(true, sort, null);
                    UserPrefs.SaveShopCardCardSort(sort);
                }
                DestroyCardSortViewController();
            };
        }

        private void OnSelectFilterCallback()
        {
            DestroyCardFilterViewController();

            // The same info instance handed to the menu is later passed to UpdateDisplay, so the
            // checks made in the menu reach the stored index list.
            CardFilterInfoList info = CardFilterFactory.CreateShopCard(mCheckedFilterIndexList);
            mFilterViewController = new MultiFilterViewController(CameraHelper.ModalLayer, info);
            mFilterViewController.Appear(true, Content.UNKNOWN, null);
            mFilterViewController.CompleteCallback = delegate ()
            {
                // The table is rebuilt only when the menu reports an updated state; otherwise it
                // is just closed.
                if (mFilterViewController.IsUpdatedState())
                {
                    UpdateDisplay(true, mShopCardView_mc.CurrentCardSort, info);
                }
                DestroyCardFilterViewController();
            };
        }

        private void DestroyCardSortViewController()
        {
            if (mSortViewController != null)
            {
                mSortViewController.Disappear(true);
                mSortViewController.Destroy();
                mSortViewController = null;
            }
        }

        private void DestroyCardFilterViewController()
        {
            if (mFilterViewController != null)
            {
                mFilterViewController.Disappear(true);
                mFilterViewController.Destroy();
                mFilterViewController = null;
            }
        }

        private void OnCardPurchaseSuccess(IShopCard card)
        {
            // The card is marked purchased, then the list is rebuilt with the current sort and no
            // scroll reset, so the table stays where the user was.
            card.Purchased();
            UpdateDisplay(false, mShopCardView_mc.CurrentCardSort, null);
        }

        private void OnSaleStateChanged()
        {
            UpdateDisplay(false, mShopCardView_mc.CurrentCardSort, null);
        }

        private void UpdateDisplay(bool resetScrollPosition, CardSort cardSort, CardFilterInfoList filterInfoList)
        {
            // Availability is judged against the API clock's current time, so sale windows are
            // re-evaluated on every refresh.
            List<IShopCard> purchasableList = mAllList.GetPurchasableList(APIClock.Instance.Now);
            if (filterInfoList == null)
            {
                // 元々チェックされていたフィルタで取得する
                filterInfoList = CardFilterFactory.CreateShopCard(mCheckedFilterIndexList);
            }
            else
            {
                // 永続化のためにチェック状態のインデックス値を保持しておく
                mCheckedFilterIndexList = filterInfoList.GetCheckedIndexList();
            }
            // For example, if 10 cards are purchasable and the filter keeps 3, those 3 are stored
            // in sorted order and the table shows exactly them.
            mPurchasableList = filterInfoList.Filter(purchasableList, cardSort);
            mShopCardView_mc.BuildTable(resetScrollPosition, mPurchasableList, filterInfoList.IsExistCheckedFilter(), cardSort);
        }
    }
}
