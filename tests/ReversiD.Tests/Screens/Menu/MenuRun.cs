using System;
using System.IO;
using System.Linq;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.Menu;
using ReversiD.Tests.Screens.Tabs;

namespace ReversiD.Tests.Screens.Menu
{
    // The menu tab as the game reaches it (TabsRun, with the menu's replies, Data/Screens/Menu, laid over the
    // start's and the tabs'): its top screen lists the menu's rows, and a tap on a row opens that row's screen
    // as MenuTopViewController routes it. The menu's jobs that another tab holds (the card box tab's stamps)
    // open on that tab.
    public sealed class MenuRun : IDisposable
    {
        public readonly TabsRun Tabs;

        public MenuRun(TabContent tab = TabContent.MENU)
        {
            Tabs = new TabsRun(tab, "Menu");
            if (tab == TabContent.MENU)
            {
                Tabs.Until(() => Tabs.Shown<MenuCell>().Count > 0, "the menu's rows");
            }
        }

        // A tap on the menu's row for the content, scrolled to as a player scrolls the list down.
        public void Open(Content content)
        {
            var top = Tabs.Shown<MenuTopView>().Single();
            for (float y = 0; ; y -= 100)
            {
                top.ScrollTo(y);
                var row = Tabs.Shown<MenuCell>().FirstOrDefault(c => c.visible && c.Menu.Key == content);
                if (row != null)
                {
                    Tabs.Tap(row.getChildAt(0));
                    return;
                }
                if (y < -20000)
                {
                    throw new Exception("no row for " + content + " in the menu");
                }
            }
        }

        // A tap on the front alert's button (AbstractAlert.POSITIVE_INDEX, NEGATIVE_INDEX or CLOSE_INDEX).
        public void TapAlert(int index)
        {
            Tabs.Until(() => Tabs.Shown<AlertButton>().Any(b => b.Index == index), "the alert");
            Tabs.Tap(Tabs.Shown<AlertButton>().Last(b => b.Index == index).Button.Asset);
        }

        public void Dispose()
        {
            Tabs.Dispose();
        }
    }
}
