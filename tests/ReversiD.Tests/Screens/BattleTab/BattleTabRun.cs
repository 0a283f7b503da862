using System;
using System.Linq;
using BraleZo.ReversiD.Main.Controllers.Battle;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views.Battle;
using ReversiD.Tests.Screens.Tabs;
using UnityEngine;
using UnityEngine.UI;

namespace ReversiD.Tests.Screens.BattleTab
{
    // The battle tab's screens as a player reaches them: the main tabs (TabsRun, with the battle tab's
    // replies, Data/Screens/BattleTab, and the screens' folders given laid over them) on a tall portrait phone's screen, as the game's layout is drawn for,
    // open at the battle tab's home (BattleTopViewController), where the login leaves the player; the run
    // then taps the home's button given (VSCPUButton, VSPlayerButton), if any, and waits for its page.
    public sealed class BattleTabRun : IDisposable
    {
        public readonly TabsRun Tabs;

        public BattleTabRun(string homeButton, params string[] screens)
        {
            Screen.SetResolution(720, 1560, true);
            Tabs = new TabsRun(TabContent.PVP_BATTLE, new[] { "BattleTab" }.Concat(screens).ToArray());
            if (homeButton != null)
            {
                TapHome(homeButton);
                Tabs.Until(() => !(Tabs.Current is BattleTopViewController), "the page of " + homeButton);
                Tabs.Settle();
            }
        }

        public AppViewController Current
        {
            get { return Tabs.Current; }
        }

        // The home's menu (the battle_top bundle's BattleTopMenuView, in the BattleTop scene), once it shows.
        public BattleTopMenuView HomeMenu
        {
            get { return UnityEngine.Object.FindObjectOfType<BattleTopMenuView>(); }
        }

        // A tap on the home menu's button of that name.
        public void TapHome(string button)
        {
            Tabs.Tap(HomeMenu.transform.Find(button).GetComponent<Button>());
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
