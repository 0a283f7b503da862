/*
 * A NavigationBar subclass that reads IsBackable straight from the base, but whenever it is set
 * also moves the title clip mTitle_mc to x = 135, whatever the value.
 */
using System;

using pumpkin.display;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Views;

namespace BraleZo.ReversiD.Bridge
{
    class CustumNav : NavigationBar
    {
        public CustumNav(Action<NavigationBar> selectedCallback) : base(selectedCallback)
        {
        }

        public override bool IsBackable
        {
            get
            {
                return base.IsBackable;
            }
            set
            {
                base.IsBackable = value;
                mTitle_mc.x = 135;
            }
        }
    }
}
