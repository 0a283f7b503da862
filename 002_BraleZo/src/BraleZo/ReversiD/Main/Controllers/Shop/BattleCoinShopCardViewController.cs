/*
 * Battle-coin variant of the card shop. It overrides TargetShopType so that the purchase delegate
 * and the navigation bar item both use battle coins. It starts the shared appear sequence after
 * the base Appear, and it loads its card list from the battle-coin card list API.
 */
using UnityEngine;
using System.Collections;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers.Shop
{
    public class BattleCoinShopCardViewController : AbstractShopCardViewController
    {
        public BattleCoinShopCardViewController(DisplayObjectContainer container) : base(container)
        {
            Content = Content.SHOP_BATTLE_COIN_CARD;
        }

        /// <summary>
        /// Read by the base constructor, so this value also decides the purchase delegate's shop
        /// type and the navigation bar item.
        /// </summary>
        public override ShopType TargetShopType
        {
            get { return ShopType.BATTLE_COIN; }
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

        protected override IEnumerator RetrieveCards()
        {
            // The API answers through callbacks, so this flag lets the coroutine wait until the
            // success callback has stored the list.
            bool retrieving = true;

            BattleCoinShopCardListAPI api = new BattleCoinShopCardListAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (AppAPI sender, ImmutableShopCardListModel list) =>
                {
                    retrieving = false;
                    mAllList = list;
                },
                (AppAPI sender, APIError apiError) =>
                {
                    // On failure the screen lock taken by StartAppearTask is released and an API
                    // error alert is shown; its close handler does nothing.
                    MainScene.Instance.Unlock();

                    Alerts.AlertsFactory.CreateAPIError(Helpers.CameraHelper.AlertLayer, apiError, (IAlert alert, int index) => 
                    {
                    });
                }
            );
            api.Send();

            // Yields once per frame until the success callback clears the flag, so the next step
            // in the sequence sees mAllList set.
            while (retrieving)
            {
                yield return null;
            }
        }
    }
}
