using System.Linq;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.CardBox;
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

        // Deck assist: a top cost picked in the assist menu (80, the last) bounds the deck that the auto
        // fill makes: Aria (60) and fifteen Dion (1) fit, Bale (12) and Cyra (8) no more.
        [Fact]
        public void TheDeckAssistsTopCostBoundsTheDeckTheAutoFillSends()
        {
            using (var tabs = OpenDecks())
            {
                tabs.Tap("editCards_btn");
                tabs.Tap(tabs.Shown<CardBoxHeaderIconButton>().First(b => b.Text == "アシスト").getChildAt(0));
                Assert.Contains("最大コスト", tabs.Texts());
                tabs.TapCell(0);
                tabs.TapCell(12);
                tabs.Tap("Button_Complete_S");
                tabs.Tap("Button_Complete_S");

                tabs.Tap("clear_btn");
                tabs.Tap("auto_btn");
                tabs.Tap("complete_btn");
                var cards = tabs.Sent("/api/deck/setdeck")["card_uqid"].Childs.Select(c => (string)c).ToList();
                Assert.Equal(16, cards.Count);
                Assert.Contains("u1", cards);
                Assert.DoesNotContain("u2", cards);
                Assert.DoesNotContain("u3", cards);
            }
        }

        // The stock decks, from the card box's deck storage, list the server's saved decks; the
        // favourite button marks one so.
        [Fact]
        public void TheStockDecksListTheServersSavedDecksAndMarkOneFavourite()
        {
            using (var tabs = new TabsRun(TabContent.CARD_BOX))
            {
                tabs.Tap("deckStorage_btn");
                tabs.Until(() => tabs.Texts().Contains("Dawn"), "the stock decks");
                Assert.Contains("light first", tabs.Texts());

                tabs.Tap("fav_btn");
                var sent = tabs.Sent("/api/stockdeck/favorite");
                Assert.Equal(7, sent["deck_id"].AsInt);
                Assert.True(sent["favorite"].AsBool);
            }
        }

        // The helper cards, from the card box: a tribe's change lists that tribe's cards alone; the card
        // picked is sent as its helper and shown in the list.
        [Fact]
        public void AHelperCardPickedForItsTribeIsSentAndShown()
        {
            using (var tabs = new TabsRun(TabContent.CARD_BOX))
            {
                tabs.Tap("helper_btn");
                tabs.Until(() => tabs.Current is HelperCardListViewController && tabs.Shown<HelperCardCell>().Count == 3, "the helper cards");
                var dragon = tabs.Shown<HelperCardCell>().First(c => c.Index == 2);
                tabs.Tap(tabs.Shown().First(o => o.name == "btn_mc" && Within(o, dragon)));
                tabs.Until(() => tabs.Current is HelperCardEditViewController, "the dragon's helper");
                Assert.Equal(new[] { "Cyra" }, tabs.Shown<CardThumbnail>().Select(t => t.Card.Name_JP));

                tabs.TapCard("Cyra");
                tabs.Tap("complete_btn");
                var sent = tabs.Sent("/api/cardbox/sethelper");
                Assert.Equal(3, sent["element"].AsInt);
                Assert.Equal("u3", (string)sent["card_uqid"]);
                tabs.Until(() => tabs.Current is HelperCardListViewController, "the helper cards again");
                Assert.Contains("Cyra", tabs.Texts());
            }
        }

        // An event's decks (the class match's), chosen in the deck group from the deck type on the navigation
        // bar, show the server's class match deck; edited, it is sent as a class match deck.
        [Fact]
        public void TheClassMatchDecksChosenInTheDeckGroupShowAndAreSentAsSuch()
        {
            using (var tabs = OpenDecks())
            {
                tabs.Tap(tabs.Shown().Last(o => o.name == "icons_mc").parent);
                Assert.Contains("CLASS_MATCH", tabs.Texts());
                tabs.TapCell(1);
                tabs.Tap("Button_Complete");
                Assert.Contains("Class", tabs.Texts());
                Assert.Equal(new[] { "Dion", "Bale" }, DeckCards(tabs).Distinct());

                tabs.Tap("editCards_btn");
                tabs.TapCard("Bale");
                tabs.TapCard("Cyra");
                tabs.Tap("complete_btn");
                var sent = tabs.Sent("/api/deck/setdeck");
                Assert.Equal("class_match", (string)sent["deck_type"]);
                Assert.Equal("u18", (string)sent["leader_card_uqid"]);
                Assert.Contains("u3", sent["card_uqid"].Childs.Select(c => (string)c));
            }
        }

        static bool Within(pumpkin.display.DisplayObject shown, pumpkin.display.DisplayObject container)
        {
            for (var parent = shown.parent; parent != null; parent = parent.parent)
            {
                if (parent == container)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
