using System;
using System.Linq;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using ReversiD.Tests.Screens.Tabs;
using UnityEngine;

namespace ReversiD.Tests.Screens.BattleTab
{
    // The battle tab's screens as the game opens them: the main tabs (TabsRun, with the battle tab's
    // replies, Data/Screens/BattleTab, and the screens' folders given laid over them) on a tall portrait phone's screen, as the game's layout is drawn for,
    // then the game's jump to a page of the battle tab (MainSceneHelper.JumpToTabContent, as banners,
    // messages and the Lilia navigation jump), which selects the tab on MainTabBarController with the
    // page as its destination. The battle tab's own top screen is built from uGUI prefabs, art that has
    // no blank form here, so the run starts on the card box tab and jumps.
    public sealed class BattleTabRun : IDisposable
    {
        public readonly TabsRun Tabs;

        public BattleTabRun(string page, params string[] screens)
        {
            Screen.SetResolution(720, 1560, true);
            Tabs = new TabsRun(TabContent.CARD_BOX, new[] { "BattleTab" }.Concat(screens).ToArray());
            MainSceneHelper.JumpToTabContent(page);
            Tabs.Until(() => Tabs.TabBar.SelectedTabContent == TabContent.PVP_BATTLE && !(Tabs.Current is BraleZo.ReversiD.Main.Controllers.Battle.BattleTopViewController), "the page " + page);
            Tabs.Settle();
        }

        public AppViewController Current
        {
            get { return Tabs.Current; }
        }

        // The screen on top of the PvP ready screens (deck select, search), when they are open.
        public AppViewController ReadyScreen
        {
            get {
                var ready = BraleZo.ReversiD.Main.MainScene.Instance.PvPReadyNavigation;
                return ready == null ? null : ready.CurrentViewController;
            }
        }

        // The path of the last API request the game server stand-in received.
        public string LastRequest
        {
            get { return Tabs.Start.Run.Server.Requests.Last(r => r.Path.StartsWith("/api/")).Path; }
        }

        public void Dispose()
        {
            Tabs.Dispose();
            Screen.SetResolution(1136, 640, true);
        }
    }
}
