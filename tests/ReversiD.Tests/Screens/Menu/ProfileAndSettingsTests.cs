/*
 * Both tests open the player info row through MenuRun, whose runs start and end with a new
 * device's settings. The profile test checks the server's player on screen, then follows a typed
 * comment through two alerts to the changecomment request, the stored user and the screen. The
 * settings test stores a setting before the screen opens and reads each switch's state from its
 * art's frame.
 */
using System.Linq;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main.Controllers.Menu;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.Menu;
using pumpkin.display;
using Xunit;

namespace ReversiD.Tests.Screens.Menu
{
    // The menu's player info and settings row: the profile the server gave, and the device's settings.
    public class ProfileAndSettingsTests
    {
        // The profile shows the server's player; a comment typed and confirmed is sent to the server and shown.
        [Fact]
        public void TheProfileShowsTheServersPlayerAndChangesTheComment()
        {
            using (var menu = new MenuRun())
            {
                menu.Open(Content.USER_INFO);
                menu.Tabs.Until(() => menu.Tabs.Texts().Contains("Stand-in Player"), "the profile");
                Assert.IsType<UserInfoViewController>(menu.Tabs.Current);
                Assert.Contains("hello", menu.Tabs.Texts());
                Assert.Contains("6勝", menu.Tabs.Texts());

                menu.Tabs.Tap("comment_btn");
                menu.Tabs.Until(() => menu.Tabs.Shown<InputCommentAlert>().Any(), "the comment input");
                menu.Tabs.Shown<InputCommentAlert>().Single().Comment = "Edges win";
                // The first tap confirms the typed comment; a second alert must also be accepted
                // before the request is sent.
                menu.TapAlert(AbstractAlert.POSITIVE_INDEX);
                menu.TapAlert(AbstractAlert.POSITIVE_INDEX);
                Assert.Equal("Edges win", (string)menu.Tabs.Sent("/api/member/changecomment")["user_comment"]);
                menu.TapAlert(AbstractAlert.CLOSE_INDEX);
                Assert.Equal("Edges win", UserManager.Instance.User.UserComment);
                Assert.Contains("Edges win", menu.Tabs.Texts());
            }
        }

        // The switches show the device's saved settings; turning push off tells the server (no token) and is stored.
        [Fact]
        public void TheSettingsShowTheSavedSettingsAndTurningPushOffIsSentAndStored()
        {
            using (var menu = new MenuRun())
            {
                // Set before Open, so the switches are drawn from it; BGM off shows as frame 2.
                DeviceSetting.EnabledBGM = false;
                menu.Open(Content.USER_INFO);
                menu.Tabs.Until(() => menu.Tabs.Shown<SwitchButton>().Count == 7, "the settings");
                Assert.Equal(1, Frame(menu, "push_btn"));
                Assert.Equal(2, Frame(menu, "bgm_btn"));

                menu.Tabs.Tap("push_btn");
                // Settle after the request lets the game handle its reply before the stored
                // setting is read.
                menu.Tabs.Until(() => menu.Tabs.Start.Run.Server.Requests.Any(r => r.Path == "/api/app/pushtoken"), "the push setting");
                Assert.False(menu.Tabs.Sent("/api/app/pushtoken").AsObject.HasKey("push_token"));
                menu.Tabs.Settle();
                Assert.False(DeviceSetting.EnabledPushNotification);
                Assert.Equal(2, Frame(menu, "push_btn"));
            }
        }

        /// <summary>
        /// A switch's state is its MovieClip's frame: here frame 2 goes with a setting that is off,
        /// as BGM set false and push once turned off show.
        /// </summary>
        static int Frame(MenuRun menu, string name)
        {
            return ((MovieClip)menu.Tabs.Art(name)).currentFrame;
        }
    }
}
