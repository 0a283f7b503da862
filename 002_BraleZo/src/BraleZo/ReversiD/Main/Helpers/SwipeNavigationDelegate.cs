/*
 * Connects the main scene's swipe recognizer to one swipable view controller. While a finger
 * moves, the view's x follows it. A horizontal swipe either swaps in the controller's next
 * controller or pops the navigation stack. Any gesture that neither navigates nor drags slides a
 * displaced view back to x 0. The constructor registers the handler and Destroy unregisters it.
 */
using System;
using pumpkin.display;
using pumpkin.tweener;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Helpers
{
    public class SwipeNavigationDelegate
    {
        AppNavigationController mNavigationController;
        ISwipableViewController mTargetController;
        /// <summary>
        /// Guards AppearBySwipe so the entry slide runs at most once per delegate.
        /// </summary>
        bool mIsAppeared = false;

        public SwipeNavigationDelegate (AppNavigationController navigationController, ISwipableViewController targetController)
        {
            mNavigationController = navigationController;
            mTargetController = targetController;
            MainScene.Instance.SwipeRecognizer.Register(OnSwipeEvent);
        }

        public void Destroy ()
        {
            MainScene.Instance.SwipeRecognizer.Unregister(OnSwipeEvent);
        }

        public void AppearBySwipe (GestureType gestureType)
        {
            if (mIsAppeared) {
                return;
            }

            mIsAppeared = true;

            // A right swipe places the view one stage width to the left and a left swipe places it
            // one stage width to the right, then it tweens to 0 over 0.2 s. Other gestures leave x
            // at 0 and play no slide.
            float x = 0;
            switch (gestureType) {
            case GestureType.SWIPE_TO_RIGHT:
                {
                    x = -LayoutUtils.STAGE_W;
                    break;
                }
            case GestureType.SWIPE_TO_LEFT:
                x = LayoutUtils.STAGE_W;
                break;
            }

            if (x != 0) {
                mTargetController.View.x = x;
                mTargetController.View.MoveTo(mTargetController.View, 0, 0, 0.2f, 0f, false, "easeOutExpo");
            }
        }

        bool GetSwipeEnabled ()
        {
            // Vertical swipes and a busy main scene disable swipe handling entirely.
            if (MainScene.Instance.SwipeRecognizer.IsVerticalSwipe) {
                return false;
            }
            
            return !MainSceneHelper.Busy;
        }

        void OnSwipeEvent (object sender, SwipeGestureEventArgs args)
        {
            if (!GetSwipeEnabled()) {
                return;
            }
            if (!mTargetController.GetSwipeEnabled()) {
                return;
            }
            // A view already moved off x 0 is snapped back unless the gesture navigates away or is
            // a drag.
            bool forceBack = mTargetController.View.x != 0;

            switch (args.Type) {
            case GestureType.SWIPE_TO_LEFT:
            case GestureType.SWIPE_TO_RIGHT:
                if (NavigateBySwipe(args.Type)) {
                    return;
                }
                break;

            case GestureType.MOVING_FINGER:
                // While dragging, views are locked and any running tween is removed so it does not
                // fight the finger position.
                mTargetController.LockViews(true);
                mTargetController.View.RemoveTweens();
                mTargetController.View.x = args.Direction.x;
                forceBack = false;
                break;
            }

            if (forceBack) {
                mTargetController.LockViews(false);
                // The view is unlocked and tweened back over 0.1 s, and x is then set to exactly 0
                // on completion.
                mTargetController.View.MoveTo(mTargetController.View, 0, 0, 0.1f, 0f, false, "easeOutExpo").OnComplete(() => {
                    mTargetController.View.x = 0;
                });
            }
        }

        /// <summary>
        /// Returns true only when a next controller is swapped in. After a pop it returns false, so
        /// OnSwipeEvent also snaps the view back.
        /// </summary>
        bool NavigateBySwipe (GestureType gestureType)
        {
            if (!UsableGestureType(gestureType)) {
                return false;
            }
            var toController = mTargetController.CreateNextSwipeViewController();
            if (toController == null) {
                mNavigationController.PopViewController();
            } else {
                var options = new NavigationOptions();
                options.SwipedGestureType = gestureType;
                mNavigationController.SwapNavigationController(toController, options);
                AudioManager.PlayAudioEvent("sfx_sys006");
            }
            return toController != null;
        }

        bool UsableGestureType (GestureType gestureType)
        {
            // The usable gestures form a bit mask, and the gesture passes only when all of its
            // bits are present.
            return (mTargetController.GetUsableGestureType() & gestureType) == gestureType;
        }
    }
}
