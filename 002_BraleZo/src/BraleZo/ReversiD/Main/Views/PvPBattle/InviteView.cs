/*
 * Reuses ConnectingView's message, countdown, cancel and hint behaviour unchanged; every override
 * here only calls the base.
 */
using System;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
    /// <summary>
    /// ConnectingView と同じ構成で、別のアセット "InviteView" を使うView
    /// </summary>
    public class InviteView : ConnectingView
    {
        public InviteView (Action timeoutCallback, Action cancelCallback) 
            : base (timeoutCallback, cancelCallback, "InviteView")
        {
            // The three-argument base constructor only stores the linkage name, so AddChildren and
            // Layout run here, once "InviteView" is in place.
            AddChildren ();
            Layout ();
        }

        public override void Destroy ()
        {
            base.Destroy ();
        }

        protected override void Layout ()
        {
            base.Layout ();
        }

        protected override void AddChildren ()
        {
            base.AddChildren ();
        }
    }
}
