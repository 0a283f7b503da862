/*
 * Tests the event rows of the player battle top. Each test taps one event, checks which controller
 * opens and what request it sent, then follows one button further. A BattleTabRun opened on the
 * VSPlayerButton tab is disposed by using. Tabs.Sent is read as the body sent to a path, and
 * LastRequest as the path of the latest request.
 */
using System.Linq;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Controllers.Battle;
using BraleZo.ReversiD.Main.Controllers.PvPBattle;
using BraleZo.ReversiD.Main.Views;
using Xunit;

namespace ReversiD.Tests.Screens.BattleTab
{
    // The player battle top lists the stand-in's events (vsplayer: a colosseum, a cup, a BW match, whose own
    // art bundle the asset server holds blank); an event's row opens its screen from the server's detail.
    public class EventBattleTests
    {
        static void TapEvent(BattleTabRun run, int index)
        {
            // Rows are found by their Index, not by their place on screen, and the tap goes to the
            // cell's first child. Index 0 is the colosseum, 1 the cup and 2 the BW match.
            run.Tabs.Tap(run.Tabs.Shown<BattleAreaCell>().First(c => c.Index == index).getChildAt(0));
        }

        [Fact]
        public void TheColosseumShowsItsDetailAndOpensItsDeckSelect()
        {
            using (var run = new BattleTabRun("VSPlayerButton"))
            {
                TapEvent(run, 0);
                Assert.IsType<ColosseumViewController>(run.Current);
                Assert.Equal("C-01", (string)run.Tabs.Sent("/api/battle/colosseumdetail")["colosseum_id"]);

                run.Tabs.Tap("start_btn");
                // Both the controller and the first deck's label are waited on, since the
                // controller alone does not show the deck list has loaded; the last argument names
                // what was awaited.
                run.Tabs.Until(() => run.ReadyScreen is SelectDeckColosseumViewController && run.Tabs.Texts().Contains("デッキ01"), "the deck select");
                Assert.Equal("/api/deck/list", run.LastRequest);
            }
        }

        [Fact]
        public void TheCupShowsItsBattleTermItsRankingAndItsDeckSelect()
        {
            using (var run = new BattleTabRun("VSPlayerButton"))
            {
                TapEvent(run, 1);
                Assert.IsType<CupBattleTermViewController>(run.Current);
                Assert.Equal("/api/cup/info", run.LastRequest);

                run.Tabs.Tap("start_btn");
                run.Tabs.Until(() => run.ReadyScreen is SelectDeckCupViewController && run.Tabs.Texts().Contains("デッキ01"), "the deck select");
            }
        }

        [Fact]
        public void TheCupsRankingListsTheServersTopPlayers()
        {
            using (var run = new BattleTabRun("VSPlayerButton"))
            {
                TapEvent(run, 1);
                // The ranking asks /api/cup/ranking for cup CUP1 and lists "Cup Queen" from the
                // reply.
                run.Tabs.Tap("top100_btn");
                Assert.IsType<CupRankingViewController>(run.Current);
                Assert.Equal("CUP1", (string)run.Tabs.Sent("/api/cup/ranking")["cup_id"]);
                Assert.Contains("Cup Queen", run.Tabs.Texts());
            }
        }

        // The BW match's entry term: a team's entry button asks to confirm, and joining sends the team.
        [Fact]
        public void TheBWMatchAsksForATeamAndJoinsIt()
        {
            using (var run = new BattleTabRun("VSPlayerButton"))
            {
                TapEvent(run, 2);
                Assert.IsType<BWMatchBattleTermEntryViewController>(run.Current);
                Assert.Equal("BW1", (string)run.Tabs.Sent("/api/bwmatch/info")["bwmatch_id"]);

                // w_entry_btn is the white team's entry. Its confirm asks to join as the white
                // team, and the alert button labelled 参加 sends team "w".
                run.Tabs.Tap("w_entry_btn");
                Assert.Contains("白チームで参加しますか?", run.Tabs.Texts());
                run.Tabs.Tap(run.Tabs.Shown<BraleZo.ReversiD.Alerts.AlertButton>().Single(b => b.LabelName == "参加"));
                Assert.Equal("w", (string)run.Tabs.Sent("/api/bwmatch/join")["team"]);
            }
        }
    }
}
