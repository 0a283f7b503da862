/*
 * Hosts the card-box tab's screen stack. It starts background music when constructed, enables the
 * back hardware key on Appear, and pushes CardBoxTopViewController as the root only if the stack
 * is empty. Destroy unloads all materials before the base teardown, and the navigation bar is a
 * NavigationBarCardBox.
 */
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;

namespace BraleZo.ReversiD.Main.Controllers.CardBox
{
    public class CardBoxNavigationController : AppNavigationController
    {
        public CardBoxNavigationController(DisplayObjectContainer container, MainTabBarController tabBarController)
            : base(container, tabBarController, true)
        {
            AudioUtils.PlayBGM("mus014");
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            EnabledBackHardKey(true);

            // RootViewController
            if (IsEmptyViewController == true)
            {
                PushViewController(new CardBoxTopViewController(ContentView), destinationContent, navigationOptions);
            }
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            MaterialManager.UnloadAllMaterials();

            base.Destroy();
        }

        /// <summary>
        /// The icon is needed only while the card-box tab is current, the top screen is not shown
        /// and no PowerUpCardBoxViewController is contained.
        /// </summary>
        public override bool GetSelectedTabLiliaNavIconRequired()
        {
            TabContent currentTabContent = LiliaNavHelper.GetCurrentLiliaNavTabContent();
            if (currentTabContent != TabContent.CARD_BOX)
            {
                return false;
            }

            if (IsTop == true)
            {
                return false;
            }

            return Contains<PowerUpCardBoxViewController>() == false;
        }

        protected override NavigationBar CreateNavigationBar(System.Action<NavigationBar> callback)
        {
            return new NavigationBarCardBox(callback);
        }
    }
}
