using System.Linq;
using BraleZo.ReversiD.Main.Controllers.Battle;
using BraleZo.ReversiD.Main.Views;
using Xunit;

namespace ReversiD.Tests.Screens.BattleTab
{
    // The event decks: the cup's deck button opens the cup's own decks in a modal over the battle tab.
    public class EventDeckTests
    {
        static string[] DeckCards(BattleTabRun run)
        {
            return run.Tabs.Shown<CardThumbnail>().Where(t => t.Card != null).Select(t => t.Card.Name_JP).ToArray();
        }

        // The modal shows the server's cup deck after the event's deck rule; edited, the deck is sent as a
        // cup deck, and the footer's button closes the modal on the cup again.
        [Fact]
        public void TheCupsDeckButtonShowsTheCupDeckAndSendsAnEditedOneAsACupDeck()
        {
            using (var run = new BattleTabRun("VSPlayerButton", "EventDecks"))
            {
                run.Tabs.Tap(run.Tabs.Shown<BattleAreaCell>().First(c => c.Index == 1).getChildAt(0));
                Assert.IsType<CupBattleTermViewController>(run.Current);
                run.Tabs.Tap("deck_btn");
                run.Tabs.Until(() => run.Tabs.Shown<BraleZo.ReversiD.Alerts.DeckRuleAlert>().Count > 0, "the cup's deck rule");
                Assert.Contains("CUP", run.Tabs.Texts());
                run.Tabs.TapAlert("閉じる");
                Assert.Equal(new[] { "Cyra" }.Concat(Enumerable.Repeat("Dion", 14)), DeckCards(run));

                run.Tabs.Tap("editCards_btn");
                run.Tabs.TapCard("Bale");
                run.Tabs.Tap("complete_btn");
                var sent = run.Tabs.Sent("/api/deck/setdeck");
                Assert.Equal("cup", (string)sent["deck_type"]);
                Assert.Equal("u3", (string)sent["leader_card_uqid"]);
                var cards = sent["card_uqid"].Childs.Select(c => (string)c).ToList();
                Assert.Equal(16, cards.Count);
                Assert.Contains("u2", cards);
                run.Tabs.Until(() => DeckCards(run).Contains("Bale"), "the cup deck again");

                run.Tabs.Tap("complete_btn");
                Assert.IsType<CupBattleTermViewController>(run.Current);
                Assert.Empty(run.Tabs.Shown<CardThumbnail>());
            }
        }
    }
}
