using System.Linq;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Views;
using Xunit;

namespace ReversiD.Tests.Screens.Tabs
{
    // The decks, from the card box tab's deck formation: the server's decks over a full deck (Data/Screens/Decks).
    public class DeckTests
    {
        // The deck shown: its cards in order, leader first.
        static string[] DeckCards(TabsRun tabs)
        {
            return tabs.Shown<CardThumbnail>().Where(t => t.Card != null).Select(t => t.Card.Name_JP).ToArray();
        }

        static TabsRun OpenDecks()
        {
            var tabs = new TabsRun(TabContent.CARD_BOX, "Decks");
            tabs.Tap("deck_btn");
            tabs.Until(() => tabs.Current is DeckListViewController && tabs.Shown<CardThumbnail>().Count > 0, "the decks");
            return tabs;
        }

        // The list shows the server's deck; a card tapped in it is changed for one picked from the box,
        // and the deck sent so.
        [Fact]
        public void TheDeckListShowsTheServersDeckAndACardTappedInItIsChanged()
        {
            using (var tabs = OpenDecks())
            {
                Assert.Contains("デッキ01", tabs.Texts());
                Assert.Equal(new[] { "Aria" }.Concat(Enumerable.Repeat("Dion", 14)).Concat(new[] { "Bale" }), DeckCards(tabs));

                tabs.TapCard("Bale");
                tabs.Until(() => tabs.Current is DeckEditCardViewController, "the card's change");
                tabs.TapCard("Cyra");
                tabs.Tap("complete_btn");
                var sent = tabs.Sent("/api/deck/setdeck");
                Assert.Equal("1", (string)sent["deck_no"]);
                Assert.Contains("u3", sent["card_uqid"].Childs.Select(c => (string)c));
                Assert.DoesNotContain("u2", sent["card_uqid"].Childs.Select(c => (string)c));
                tabs.Until(() => tabs.Current is DeckListViewController, "the decks again");
                Assert.Contains("Cyra", DeckCards(tabs));
            }
        }

        // Editing the cards: a card taken out and another put in, the deck of 16 is sent.
        [Fact]
        public void EditingTheCardsSendsTheDeckWithTheCardsPicked()
        {
            using (var tabs = OpenDecks())
            {
                tabs.Tap("editCards_btn");
                tabs.Until(() => tabs.Current is DeckEditCardsViewController, "the cards' editing");
                tabs.TapCard("Bale");
                tabs.TapCard("Cyra");
                tabs.Tap("complete_btn");
                var cards = tabs.Sent("/api/deck/setdeck")["card_uqid"].Childs.Select(c => (string)c).ToList();
                Assert.Equal(16, cards.Count);
                Assert.Contains("u3", cards);
                Assert.DoesNotContain("u2", cards);
                tabs.Until(() => tabs.Current is DeckListViewController, "the decks again");
                Assert.Equal("Cyra", DeckCards(tabs).Last());
            }
        }

        // Changing the leader: the card tapped is sent as the leader, and shown as it.
        [Fact]
        public void ChangingTheLeaderSendsTheCardTappedAsLeader()
        {
            using (var tabs = OpenDecks())
            {
                tabs.Tap("changeLeader_btn");
                tabs.Until(() => tabs.Current is DeckChangeLeaderViewController, "the leader's change");
                tabs.TapCard("Bale");
                Assert.Equal("u2", (string)tabs.Sent("/api/deck/setdeck")["leader_card_uqid"]);
                tabs.Until(() => tabs.Current is DeckListViewController, "the decks again");
                Assert.Equal(new[] { "Bale" }, tabs.Shown<CardThumbnail>().Where(t => t.Card != null && t.IsLeaderCard).Select(t => t.Card.Name_JP));
            }
        }
    }
}
