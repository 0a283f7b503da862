/*
 * Lists evolution items that can be exchanged for reverse coins and passes a tapped item to the
 * purchase delegate. Appear runs a sequence that loads the evolution item bundle, fetches the full
 * item list into mEvoItemList and then builds the view. The view is built from the items
 * purchasable at the API clock's current time. Purchase success and sale-state changes both
 * recompute that subset and reload the existing view. Destroy also unloads each fetched item's
 * material by id.
 */
using UnityEngine;
using System;
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using BraleZo.ReversiD.AssetBundles;
using common = BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Main.Controllers.Shop
{
    public class ShopEvoItemViewController : AbstractShopViewController
    {
        /// <summary>
        /// Full fetched list; the purchasable subset is always derived from it and never fetched on
        /// its own.
        /// </summary>
        private MutableEvolutionItemBoxListModel mEvoItemList;
        /// <summary>
        /// Subset of mEvoItemList purchasable at the time of the last build or reload.
        /// </summary>
        private MutableEvolutionItemBoxListModel mPurchasableList;

        private ShopEvoItemView mShopEvoItemView_mc = null;

        public ShopEvoItemViewController(DisplayObjectContainer container) : base(container)
        {
            Content = Content.SHOP_REVERSE_COIN_EVOITEM;
            Title = "進化アイテム交換";
            mPurchaseDelegate.EvoItemPurchasedSuccess = OnEvoItemPurchasedSuccess;
            mPurchaseDelegate.SaleStateChanged = OnSaleStateChanged;
        }

        public override bool ProfileHeaderHidden()
        {
            return false;
        }

        public override bool PreferredNavigationBarShadowHidden()
        {
            // Unlike the card shop controllers, this screen keeps the navigation bar shadow.
            return false;
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.SHOP;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            // Only the view is dropped here; the fetched list stays, so Destroy can still unload
            // item materials afterwards.
            RemoveShopEvoItemView();
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            RemoveShopEvoItemView();

            // Materials are unloaded only if the list was fetched; for example, a list of three
            // items leads to three unload calls, one per item id.
            if (mEvoItemList != null)
            {
                mEvoItemList.All.ForEach(item =>
                {
                    AssetBundleUtils.UnloadEvItemMaterial(item.Id);
                });
            }

            base.Destroy();
        }

        private void StartAppearTask()
        {
            // Stops any earlier sequence and locks the screen; the final step, or the error
            // callback, unlocks it.
            StopAppearTask();

            MainScene.Instance.Lock(true);

            // AddShopEvoItemView reads mEvoItemList, so the retrieval step has to come before the
            // final step.
            mAppearTask = Routine.Serial
            (
                LoadSwfBundles(LinkageSWF.EVO_ITEM_BOX),
                RetrieveEvoItemEvoItemList(),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    AddShopEvoItemView();
                })
            );

            UnityUtils.StartCoroutine(mAppearTask);
        }

        private IEnumerator RetrieveEvoItemEvoItemList()
        {
            bool retrieving = true;

            ReverseCoinShopEvoItemListAPI api = new ReverseCoinShopEvoItemListAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (AppAPI sender, MutableEvolutionItemBoxListModel list) =>
                {
                    // The list is stored before the flag is cleared, so the waiting loop never
                    // resumes without it.
                    mEvoItemList = list;
                    retrieving = false;
                },
                (AppAPI sender, APIError apiError) =>
                {
                    // On failure the appear lock is released and an error alert is shown with an
                    // empty close handler.
                    MainScene.Instance.Unlock();
                    Alerts.AlertsFactory.CreateAPIError(Helpers.CameraHelper.AlertLayer, apiError, (IAlert alert, int index) =>
                    {

                    });
                }
            );
            api.Send();

            while (retrieving)
            {
                yield return null;
            }
        }

        private void AddShopEvoItemView()
        {
            RemoveShopEvoItemView();

            // The subset is computed from the API clock rather than the device time.
            mPurchasableList = mEvoItemList.GetNewPurchasableList(APIClock.Instance.Now);

            mShopEvoItemView_mc = new ShopEvoItemView(
                    mPurchasableList,
                    (ImmutableEvolutionItemModel evoItem) =>
                    {
                        // The tapped item goes to the purchase delegate for the reverse-coin
                        // exchange.
                        mPurchaseDelegate.SelectEvoItemReverseCoin(evoItem);
                    }
                );
            mView_mc.addChild(mShopEvoItemView_mc);
        }

        private void RemoveShopEvoItemView()
        {
            if (mShopEvoItemView_mc != null)
            {
                mShopEvoItemView_mc.Destroy();
                mView_mc.removeChild(mShopEvoItemView_mc);
                mShopEvoItemView_mc = null;
            }
        }

        private void OnEvoItemPurchasedSuccess(ImmutableEvolutionItemModel evoItem, int count)
        {
            // The count argument is not needed, because the subset is simply recomputed and the
            // view reloaded.
            UpdateDisplay();
        }

        private void OnSaleStateChanged()
        {
            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            // Reloads the existing view instead of rebuilding it, so the view must still exist
            // when a delegate callback arrives.
            mPurchasableList = mEvoItemList.GetNewPurchasableList(APIClock.Instance.Now);
            mShopEvoItemView_mc.Reload(mPurchasableList);
        }
    }
}
