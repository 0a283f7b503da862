/*
 * Modal navigation host for the purchase screens. CreateTopViewController picks the top screen
 * from the destination content: the special pack screen, which also receives the sale product, or
 * otherwise PurchaseVCViewController. The top screen's dismiss callback and the base class's
 * Dismiss override both end in the private Dismiss. That method forwards the purchased flag and a
 * follow-up content to the owner at most once.
 */
using pumpkin.display;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class PurchaseNavigationController : ModalNavigationController
    {
        #region Private Variables

        /// <summary>
        /// Receives the purchased flag and the content to open next. It is nulled on Destroy and
        /// after its first use.
        /// </summary>
        private System.Action<bool, Content> mDismissCallback;
        private bool mDismissOnPurchased;
        private ImmutablePurchaseSaleModel mSaleProduct;

        /// <summary>
        /// Kept so Dismiss and the special pack callback can read Purchased and ToContentOnDismiss
        /// from the active screen.
        /// </summary>
        private AbstractPurchaseViewController mTopController;

        #endregion Private Variables
        #region Public Methods

        public PurchaseNavigationController(
            DisplayObjectContainer container,
            bool dismissOnPurchased,
            bool connectLiveServerOnDestroy,
            ImmutablePurchaseSaleModel saleProduct,
            System.Action<bool, Content> dismissCallback
        ) : base(container, connectLiveServerOnDestroy)
        {
            mDismissOnPurchased = dismissOnPurchased;
            mDismissCallback = dismissCallback;
            mSaleProduct = saleProduct;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            // Cleared before the base teardown, so no result reaches the owner afterwards.
            mDismissCallback = null;
            base.Destroy();
        }

        #endregion Public Methods

        #region Protected Methods

        protected override AppViewController CreateTopViewController(Content destinationContent)
        {
            switch (destinationContent)
            {
                case Content.PURCHASE_SPECIAL_PACK:
                    mTopController = new PurchaseSpecialPackViewController(
                        ContentView,
                        mDismissOnPurchased,
                        mSaleProduct,
                        (bool purchased) => {
                            // Only this branch passes on where to go next; the default branch
                            // reports Content.UNKNOWN.
                            Dismiss(purchased, mTopController.ToContentOnDismiss);
                        }
                    );
                    break;

                default:
                    // Every destination other than the special pack, including UNKNOWN, gets this
                    // screen, and the sale product is not passed to it.
                    mTopController = new PurchaseVCViewController(
                        ContentView,
                        mDismissOnPurchased,
                        (bool purchased) =>
                        {
                            Dismiss(purchased);
                        }
                    );
                    break;
            }

            return mTopController;
        }

        protected override void Dismiss()
        {
            // Reads the top screen's Purchased, so a purchase made before closing is still
            // reported.
            Dismiss(mTopController.Purchased);
        }

        protected override NavigationBar CreateNavigationBar(System.Action<NavigationBar> callback)
        {
            return new NavigationBarPurchase(callback);
        }

        #endregion

        #region Private Methods

        private void Dismiss(bool purchased, Content content = Content.UNKNOWN)
        {
            if (mDismissCallback != null)
            {
                mDismissCallback(purchased, content);
            }
            mDismissCallback = null;
        }

        #endregion
    }
}
