/*
 * Modal navigation that hosts an EventDeckListViewController as its top screen for one deck type
 * and battle area. The list's completion callback is this controller's Dismiss, and the card
 * detail in DeckListViewController calls DismissCallback directly; both routes fire the owner's
 * callback at most once. Destroy can also unload all materials when the creator asked for it.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using pumpkin.display;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class EventDeckModalNavigationController : ModalNavigationController
    { 
        private bool mUnloadAllMaterialsOnDestroy;
        private DeckType mTargetDeckType;
        private BattleAreaModel mBattleArea;
        private System.Action<EventDeckModalNavigationController> mDismissCallback;
        private EventDeckListViewController mDeckListViewController;

        public EventDeckModalNavigationController(DisplayObjectContainer container, DeckType targetDeckType, BattleAreaModel battleArea, bool connectLiveServerOnDismiss, bool unloadAllMaterialsOnDestroy, System.Action<EventDeckModalNavigationController> dismissCallback) : base(container, connectLiveServerOnDismiss)
        {
            mTargetDeckType = targetDeckType;
            mBattleArea = battleArea;
            mDismissCallback = dismissCallback;
            mUnloadAllMaterialsOnDestroy = unloadAllMaterialsOnDestroy;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, BraleZo.ReversiD.Main.Models.INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            if (mUnloadAllMaterialsOnDestroy)
            {
                // Whether to unload is chosen at construction, and unloading happens before the
                // base teardown.
                MaterialManager.UnloadAllMaterials();
            }
            mDeckListViewController = null;
            base.Destroy();
        }

        public void DismissCallback()
        {
            if (mDismissCallback != null)
            {
                mDismissCallback(this);
                // Cleared after the call so repeated dismiss requests notify the owner only once.
                mDismissCallback = null;
            }
        }

        protected override AppViewController CreateTopViewController(Content destinationContent)
        {
            mDeckListViewController = new EventDeckListViewController(ContentView, mTargetDeckType, mBattleArea, new System.Action(Dismiss));
            return mDeckListViewController;
        }

        protected override void Dismiss()
        {
            // Hands the request to the owner's callback instead of calling the base Dismiss.
            DismissCallback();
        }
   }
}
