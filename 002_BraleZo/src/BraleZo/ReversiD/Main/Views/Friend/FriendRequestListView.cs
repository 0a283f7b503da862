/*
 * Reuses the friend table for friend requests, using request cells and a request placeholder
 * instead. It passes no selection callback to the base class. Instead, it sends a cell's
 * leader-card press to one callback and the cell's positive or negative answer to another, each
 * with the row index.
 */
using System;
using UnityEngine;
using pumpkin.display;

using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Assets;

// 統一性・見通しをよくして、使いまわせるようにするため
// レイアウトに関しては、基準内に収まらないセルは、仕様範囲内で修正することで合意済み
namespace BraleZo.ReversiD.Main.Views.Friend
{
    public class FriendRequestListView : FriendListView
    {
        Action<int>                 mLeaderCardSelectedCallback;

        Action<int, bool>			mSelectedCallback;

        public FriendRequestListView(ImmutableFriendListModel friendList, Action<int> leaderCardSelectedCallback, Action<int, bool> selectedCallback) : base(friendList,null)
        {
            mLeaderCardSelectedCallback = leaderCardSelectedCallback;
            mSelectedCallback = selectedCallback;
        }

        public override void Destroy()
        {
            mLeaderCardSelectedCallback = null;
            mSelectedCallback = null;
            base.Destroy();
        }

        protected override FriendCell CreateFriendCell()
        {
            // The base constructor may call this override before the fields above are assigned,
            // but the lambdas read those fields only when a button is pressed.
            FriendRequestCell cell = new FriendRequestCell(
                sender => { mLeaderCardSelectedCallback(sender.Index); },
                (sender,isPositive) => { mSelectedCallback(sender.Index,isPositive);}
            );
            Scale(cell,mResizedScale);
            return cell;
        }

        protected override MovieClip CreateEmpty()
        {
            return LinkageSWF.CreateMovieClip(LinkageSWF.FRIEND, "EmptyFriendRequest");
        }
    }
}
