using System.Linq;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.CardBox;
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

        // A card's detail closed as soon as it shows (the stage unlocked, within its slide), then the back
        // button: the card box's top shows again, and nothing was thrown.
        [Fact]
        public void ACardsDetailClosedWithinItsSlideThenBackShowsTheCardBoxTop()
        {
            using (var tabs = new TabsRun(TabContent.CARD_BOX))
            {
                tabs.Tap("possessionCard_btn");
                tabs.Until(() => tabs.Shown<CardThumbnail>().Count > 0, "the owned cards");
                TabsRun.Press(tabs.Card("Aria"));
                tabs.Until(() => tabs.Shown().Any(o => o.name == "CardDetailView") && !TabsRun.Locked, "the detail");
                TabsRun.Press(((pumpkin.display.DisplayObjectContainer)tabs.Art("CardDetailView")).getChildAt(0));
                tabs.Settle();

                tabs.Tap("left_mc");
                Assert.IsType<BraleZo.ReversiD.Main.Controllers.CardBox.CardBoxTopViewController>(tabs.Current);
                Assert.Contains(tabs.Shown(), o => o.name == "possessionCard_btn");
                Assert.DoesNotContain(tabs.Errors, e => e.Contains("Exception"));
            }
        }

        // Power-up: a base card from the power-up box shows with the server's power-up check; a material
        // picked from the normal box is sent with it, and the result is shown.
        [Fact]
        public void PowerUpSendsTheBaseCardWithTheMaterialPickedAndShowsTheResult()
        {
            using (var tabs = new TabsRun(TabContent.CARD_BOX, "Decks"))
            {
                tabs.Tap("powerUp_btn");
                tabs.TapCard("Bale");
                Assert.Equal("202", (string)tabs.Sent("/api/cardbox/powerupcheck")["base_card_id"]);
                tabs.Until(() => tabs.Current is PowerUpViewController && tabs.Texts().Contains("Bale"), "the power-up screen");

                tabs.Tap("normalBox_btn");
                tabs.TapCard("Cyra");
                tabs.Tap("complete_btn");
                tabs.Tap("exec_btn");
                var sent = tabs.Sent("/api/cardbox/powerup");
                Assert.Equal("u2", (string)sent["base_card_uqid"]);
                Assert.Equal("u3", (string)sent["material_card_uqid"][0]);
                // The player taps through the animation (a tap anywhere skips its step).
                tabs.Until(() => tabs.Shown<PowerUpAnimationView>().Count > 0, "the power-up's animation");
                for (int i = 0; i < 10 && !tabs.Texts().Contains("強化 合成結果"); i++)
                {
                    var skip = tabs.Shown<BraleZo.ReversiD.Views.BackgroundView>().LastOrDefault(b => b.parent is PowerUpAnimationView);
                    if (skip != null)
                    {
                        tabs.Tap(skip);
                    }
                }
                tabs.Until(() => tabs.Texts().Contains("強化 合成結果"), "the power-up's result");
            }
        }

        // Evolution: a card at its top level shows what the server's evolution check says it becomes;
        // once confirmed, the evolution is sent and the evolved card shown.
        [Fact]
        public void EvolutionShowsTheServersEvolvedCardAndSendsTheEvolution()
        {
            using (var tabs = new TabsRun(TabContent.CARD_BOX, "Decks"))
            {
                tabs.Tap("evolution_btn");
                tabs.TapCard("Aria");
                Assert.Equal("u1", (string)tabs.Sent("/api/cardbox/evolutioncheck")["base_card_uqid"]);
                tabs.Until(() => tabs.Current is EvolutionViewController && tabs.Texts().Contains("Aria Star"), "the evolution screen");

                tabs.Tap("exec_btn");
                tabs.TapAlert("は い");
                var sent = tabs.Sent("/api/cardbox/evolution");
                Assert.Equal("u1", (string)sent["base_card_uqid"]);
                Assert.Equal("105", (string)sent["evolution_card_id"]);
                tabs.Until(() => tabs.Texts().Contains("進化 合成結果") && tabs.Texts().Contains("Aria Star"), "the evolved card");
            }
        }

        // Sale: a card picked in the sale box is sent once the sale is confirmed; the gold the server
        // gave shows, and the card leaves the box.
        [Fact]
        public void SaleSendsThePickedCardShowsTheGoldAndTakesItFromTheBox()
        {
            using (var tabs = new TabsRun(TabContent.CARD_BOX, "Decks"))
            {
                tabs.Tap("sale_btn");
                tabs.TapCard("Cyra");
                tabs.Tap("complete_btn");
                tabs.TapAlert("売 却");
                Assert.Equal("u3", (string)tabs.Sent("/api/cardbox/sale")["card_uqid"][0]);
                Assert.Contains(tabs.Texts(), t => t.Contains("100ゴールド"));

                tabs.TapAlert("閉じる");
                Assert.DoesNotContain("Cyra", tabs.Shown<CardThumbnail>().Select(t => t.Card.Name_JP));
            }
        }

        // Favourites, from the menu: the cards picked are sent as the favourites, and the user has them.
        [Fact]
        public void FavouritesFromTheMenuSendThePickedCardsAndTheUserHasThem()
        {
            using (var tabs = new TabsRun(TabContent.MENU, "Decks"))
            {
                tabs.ScrollTo("MenuCellLabel_Favorite");
                tabs.Tap("MenuCellLabel_Favorite");
                tabs.Until(() => tabs.Texts().Contains("お気に入り選択") && tabs.Shown<CardThumbnail>().Count > 0, "the favourites' card box");

                tabs.TapCard("Bale");
                tabs.Tap("decision_btn");
                Assert.Equal("u2", (string)tabs.Sent("/api/cardbox/setfavorite")["favorite_card_uqid"][0]);
                tabs.Until(() => !tabs.Texts().Contains("お気に入り選択"), "the favourites closed");
                Assert.Equal(new[] { "u2" }, UserManager.Instance.User.Favorite.ToList().Select(c => c.UqId));
            }
        }

        // The reference book, from the menu, lists the server's reference; a card's detail in it comes
        // from the reference detail the game asks for.
        [Fact]
        public void TheReferenceBookListsTheServersReferenceAndShowsACardsDetail()
        {
            using (var tabs = new TabsRun(TabContent.MENU))
            {
                tabs.ScrollTo("MenuCellLabel_PictureBook");
                tabs.Tap("MenuCellLabel_PictureBook");
                tabs.Until(() => tabs.Current is ReferenceViewController && tabs.Shown<CardThumbnail>().Count == 2, "the reference book");
                Assert.Equal(new[] { true, false }, tabs.Shown<CardThumbnail>().OrderBy(t => t.Index).Select(t => t.Enabled));

                tabs.TapCard("Aria");
                Assert.Equal("101", (string)tabs.Sent("/api/cardbox/referencedetail")["card_id"][0]);
                tabs.Until(() => tabs.Texts().Contains("Aria"), "the reference detail");
            }
        }
    }
}
