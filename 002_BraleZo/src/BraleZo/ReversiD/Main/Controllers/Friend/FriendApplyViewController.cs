/*
 * Shows a player's profile, fetched by id, and lets the user send that player a friend request.
 * Appear fetches the profile through FriendConfirmAPI and only then builds the confirm view. The
 * view's buttons either send FriendApplyAPI or cancel. Each path ends with one call to
 * mResultCallback carrying RESULT_SUCCESS, RESULT_FAILURE or RESULT_CANCEL, and the caller closes
 * the screen. The scene is locked around each request and unlocked in both callbacks.
 */
using System;
using pumpkin;
using pumpkin.display;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.Friend;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Controllers.Friend
{
    public class FriendApplyViewController : AppViewController
    {
        /// <summary>
        /// Result codes passed to mResultCallback. FriendSearchViewController switches on these
        /// values.
        /// </summary>
        public const int RESULT_SUCCESS = 0;
        public const int RESULT_FAILURE = 1;
        public const int RESULT_CANCEL  = 2;

        FriendConfirmView mConfirmView_mc;

        string mFriendId;
        ImmutableFriendModel mFriend;
        Action<FriendApplyViewController, int> mResultCallback;

        public FriendApplyViewController( AppDisplayObjectContainer container, string friendId, Action<FriendApplyViewController, int> resultCallback ) : base( container )
        {
            Content = Content.FRIEND_APPLY;
            Title   = "戦友 申請";
            mFriendId = friendId;
            mResultCallback = resultCallback;
        }

        public override void Appear( bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null )
        {
            base.Appear( animated, destinationContent, navigationOptions );

            RetrieveFriend();
        }

        public override void Disappear( bool animated )
        {
            base.Disappear( animated );
        }

        public override void Destroy()
        {
            RemoveFriendConfirmView();
            base.Destroy();
        }

        /// <summary>
        /// The lock is taken before Send and released in both callbacks. If the lookup fails, the
        /// failure result is reported only after the error alert is closed.
        /// </summary>
        void RetrieveFriend()
        {
            FriendConfirmAPI api = new FriendConfirmAPI( UserManager.Instance.Session );
            api.RegisterCallback( ( AppAPI sender, ImmutableFriendModel friend ) =>
                {
                    MainScene.Instance.Unlock();
                    mFriend = friend;
                    AddFriendConfirmView();
                }, ( AppAPI sender, APIError apiError ) =>
                {
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError( CameraHelper.AlertLayer, apiError, ( IAlert alert, int index ) =>
                        {
                            mResultCallback( this, RESULT_FAILURE );
                        }, "閉じる" );
                } );

            MainScene.Instance.Lock();
            api.Send( mFriendId );
        }

        /// <summary>
        /// When CanApplyFriend is false, the local check stops the request before any network call,
        /// and that path also ends as a failure. On success mFriend is replaced with the model the
        /// server returns, and success is reported once the alert is closed.
        /// </summary>
        void ApplyFriend()
        {
            if( !UserManager.Instance.User.CanApplyFriend )
            {
                AlertsFactory.CreateFriendApplyMax( CameraHelper.AlertLayer, ( IAlert alert, int index ) => {
                    mResultCallback( this, RESULT_FAILURE );
                } );
                return;
            }

            FriendApplyAPI api = new FriendApplyAPI( UserManager.Instance.Session );
            api.RegisterCallback( ( AppAPI sender, ImmutableFriendModel friend ) =>
                {
                    MainScene.Instance.Unlock();
                    mFriend = friend;
                    AlertsFactory.CreateFriendApplySuccess( CameraHelper.AlertLayer, ( IAlert alert, int index ) => {
                        mResultCallback( this, RESULT_SUCCESS );
                    } );
                }, ( AppAPI sender, APIError apiError ) =>
                {
                    MainScene.Instance.Unlock();
                    UnityEngine.Debug.LogError( apiError );
                    AlertsFactory.CreateAPIError( CameraHelper.AlertLayer, apiError, ( IAlert alert, int index ) => {
                        mResultCallback( this, RESULT_FAILURE );
                    }, "閉じる" );
                } );
            
            MainScene.Instance.Lock();
            api.SendUserUqId( mFriendId );
        }

        void AddFriendConfirmView()
        {
            // Clears any earlier view so repeated fetches never stack two confirm views.
            RemoveFriendConfirmView();
            // The first and third callbacks open card details for the leader card and for a helper
            // card, each through a mutable copy. The second callback answers the apply-or-cancel
            // choice.
            mConfirmView_mc = new FriendConfirmView( mFriend, () =>
                {
                    MutableCardModel card = mFriend.LeaderCard.CopyAsMutableCardModel();
                    PresentOthersCardDetail( card );
                }, ( bool isApply ) =>
                {
                    if( isApply )
                    {
                        ApplyFriend();
                    }
                    else
                    {
                        mResultCallback( this, RESULT_CANCEL );
                    }
                }, ( ImmutableCardModel helperCard ) =>
                {
                    MutableCardModel card = helperCard.CopyAsMutableCardModel();
                    PresentOthersCardDetail( card );
                } );
            mView_mc.addChild( mConfirmView_mc );
        }

        void RemoveFriendConfirmView()
        {
            if( mConfirmView_mc != null )
            {
                mConfirmView_mc.Destroy();
                mView_mc.removeChild( mConfirmView_mc );
                mConfirmView_mc = null;
            }
        }
    }
}
