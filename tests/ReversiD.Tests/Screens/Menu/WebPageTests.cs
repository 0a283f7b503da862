using System.Linq;
using System.Reflection;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Views;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Screens.Menu
{
    // The menu's rows that open a web page (the web view stand-in loads and shows no page): the page the
    // game hands the web view, and what the game does when the page calls it through its script bridge.
    public class WebPageTests
    {
        // The page the web view was given.
        static string Page(MenuRun menu)
        {
            menu.Tabs.Until(() => menu.Tabs.Shown<WebView>().Any(), "the web view");
            return (string)typeof(WebView).GetField("mURL", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu.Tabs.Shown<WebView>().Single());
        }

        // The news row asks the server where the news page is and opens it with the player's session.
        [Fact]
        public void TheNewsOpenTheServersNewsPage()
        {
            using (var menu = new MenuRun())
            {
                menu.Open(Content.WEBVIEW_NEWS);
                Assert.Equal("https://web.example/news", Page(menu));
                Assert.Contains("/api/common/getnews", menu.Tabs.Start.Run.Server.Requests.Select(r => r.Path));
                menu.Tabs.Tap("close_btn");
                Assert.Empty(menu.Tabs.Shown<WebView>());
            }
        }

        // The change device row opens the static data's page; the page's call to publish a passcode asks
        // the server for one and shows it.
        [Fact]
        public void TheChangeDevicePageShowsAPasscodeFromTheServer()
        {
            using (var menu = new MenuRun())
            {
                menu.Open(Content.WEBVIEW_CHANGE_DEVICE_MENU);
                Assert.Equal("https://web.example/changedevice", Page(menu));

                Object.FindObjectOfType<WebViewBehaviour>().FromJSCallback("changeDevicePublishPasscord");
                menu.Tabs.Until(() => menu.Tabs.Texts().Contains("K7Q2M9"), "the passcode");
                Assert.Contains("/api/auth/passcode", menu.Tabs.Start.Run.Server.Requests.Select(r => r.Path));
                Assert.Contains("100000000001", menu.Tabs.Texts());
                menu.TapAlert(BraleZo.ReversiD.Alerts.AbstractAlert.CLOSE_INDEX);
                menu.Tabs.Tap("close_btn");
                Assert.Empty(menu.Tabs.Shown<WebView>());
            }
        }
    }
}
