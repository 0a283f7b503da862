/*
 * Root navigation controller of the shop tab. It plays the shop background music on creation. On
 * appear it enables the hardware back key and pushes the shop top screen when its stack is empty.
 * Destroy unloads all materials before the base teardown.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Controllers.Shop;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers.Shop
{
    public class ShopNavigationController : AppNavigationController
    {
        public ShopNavigationController(DisplayObjectContainer container, MainTabBarController tabBarController) : base(container, tabBarController, true)
        {
            Assets.AudioUtils.PlayBGM("mus014");
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            EnabledBackHardKey(true);

            // The top screen is pushed only into an empty stack, so appearing again keeps the
            // screens the user had already opened.
            if (IsEmptyViewController)
            {
                PushViewController(new ShopTopViewController(ContentView), destinationContent, navigationOptions);
            }
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            // All materials are unloaded before the base teardown destroys the child controllers.
            Assets.MaterialManager.UnloadAllMaterials();
            base.Destroy();
        }

        protected override NavigationBar CreateNavigationBar(Action<NavigationBar> callback)
        {
            // The shop tab supplies its own navigation bar type.
            return new NavigationBarShop(callback);
        }
    }
}
