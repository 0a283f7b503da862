/*
 * Contract for a view controller that takes swipes: it reports whether swiping is on and which
 * gesture applies, builds the next controller, and locks its views.
 */
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Helpers
{
    public interface ISwipableViewController
    {
        bool GetSwipeEnabled();
        AppDisplayObjectContainer View { get; }
        AppViewController CreateNextSwipeViewController();
        GestureType GetUsableGestureType();
        void LockViews(bool locked);
    }
}
