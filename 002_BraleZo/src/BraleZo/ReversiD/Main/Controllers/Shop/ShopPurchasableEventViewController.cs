/*
 * Lists events that can be exchanged for reverse coins. Appear locks the screen, fetches the event
 * model and then builds the table from the events purchasable at the API clock's current time. A
 * tapped event goes to the purchase delegate only if it is neither already purchased and valid nor
 * unpurchased and out of schedule; in those two cases an alert is shown, and closing it refreshes
 * the table. After a successful purchase the model is updated with that event, the table is
 * rebuilt and the "VS_CPU" entry in APICacheTable is removed. Sale-state changes go straight to
 * UpdateDisplay.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Utils;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers.Shop
{
    public class ShopPurchasableEventViewController : AbstractShopViewController
    {
        /// <summary>
        /// Holds the fetched events and the purchasable list that UpdatePurchasableList recomputes
        /// on every refresh.
        /// </summary>
        private MutablePurchasableEventListModel mPurchasableModel;

        private ShopPurchasableEventView mShopPurchasableEventView_mc = null;

        public ShopPurchasableEventViewController(DisplayObjectContainer container) : base(container)
        {
            Content = Content.SHOP_REVERSE_COIN_EVENT;
            Title = "イベント交換";
            mPurchaseDelegate.EventPurchasedSuccess = OnEventPurchaseSuccess;
            // Sale-state changes need no extra handling here beyond recomputing and rebuilding the
            // table.
            mPurchaseDelegate.SaleStateChanged = UpdateDisplay;
        }

        public override bool ProfileHeaderHidden()
        {
            return false;
        }

        public override bool PreferredNavigationBarShadowHidden()
        {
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
            RemoveShopPurchasableEventView();
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            RemoveShopPurchasableEventView();
            base.Destroy();
        }

        private void StartAppearTask()
        {
            StopAppearTask();

            MainScene.Instance.Lock(true);

            // Unlike the card and evolution item shops, no swf bundle is loaded first; retrieval
            // is followed directly by the step that unlocks the screen and adds the view.
            mAppearTask = Routine.Serial
            (
                RetrieveEvents(),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    AddShopEventView();
                })
            );

            UnityUtils.StartCoroutine(mAppearTask);
        }

        private IEnumerator RetrieveEvents()
        {
            bool retrieving = true;
            ReverseCoinShopEventListAPI api = new ReverseCoinShopEventListAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (AppAPI sender, MutablePurchasableEventListModel model) =>
                {
                    // The flag and the model are set in the same callback, so the final step sees
                    // the model once the wait loop ends.
                    retrieving = false;
                    mPurchasableModel = model;
                },
                (AppAPI sender, APIError apiError) =>
                {
                    // On failure the appear lock is released and an alert is shown whose close
                    // handler does nothing.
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

        private void AddShopEventView()
        {
            RemoveShopPurchasableEventView();

            // The purchasable list is recomputed before the view exists, so the first BuildTable
            // reflects the current time.
            mPurchasableModel.UpdatePurchasableList(APIClock.Instance.Now);

            mShopPurchasableEventView_mc = new ShopPurchasableEventView((MutableShopItemEventModel targetEvent) =>
                {
                    // The checks run in this order: an already exchanged and still valid event
                    // first, then an unexchanged event outside its schedule, and only otherwise a
                    // purchase.
                    if (targetEvent.IsPurchasedAndValid())
                    {
                        // The screen is unlocked before each alert, and closing the alert rebuilds
                        // the table so that the stale row is refreshed.
                        MainScene.Instance.Unlock();
                        Alerts.AlertsFactory.CreatePurchaseEventAlreadyExchanged(Helpers.CameraHelper.AlertLayer, targetEvent.TitleForAlert, (IAlert alert, int index) =>
                           {
                               UpdateDisplay();
                           }
                        );
                    }
                    else if (targetEvent.IsNotPurchasedAndOutOfSchedule())
                    {
                        MainScene.Instance.Unlock();
                        Alerts.AlertsFactory.CreatePurchaseEventOutOfSchedule(Helpers.CameraHelper.AlertLayer, targetEvent.TitleForAlert, (IAlert alert, int index) =>
                           {
                               UpdateDisplay();
                           }
                        );
                    }
                    else
                    {
                        mPurchaseDelegate.SelectPurchaseEvent(targetEvent);
                    }
                }
            );
            mShopPurchasableEventView_mc.BuildTable(mPurchasableModel.PurchasableEventList);
            mView_mc.addChild(mShopPurchasableEventView_mc);
        }

        private void RemoveShopPurchasableEventView()
        {
            if (mShopPurchasableEventView_mc != null)
            {
                mShopPurchasableEventView_mc.Destroy();
                mView_mc.removeChild(mShopPurchasableEventView_mc);
                mShopPurchasableEventView_mc = null;
            }
        }

        private void OnEventPurchaseSuccess(ImmutableShopItemEventModel targetEvent)
        {
            // The purchased event is passed along with the time, so the model can account for it
            // when it recomputes the list.
            mPurchasableModel.UpdatePurchasableList(APIClock.Instance.Now, targetEvent);
            mShopPurchasableEventView_mc.BuildTable(mPurchasableModel.PurchasableEventList);
            // Removes the "VS_CPU" entry from the API cache table after every successful event
            // purchase.
            APICacheTable.Unset("VS_CPU");
        }

        private void UpdateDisplay()
        {
            // Used by both sale-state changes and alert closes; it assumes the model and the view
            // are already present.
            mPurchasableModel.UpdatePurchasableList(APIClock.Instance.Now);
            mShopPurchasableEventView_mc.BuildTable(mPurchasableModel.PurchasableEventList);
        }
    }
}
