/*
 * Lists pending friend requests and lets the user accept or reject each one. Appear fetches the
 * list with FriendRequestListAPI and builds the list view from it. Disappear and Destroy remove
 * that view, so each appearance fetches the list again. Cells look up their friend in mFriendList
 * by cell index. Accept and reject both remove the entry by user id and shrink the cell count,
 * which keeps the indexes aligned with the list.
 */
using System;
using System.Collections.Generic;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Controllers.Friend
{
    public class FriendRequestListViewController : AppViewController
    {
        /// <summary>
        /// Source for every cell. It must stay in step with the list view's cell count, because
        /// cells index into it.
        /// </summary>
        MutableFriendListModel mFriendList;
        ListView<FriendRequestCell> mListView_mc;

        public FriendRequestListViewController( DisplayObjectContainer container ) : base( container )
        {
            Content = Content.FRIEND_REQUEST_LIST;
            Title   = "戦友承認";
        }

        public override void Appear( bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null )
        {
            base.Appear( animated, destinationContent, navigationOptions );
            RetrieveFriendRequestList();
        }

        public override void Disappear( bool animated )
        {
            RemoveFriendListView();
            base.Disappear( animated );
        }

        public override void Destroy()
        {
            RemoveFriendListView();
            base.Destroy();
        }

        void RetrieveFriendRequestList()
        {
            FriendRequestListAPI api = new FriendRequestListAPI( UserManager.Instance.Session );
            api.RegisterCallback( ( AppAPI sender, MutableFriendListModel list ) =>
                {
                    MainScene.Instance.Unlock();
                    mFriendList = list;
                    AddFriendListView();
                }, ( AppAPI sender, APIError apiError ) =>
                {
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError( CameraHelper.AlertLayer, apiError, null, "閉じる" );
                } );
            MainScene.Instance.Lock();
            api.Send();
        }

        /// <summary>
        /// Refuses locally when the friend count already meets the maximum, for example 50 of 50.
        /// Otherwise the request is sent by request number. The scene unlocks as soon as the result
        /// alert appears, but the friend count, the list entry and the cell count change only when
        /// that alert is closed.
        /// </summary>
        void SubmitAgreeFriend( ImmutableFriendModel friend )
        {
            int maxFriend     = UserManager.Instance.User.MaxFriend;
            int currentFriend = UserManager.Instance.User.CurrentFriend;
            if( maxFriend <= currentFriend )
            {
                AlertsFactory.CreateFriendAgreeMax( CameraHelper.AlertLayer );
                return;
            }

            FriendAgreeAPI api = new FriendAgreeAPI( UserManager.Instance.Session );
            api.RegisterCallback( ( AppAPI sender, ImmutableFriendModel resultFriend, ImmutableBeforeAfterModel<int> totalCurrentFriend ) =>
                {
                    AlertsFactory.CreateFriendAgreeResult( resultFriend.Username, CameraHelper.AlertLayer, ( IAlert alert, int index ) =>
                        {
                            UserManager.Instance.ChangeCurrentFriend( totalCurrentFriend.After );
                            mFriendList.Remove( resultFriend.UserId );
                            mListView_mc.UpdateCellCount( mFriendList.Count );
                        });
                    MainScene.Instance.Unlock();
                } , ( AppAPI sender, APIError apiError ) =>
                {
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError( CameraHelper.AlertLayer, apiError, null, "閉じる" );
                } );
            MainScene.Instance.Lock();
            api.Send( friend.FriendRequestNo );
        }

        /// <summary>
        /// Has no capacity check. As in SubmitAgreeFriend, the list and cell count are updated only
        /// after the result alert is closed.
        /// </summary>
        void SubmitDisagreeFriend( ImmutableFriendModel friend )
        {
            FriendDisagreeAPI api = new FriendDisagreeAPI( UserManager.Instance.Session );
            api.RegisterCallback( ( AppAPI sender, ImmutableFriendModel resultFriend ) =>
                {
                    AlertsFactory.CreateFriendDisagreeResult( resultFriend.Username, CameraHelper.AlertLayer, ( IAlert alert, int index ) =>
                        {
                            mFriendList.Remove( resultFriend.UserId );
                            mListView_mc.UpdateCellCount( mFriendList.Count );
                        } );
                    MainScene.Instance.Unlock();
                }, ( AppAPI sender, APIError apiError ) =>
                {
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError( CameraHelper.AlertLayer, apiError, null, "閉じる" );
                } );
            MainScene.Instance.Lock();
            api.Send( friend.FriendRequestNo );
        }
        

        void AddFriendListView()
        {
            // Rebuilds from scratch so a second fetch never leaves two list views.
            RemoveFriendListView();
            mListView_mc = new ListView<FriendRequestCell>( LinkageSWF.CreateMovieClip( LinkageSWF.FRIEND, "EmptyFriendRequest" ),
                    CreateCell, UpdateCell );
            mListView_mc.UpdateTableRect( LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR, 0f, 30f, 30f, 0f );
            mListView_mc.UpdateCellCount( mFriendList.Count );
            mView_mc.addChild( mListView_mc );
        }

        void RemoveFriendListView()
        {
            if( mListView_mc != null )
            {
                mListView_mc.Destroy();
                mView_mc.removeChild( mListView_mc );
                mListView_mc = null;
            }
        }

        /// <summary>
        /// Each callback reads sender.Index when the tap happens, not when the cell was made, so a
        /// cell always acts on the row it holds at that moment.
        /// </summary>
        FriendRequestCell CreateCell()
        {
            FriendRequestCell cell = new FriendRequestCell( ( ITableCell sender ) =>
                {
                    ImmutableFriendModel friend = mFriendList[sender.Index];
                    MutableCardModel card = friend.LeaderCard.CopyAsMutableCardModel();
                    PresentOthersCardDetail( card );
                }, ( ITableCell sender, bool isAgree ) =>
                {
                    ImmutableFriendModel friend = mFriendList[sender.Index];
                    if( isAgree )
                    {
                        SubmitAgreeFriend( friend );
                    }
                    else
                    {
                        SubmitDisagreeFriend( friend );
                    }
                }, ( ITableCell sender, ImmutableCardModel helperCard ) =>
                {
                    MutableCardModel card = helperCard.CopyAsMutableCardModel();
                    PresentOthersCardDetail( card );
                } );
            return cell;
        }

        void UpdateCell( FriendRequestCell cell )
        {
            cell.Update( mFriendList[cell.Index], true );
        }
    }
}
