/*
 * Base for shop screens: it owns the purchase delegate and shows the right-hand navigation bar
 * item matching the shop's currency. The delegate is created in the constructor for
 * TargetShopType. It is destroyed with the controller. Appear adds the bar item, and Disappear
 * stops the appear task and clears the item again.
 */
using UnityEngine;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Common;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers.Shop
{
    public class AbstractShopViewController : AppViewController
    {
        protected ShopItemPurchaseDelegate mPurchaseDelegate;

        public AbstractShopViewController(DisplayObjectContainer container) : base(container)
        {
            // TargetShopType is virtual and is read during base construction; C# calls the
            // subclass override here, so a battle-coin subclass gets a BATTLE_COIN delegate.
            mPurchaseDelegate = new ShopItemPurchaseDelegate(TargetShopType, this);
        }

        /// <summary>
        /// Defaults to the reverse-coin shop; subclasses for other currencies override it.
        /// </summary>
        public virtual ShopType TargetShopType
        {
            get { return ShopType.REVERSE_COIN; }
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
            AddNavigationBarRightBarItem();
        }

        public override void Disappear(bool animated)
        {
            StopAppearTask();
            // The right item is cleared so it does not stay on the shared navigation bar after
            // this screen leaves.
            NavigationController.NavigationBar.SetRightItem(null);
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            if (mPurchaseDelegate != null)
            {
                mPurchaseDelegate.Destroy();
                mPurchaseDelegate = null;
            }
            base.Destroy();
        }

        private void AddNavigationBarRightBarItem()
        {
            NavigationBarRightItem item = null;
            switch (TargetShopType)
            {
                case ShopType.REVERSE_COIN:
                    item = new NavigationBarRightItemReverseCoin();
                    break;
                case ShopType.BATTLE_COIN:
                    item = new NavigationBarRightItemBattleCoin();
                    break;
                // Any other shop type logs an error and leaves the right item set to null.
                default:
                    Debug.LogError("Invalid type. " + TargetShopType);
                    break;
            }
            NavigationController.NavigationBar.SetRightItem(item);
        }
    }
}
