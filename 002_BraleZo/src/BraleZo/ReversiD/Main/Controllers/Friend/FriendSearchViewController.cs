/*
 * Shows a friend-id search field and, on submit, pushes FriendApplyViewController for that id.
 * Disappear removes the search view and Appear builds a new one. The typed id is kept in mFriendId
 * so the field is refilled when the screen reappears after the apply screen is popped. The id is
 * cleared only after a successful request.
 */
using pumpkin;
using pumpkin.display;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Views.Friend;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Controllers.Friend
{
    public class FriendSearchViewController : AppViewController
    {
        string mFriendId;
        FriendSearchView mSearchView_mc;

        public FriendSearchViewController( AppDisplayObjectContainer container ) : base( container )
        {
            Content    = Content.FRIEND_SEARCH;
            Title      = "戦友 検索";
            mFriendId  = string.Empty;
        }

        public override void Appear( bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null )
        {
            base.Appear( animated, destinationContent, navigationOptions );
            AddFriendSearchView();
        }

        public override void Disappear( bool animated )
        {
            RemoveFriendSearchView();
            base.Disappear( animated );
        }

        public override void Destroy()
        {
            RemoveFriendSearchView();
            base.Destroy();
        }

        void AddFriendSearchView()
        {
            RemoveFriendSearchView();

            // The submitted id is stored before the push, so it survives the search view being
            // removed.
            mSearchView_mc           = new FriendSearchView( ( string friendId ) => {
                mFriendId = friendId;
                PushApplyViewController();
            } );
            // Refills the field with the last id. It is empty on first show and after a success.
            mSearchView_mc.FriendId  = mFriendId;
            mView_mc.addChild( mSearchView_mc );
        }

        void RemoveFriendSearchView()
        {
            if( mSearchView_mc != null )
            {
                mSearchView_mc.Destroy();
                mView_mc.removeChild( mSearchView_mc );
                mSearchView_mc = null;
            }
        }

        void PushApplyViewController()
        {
            // Every result pops the apply screen. Only success clears the stored id, so after a
            // failure or cancel the same id can be sent again.
            FriendApplyViewController ctrl = new FriendApplyViewController( NavigationController.ContentView, mFriendId, ( FriendApplyViewController sender, int result ) => {
                switch( result )
                {
                case FriendApplyViewController.RESULT_SUCCESS:
                    mFriendId = string.Empty;
                    break;
                case FriendApplyViewController.RESULT_FAILURE:
                    // do nothing
                    break;
                case FriendApplyViewController.RESULT_CANCEL:
                    // do nothing
                    break;
                default:
                    Debug.LogError( "Friend apply result is bad type" );
                    break;
                }
                NavigationController.PopViewController();
            } );
            NavigationController.PushViewController( ctrl );
        }
    }
}
