/*
 * Fetches the user's friend list from the server each time the screen appears and shows it as a
 * scrolling list. The fetched list is kept as a mutable model, and the list view's cells read
 * their data from it by index, so the model and the view's cell count must change together.
 * Tapping a cell's leader or helper card opens a card detail. Deleting a friend takes a
 * confirmation alert, then the delete API, then a result alert; the local entry is removed only
 * when that alert closes. The list view is torn down on Disappear and Destroy and rebuilt on the
 * next successful fetch.
 */
using pumpkin.display;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Controllers.Friend
{
    public class FriendListViewController : AppViewController
    {
        /// <summary>
        /// Set only by a successful fetch; every cell callback indexes into it with the cell's
        /// index, so it must hold at least as many entries as the list view has cells.
        /// </summary>
        MutableFriendListModel mFriendList;
        /// <summary>
        /// Null whenever no list view is on screen; RemoveFriendListView relies on this to know
        /// whether there is anything to tear down.
        /// </summary>
        ListView<FriendCell> mListView_mc;
        
        public FriendListViewController(DisplayObjectContainer container)
            : base(container)
        {
            Content = global::Content.FRIEND_LIST;

            Title = "戦友 一覧";
        }

        public override void Appear(bool animated, Content destinationContent = global::Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            
            // The list is fetched again on every Appear, so a returning user sees the current
            // server state rather than a cached list.
            RetrieveFriendList();
        }

        public override void Disappear(bool animated)
        {
            // The view is dropped here, so a hidden screen holds no cells and the next Appear
            // builds them from a fresh fetch.
            RemoveFriendListView();
            
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            RemoveFriendListView();
            
            base.Destroy();
        }

        private void RetrieveFriendList()
        {
            FriendListAPI api = new FriendListAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (sender, list) =>
                {
                    // Both callbacks unlock first, releasing the lock taken before Send whether
                    // the request succeeds or fails.
                    MainScene.Instance.Unlock();

                    mFriendList = list;

                    // The user's stored friend count is taken from the length of the list the
                    // server returned.
                    UserManager.Instance.ChangeCurrentFriend(mFriendList.Count);
                    
                    AddFriendListView();
                },
                (sender, apiError) =>
                {
                    MainScene.Instance.Unlock();

                    AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "閉じる");
                });
            // The lock is taken after both callbacks are registered and just before Send; each
            // callback path releases it.
            MainScene.Instance.Lock();
            
            api.Send();
        }

        private void DeleteFriend(ImmutableFriendModel friend)
        {
            FriendDeleteAPI api = new FriendDeleteAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (sender, userId, totalCurrentFriend) =>
                {
                    // The user's friend count and the local list change only when the result alert
                    // is closed, so the deleted friend stays visible until then.
                    AlertsFactory.CreateFriendDeleteResult(friend.Username, CameraHelper.AlertLayer, (alert, index) =>
                    {
                        // The count after deletion comes from the server's reply rather than from
                        // recounting the local list.
                        UserManager.Instance.ChangeCurrentFriend(totalCurrentFriend.After);

                        // The entry is removed by the user id the server returned, and the cell
                        // count is then refreshed to match; for example, 5 friends become 4
                        // entries and 4 cells.
                        mFriendList.Remove(userId);
                        mListView_mc.UpdateCellCount(mFriendList.Count);
                    });

                    MainScene.Instance.Unlock();
                },
                (sender, apiError) =>
                {
                    MainScene.Instance.Unlock();

                    AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "閉じる");
                });
            MainScene.Instance.Lock();

            api.Send(friend.UserId);
        }

        private void AddFriendListView()
        {
            // Clears any existing view first so that a repeated fetch never stacks two list views.
            RemoveFriendListView();
            
            // The view is built from the "EmptyFriend" clip in the FRIEND SWF, with CreateCell and
            // UpdateCell supplied as the cell factory and refresh delegates.
            mListView_mc = new ListView<FriendCell>(LinkageSWF.CreateMovieClip(LinkageSWF.FRIEND, "EmptyFriend"), CreateCell, UpdateCell);
            mListView_mc.UpdateTableRect(LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR, 0f, 30f, 30f, 0f);
            mListView_mc.UpdateCellCount(mFriendList.Count);
            
            mView_mc.addChild(mListView_mc);
        }
        
        private void RemoveFriendListView()
        {
            // Disappear and Destroy both call this; after the first call the field is null, so a
            // second call does nothing.
            if (mListView_mc != null)
            {
                mListView_mc.Destroy();
                mView_mc.removeChild(mListView_mc);
                mListView_mc = null;
            }
        }

        private FriendCell CreateCell()
        {
            // The cell receives three handlers: leader card tap, delete tap, and helper card tap.
            // The index is read when the tap happens, so the friend is looked up in the list as it
            // is at that moment.
            FriendCell cell = new FriendCell(sender =>
                {
                    var friend = mFriendList[sender.Index];

                    var card = friend.LeaderCard.CopyAsMutableCardModel();

                    PresentOthersCardDetail(card);
                },
                sender =>
                {
                    var friend = mFriendList[sender.Index];

                    // Deletion runs only if the user picks the positive choice; the friend is
                    // captured before the alert opens, so the one that was tapped is the one
                    // deleted.
                    AlertsFactory.CreateFriendDelete(CameraHelper.AlertLayer, (alert, index) =>
                    {
                        if (alert.IsSelectPositive)
                        {
                            DeleteFriend(friend);
                        }
                    });
                },
                (sender, helperCard) =>
                {
                    var card = helperCard.CopyAsMutableCardModel();
                    
                    PresentOthersCardDetail(card);
                }
            );
            return cell;
        }
        
        private void UpdateCell(FriendCell cell)
        {
            cell.Update(mFriendList[cell.Index], true);
        }
    }
}
