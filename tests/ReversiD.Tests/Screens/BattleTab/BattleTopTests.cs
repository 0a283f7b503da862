using System.Linq;
using System.Reflection;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Controllers.Battle;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.Battle;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using ReversiD.Tests.Screens.Tabs;
using TMPro;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Screens.BattleTab
{
    // The battle tab's home (BattleTopViewController), where every login lands: its uGUI views, from the
    // battle_top bundle, over the BattleTop scene, and what the buttons of its menu open.
    public class BattleTopTests
    {
        // After the login the home shows its menu and takes the player's taps; its background slides the player's
        // favourite card in (the slide-out curve of the battletop bundle's chara).
        [Fact]
        public void TheLoginLeavesTheHomeShownAndUnlocked()
        {
            using (var run = new BattleTabRun(null, "BattleTop"))
            {
                Assert.IsType<BattleTopViewController>(run.Current);
                Assert.False(TabsRun.Locked);
                Assert.True(run.HomeMenu.transform.Find("MissionButton").gameObject.activeInHierarchy);
                Assert.Equal("1", run.HomeMenu.transform.Find("MissionButton/Badge").GetComponentInChildren<TextMeshProUGUI>(true).text);
                var chara = Object.FindObjectOfType<BattleTopBackgroundView>().transform.Find("Chara/Quad").GetComponent<Renderer>();
                run.Tabs.Until(() => chara.enabled, "the favourite card");
                Assert.Equal("u1", UserPrefs.GetFavoriteCardUqId());
                Assert.Empty(run.Tabs.Errors);
            }
        }

        // The gift box lists the server's gifts; closed, the home takes taps again, and the news open the
        // server's news page.
        [Fact]
        public void TheGiftBoxAndTheNewsOpenFromTheHome()
        {
            using (var run = new BattleTabRun(null, "Menu"))
            {
                run.TapHome("GiftboxButton");
                run.Tabs.Until(() => run.Tabs.Texts().Contains("Welcome gift"), "the gifts");
                Assert.True(GiftBoxModalNavigationController.Presented);
                run.Tabs.Tap("close_btn");
                Assert.False(GiftBoxModalNavigationController.Presented);

                run.TapHome("NewsButton");
                run.Tabs.Until(() => run.Tabs.Shown<WebView>().Any(), "the news");
                Assert.Equal("https://web.example/news", (string)typeof(WebView).GetField("mURL", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(run.Tabs.Shown<WebView>().Single()));
            }
        }

        // The mission button lists the server's missions; an achieved one's button receives its reward, and the
        // gold it brings is the player's. The reloaded list still takes taps (a press ends with its release): an
        // unfinished one's button leads to its page.
        [Fact]
        public void TheMissionButtonListsTheServersMissionsAndReceivesAReward()
        {
            using (var run = new BattleTabRun(null, "BattleTop"))
            {
                Assert.False(MissionModalNavigationController.Presented);
                run.TapHome("MissionButton");
                run.Tabs.Until(() => run.Tabs.Texts().Contains("Win 3 battles"), "the missions");
                Assert.Contains("Play 5 battles", run.Tabs.Texts());

                var achieved = run.Tabs.Shown<MissionCell>().Single(c => c.Mission.Id == 11);
                run.Tabs.Tap(Named(achieved, "mission_btn"));
                var sent = run.Tabs.Sent("/api/mission/receivereward");
                Assert.Equal("daily", (string)sent["type"]);
                Assert.Equal("11", (string)sent["id"]);
                run.Tabs.Until(() => run.Tabs.Texts().Any(t => t.Contains("500ゴールド")), "the received alert");
                Assert.Equal(50500, UserManager.Instance.User.Gold);
                run.Tabs.Tap(run.Tabs.Shown<AlertButton>().Last());

                run.Tabs.Tap(Named(run.Tabs.Shown<MissionCell>().Single(c => c.Mission.Id == 12), "mission_btn"));
                Assert.False(MissionModalNavigationController.Presented);
                Assert.IsType<VsCpuTopViewController>(run.Current);
            }
        }

        // On the day's first home, while missions are open, the missions show by themselves; closed, the home
        // takes taps again.
        [Fact]
        public void TheDaysFirstHomeShowsTheMissions()
        {
            using (var run = new BattleTabRun(null, "BattleTop", "MissionsOpen"))
            {
                Assert.True(MissionModalNavigationController.Presented);
                Assert.Contains("Win 3 battles", run.Tabs.Texts());
                run.Tabs.Tap("close_btn");
                Assert.False(MissionModalNavigationController.Presented);

                run.TapHome("VSCPUButton");
                Assert.IsType<VsCpuTopViewController>(run.Current);
            }
        }

        // A message of a type this version doesn't know is passed over: the login still leaves the home shown.
        [Fact]
        public void AMessageOfAnUnknownTypeStillLeavesTheHomeShown()
        {
            using (var run = new BattleTabRun(null, "UnknownMessage"))
            {
                run.Tabs.Until(() => run.HomeMenu != null && !TabsRun.Locked, "the home");
                Assert.Contains(run.Tabs.Start.Run.Server.Requests, r => r.Path == "/api/top/info");
            }
        }

        // A beginner's login bonus of three days (the server's, Data/Screens/LoginBonus) shows its days over the
        // home; a tap closes it, and today's reward shows.
        [Fact]
        public void ALoginBonusOfFewerDaysThanSevenShowsOverTheHome()
        {
            LoginBonusShowsOverTheHome<SevenDaysLoginBonusView>("LoginBonus", 3);
        }

        // A timely login bonus of the night alone, of two rewards (Data/Screens/NightLoginBonus: no morning, no
        // noon, fewer rewards than the five slots), shows its rewards over the home; a tap closes it, and the
        // night's reward shows.
        [Fact]
        public void ATimelyLoginBonusOfTheNightAloneShowsOverTheHome()
        {
            LoginBonusShowsOverTheHome<TimelyLoginBonusView>("NightLoginBonus", 2);
        }

        // The login bonus of the server's replies (a folder of Data/Screens) shows its rewards over the home, one
        // thumbnail each; a tap on the view closes it, and today's reward shows.
        static void LoginBonusShowsOverTheHome<TView>(string replies, int rewards) where TView : DisplayObjectContainer
        {
            using (var run = new BattleTabRun(null, "BattleTop", replies))
            {
                run.Tabs.Until(() => run.Tabs.Shown<TView>().Any(), "the login bonus");
                Assert.Equal(rewards, run.Tabs.Shown<LoginBonusThumbnail>().Count);
                run.Tabs.Settle();
                run.Tabs.Tap(run.Tabs.Shown<TView>().Single().getChildAt(0));
                run.Tabs.Until(() => run.Tabs.Shown<AlertButton>().Any(), "the reward");
                Assert.Empty(run.Tabs.Errors);
            }
        }

        static DisplayObject Named(DisplayObjectContainer container, string name)
        {
            for (int i = 0; i < container.numChildren; i++)
            {
                var child = container.getChildAt(i);
                var found = child.name == name ? child : child is DisplayObjectContainer c ? Named(c, name) : null;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
