using System.Linq;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Controllers.Menu;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using Xunit;

namespace ReversiD.Tests.Screens.Menu
{
    // The menu's gift box and message rows: what the server sent the player.
    public class GiftAndMessageTests
    {
        // The gift box lists the server's gifts; the receive button takes one, and the gold it brings is the player's.
        [Fact]
        public void TheGiftBoxListsTheServersGiftsAndReceivesOne()
        {
            using (var menu = new MenuRun())
            {
                menu.Open(Content.GIFTBOX);
                menu.Tabs.Until(() => menu.Tabs.Texts().Contains("Welcome gift"), "the gifts");
                Assert.Single(menu.Tabs.Shown<GiftBoxCell>());

                menu.Tabs.Tap("receive_btn");
                Assert.Equal("5", (string)menu.Tabs.Sent("/api/giftbox/receive")["gift_id"]);
                menu.Tabs.Until(() => menu.Tabs.Texts().Contains("1000 gold received"), "the received alert");
                Assert.Equal(51000, UserManager.Instance.User.Gold);
                menu.TapAlert(AbstractAlert.CLOSE_INDEX);
                Assert.DoesNotContain("Welcome gift", menu.Tabs.Texts());
                menu.Tabs.Tap("close_btn");
                Assert.Empty(menu.Tabs.Shown<GiftBoxCell>());
            }
        }

        // The message history lists the server's messages; a tap on one shows its whole text.
        [Fact]
        public void TheMessagesListTheServersMessagesAndShowOne()
        {
            using (var menu = new MenuRun())
            {
                menu.Open(Content.MESSAGES);
                menu.Tabs.Until(() => menu.Tabs.Shown<MessageCell>().Count > 0, "the messages");
                Assert.IsType<MessageListViewController>(menu.Tabs.Current);
                Assert.Contains("Maintenance on Friday", menu.Tabs.Texts());

                menu.Tabs.Tap(menu.Tabs.Shown<MessageCell>().Single().getChildAt(0));
                var sent = menu.Tabs.Sent("/api/member/messagehistdesc");
                Assert.Equal("m3", (string)sent["message_id"]);
                Assert.Equal("operator_all", (string)sent["type"]);
                menu.Tabs.Until(() => menu.Tabs.Texts().Contains("Maintenance on Friday from 10:00"), "the message");
            }
        }
    }
}
