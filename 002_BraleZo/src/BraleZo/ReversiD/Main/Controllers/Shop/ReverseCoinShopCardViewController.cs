/*
 * Reverse-coin variant of the card shop. It leaves TargetShopType at the base default of
 * REVERSE_COIN. It starts the shared appear sequence after the base Appear and fetches its cards
 * from the reverse-coin card list API. Apart from the API type and screen content, it is the same
 * as the battle-coin controller.
 */
using UnityEngine;
using System.Collections;
using BraleZo.ReversiD.Main.Models;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers.Shop
{
    public class ReverseCoinShopCardViewController : AbstractShopCardViewController
    {
        public ReverseCoinShopCardViewController(DisplayObjectContainer container) : base(container)
        {
            // No TargetShopType override exists here, so the delegate and the bar item use the
            // base REVERSE_COIN value.
            Content = Content.SHOP_REVERSE_COIN_CARD;
        }


        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// Stores the fetched list in mAllList; on error it unlocks the screen and shows an API
        /// error alert instead.
        /// </summary>
        protected override IEnumerator RetrieveCards()
        {
            bool retrieving = true;
     
            ReverseCoinShopCardListAPI api = new ReverseCoinShopCardListAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (AppAPI sender, ImmutableShopCardListModel list) => 
                {
                    retrieving = false;
                    mAllList = list;
                },
                (AppAPI sender, APIError apiError) =>
                {
                    MainScene.Instance.Unlock();

                    Alerts.AlertsFactory.CreateAPIError(Helpers.CameraHelper.AlertLayer, apiError, (IAlert alert, int index) => 
                    {
                    });
                }
            );
            api.Send();

            // Waits frame by frame until the success callback clears the flag.
            while (retrieving)
            {
                yield return null;
            }
        }
    }
}
