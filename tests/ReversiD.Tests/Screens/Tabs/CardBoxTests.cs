using System.Linq;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Screens.Tabs
{
    // The card box tab: its top screen's buttons lead to the owned cards and what is done with them.
    public class CardBoxTests
    {
        static string[] Names(TabsRun tabs)
        {
            return tabs.Shown<CardThumbnail>().OrderBy(t => t.Index).Select(t => t.Card.Name_JP).ToArray();
        }

        [Fact]
        public void TheOwnedCardsListTheServersCardBoxSortByAttackAndFilterByTribe()
        {
            using (var tabs = new TabsRun(TabContent.CARD_BOX))
            {
                tabs.Tap("possessionCard_btn");
                tabs.Until(() => tabs.Current is PossessionCardBoxViewController && tabs.Shown<CardThumbnail>().Count > 0, "the owned cards");
                Assert.Contains("/api/deck/list", tabs.Start.Run.Server.Requests.Select(r => r.Path));
                Assert.Equal(new[] { "Cyra", "Bale", "Aria" }, Names(tabs));

                tabs.Tap("sort_btn");
                tabs.TapCell(6);
                tabs.Tap("Button_Complete");
                Assert.Equal(new[] { "Bale", "Aria", "Cyra" }, Names(tabs));

                // The filter's first level lists the filters (tribe first), its second the tribes.
                tabs.Tap("filter_btn");
                tabs.TapCell(0);
                tabs.TapCell(1);
                tabs.Tap("Button_Complete_S");
                tabs.Tap("Button_Complete_S");
                Assert.Equal(new[] { "Bale" }, Names(tabs));
            }
        }

        // A card's detail, from the owned cards, shows the server's detail of it; its protect button
        // protects it.
        [Fact]
        public void ACardsDetailShowsItAndItsProtectButtonProtectsIt()
        {
            using (var tabs = new TabsRun(TabContent.CARD_BOX))
            {
                tabs.Tap("possessionCard_btn");
                tabs.TapCard("Aria");
                Assert.Equal("u1", (string)tabs.Sent("/api/cardbox/detail")["card_uqid"]);
                tabs.Until(() => tabs.Texts().Contains("Aria"), "the detail");

                tabs.Tap("protect_btn");
                Assert.Equal("true", (string)tabs.Sent("/api/cardbox/protect")["switch"]);
                Assert.Equal(2, ((pumpkin.display.MovieClip)tabs.Art("protect_btn")).currentFrame);
            }
        }
    }
}
