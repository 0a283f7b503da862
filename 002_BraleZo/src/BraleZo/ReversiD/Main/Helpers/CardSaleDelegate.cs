/*
 * Sells cards through a server call, optionally after a confirmation alert. The single-card and
 * confirm entry points wrap their input into a list and pass it to SaleCards. SaleCards locks the
 * main scene, sends the list and unlocks the scene on either reply. On success it merges the
 * rewards, works out gold and reverse-coin gains and shows a completion alert; on failure it shows
 * an API error alert.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Helpers
{
    public class CardSaleDelegate
    {
        public void ComfirmSaleCard(ImmutableCardModel card, Action<ImmutableDistRewardsModel> successCallback, Action successCloseCallback, Action<APIError> errorCallback)
        {
            // The sale runs only on a positive answer; a negative answer invokes none of the three
            // callbacks.
            SaleValidator.ConfirmSaleCardAlert(card, (positive) =>
            {
                if(positive)
                {
                    var list = new List<ImmutableCardModel>();
                    list.Add(card);
                    SaleCards(list, successCallback, successCloseCallback, errorCallback);   
                }
            });
        }

        public void ComfirmSaleCards(List<ImmutableCardModel> list, Action<ImmutableDistRewardsModel> successCallback, Action successCloseCallback, Action<APIError> errorCallback)
        {
            SaleValidator.ConfirmSaleCardsAlert(list, (positive) =>
            {
                if(positive)
                {
                    SaleCards(list, successCallback, successCloseCallback, errorCallback);   
                }
            });
        }

        public void SaleCard(ImmutableCardModel card, Action<ImmutableDistRewardsModel> successCallback, Action successCloseCallback, Action<APIError> errorCallback)
        {
            var list = new List<ImmutableCardModel>();
            list.Add(card);
            SaleCards(list, successCallback, successCloseCallback, errorCallback);   
        }

        public void SaleCards(List<ImmutableCardModel> saleList, Action<ImmutableDistRewardsModel> successCallback, Action successCloseCallback, Action<APIError> errorCallback)
        {
            // The count is taken here so the completion alert can report how many cards were sold.
            var cardsCount = saleList.Count;
            var api = new CardBoxSaleAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, result) =>
            {
                MainScene.Instance.Unlock();

                AudioManager.PlayAudioEvent("sfx_sys009");

                UserManager.Instance.MergeDistRewards(result, true);
                long gold = 0;
                if (result.Gold != null)
                {
                    // The gain is after minus before; for example, 1200 after and 1000 before
                    // gives 200, and a missing Gold entry leaves 0.
                    gold = result.Gold.After - result.Gold.Before;
                }
                long reverseCoin = 0;
                if (result.ReverseCoin != null)
                {
                    reverseCoin = result.ReverseCoin.After - result.ReverseCoin.Before;
                }
                if (successCallback != null)
                {
                    // successCallback runs before the completion alert appears, while
                    // successCloseCallback waits until that alert is closed.
                    successCallback(result);
                }

                AlertsFactory.CreateSaleCardCompleted(CameraHelper.AlertLayer, cardsCount, gold, reverseCoin, (alert, index)=>
                {
                    if(successCloseCallback != null)
                    {
                        successCloseCallback();
                    }
                });
            }, (sender, apiError) =>
            {
                // Both branches unlock, so the scene is released whether the sale succeeds or
                // fails.
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) =>
                {
                    if(errorCallback != null)
                    {
                        errorCallback(apiError);
                    }
                }, "閉じる");
            });
            // The callbacks are registered before Send, and the scene stays locked until one of
            // them unlocks it.
            MainScene.Instance.Lock(true);
            api.Send(saleList);
        }
    }
}
