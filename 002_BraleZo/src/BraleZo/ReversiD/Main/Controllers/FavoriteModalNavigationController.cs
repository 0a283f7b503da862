/*
 * Wraps the favorite card box in a modal navigation stack and tells the caller whether the
 * favorites changed. Create builds the controller, shows it and sets Presented. The closure kept
 * as mDismissCallback hides the controller, clears Presented, reports to the caller and destroys
 * it. Dismiss asks the box controller for its change flag before it runs that closure.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using pumpkin;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;

namespace BraleZo.ReversiD.Main.Controllers
{
    public class FavoriteModalNavigationController : ModalNavigationController
    {
        Action<bool> mDismissCallback;

        private FavoriteModalNavigationController( DisplayObjectContainer container, Action<bool> dissmissCallback ) : base( container, true )
        {
            mDismissCallback = dissmissCallback;
        }

        /// <summary>
        /// ctrl is declared before it is built so the closure can refer to the new instance.
        /// Presented is raised after Appear and lowered in the closure before the caller's callback
        /// runs.
        /// </summary>
        public new static FavoriteModalNavigationController Create( Action<bool> dismissCallback )
        {
            FavoriteModalNavigationController ctrl = null;

            ctrl = new FavoriteModalNavigationController( CameraHelper.ModalLayer, ( bool isUpdated ) =>
            {
                ctrl.Disappear( true );
                Presented = false;

                if( dismissCallback != null )
                {
                    dismissCallback( isUpdated );
                }

                ctrl.Destroy();
                ctrl = null;
            });

            ctrl.AddCloseButton();
            ctrl.Appear( true );
            Presented = true;

            return ctrl;
        }

        public static bool Presented { get; private set; }

        public override void Appear( bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null )
        {
            base.Appear( animated, destinationContent, navigationOptions );
        }

        public override void Disappear( bool animated )
        {
            base.Disappear( animated );
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        protected override AppViewController CreateTopViewController( Content destinationContent )
        {
            // The box calls back only after a successful registration, and that call goes through
            // Dismiss like any other close.
            FavoriteCardBoxViewController ctrl = new FavoriteCardBoxViewController( ContentView, () =>
                {
                    Dismiss();
                } );
            return ctrl;
        }

        /// <summary>
        /// The callback is cleared after its first use, so a second Dismiss does nothing and the
        /// controller is not destroyed twice.
        /// </summary>
        protected override void Dismiss()
        {
            if( mDismissCallback != null )
            {
                FavoriteCardBoxViewController ctrl = CurrentViewController as FavoriteCardBoxViewController;
                bool isUpdated = ctrl.Dismiss();
                mDismissCallback( isUpdated );
                mDismissCallback = null;
            }
        }
    }
}
