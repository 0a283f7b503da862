using System.Linq;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Controllers.Friend;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Views;
using Xunit;

namespace ReversiD.Tests.Screens.Menu
{
    // The menu's friend rows: the friends, the requests to answer, and the search that leads to a request.
    public class FriendTests
    {
        // The friends the server lists; the delete button, once confirmed, asks the server to drop the friend.
        [Fact]
        public void TheFriendsListShowsTheServersFriendsAndDeletesOne()
        {
            using (var menu = new MenuRun())
            {
                menu.Open(Content.FRIEND_LIST);
                menu.Tabs.Until(() => menu.Tabs.Texts().Contains("Mina"), "the friends");
                Assert.IsType<FriendListViewController>(menu.Tabs.Current);
                Assert.Contains("Edges win", menu.Tabs.Texts());

                menu.Tabs.Tap("btn");
                menu.TapAlert(AbstractAlert.POSITIVE_INDEX);
                Assert.Equal("21", (string)menu.Tabs.Sent("/api/friend/delete")["user_id"]);
                menu.TapAlert(AbstractAlert.CLOSE_INDEX);
                Assert.DoesNotContain("Mina", menu.Tabs.Texts());
                Assert.Equal(0, UserManager.Instance.User.CurrentFriend);
            }
        }

        // The requests the server lists; the yes button agrees to one by its request number.
        [Fact]
        public void TheRequestsListShowsTheServersRequestsAndAgreesToOne()
        {
            using (var menu = new MenuRun())
            {
                menu.Open(Content.FRIEND_REQUEST_LIST);
                menu.Tabs.Until(() => menu.Tabs.Texts().Contains("Oren"), "the requests");
                Assert.IsType<FriendRequestListViewController>(menu.Tabs.Current);

                menu.Tabs.Tap("yes_btn");
                Assert.Equal("r7", (string)menu.Tabs.Sent("/api/friend/agree")["friend_request_no"]);
                menu.TapAlert(AbstractAlert.CLOSE_INDEX);
                Assert.DoesNotContain("Oren", menu.Tabs.Texts());
                Assert.Equal(2, UserManager.Instance.User.CurrentFriend);
            }
        }

        // A player's id typed in the search shows who the server finds; the apply button sends the request.
        [Fact]
        public void TheSearchFindsAPlayerByIdAndAppliesToBeFriends()
        {
            using (var menu = new MenuRun())
            {
                menu.Open(Content.FRIEND_APPLY);
                Assert.IsType<FriendSearchViewController>(menu.Tabs.Current);
                menu.Tabs.Shown<InputUserIdView>().Single().Text = "123456789012";
                menu.Tabs.Tap("search_btn");
                Assert.Equal("123456789012", (string)menu.Tabs.Sent("/api/friend/confirm")["user_uqid"]);
                menu.Tabs.Until(() => menu.Tabs.Texts().Contains("Pia"), "the player found");
                Assert.IsType<FriendApplyViewController>(menu.Tabs.Current);

                menu.Tabs.Tap("apply_btn");
                Assert.Equal("123456789012", (string)menu.Tabs.Sent("/api/friend/apply")["user_uqid"]);
                menu.TapAlert(AbstractAlert.CLOSE_INDEX);
                menu.Tabs.Until(() => menu.Tabs.Current is FriendSearchViewController, "the search again");
            }
        }
    }
}
