using System.Linq;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Controllers.Battle;
using BraleZo.ReversiD.Main.Controllers.PvPBattle;
using BraleZo.ReversiD.Main.Views;
using Xunit;

namespace ReversiD.Tests.Screens.BattleTab
{
    // The player battle top lists the stand-in's events (vsplayer: a colosseum, a cup, a BW match); an
    // event's row opens its screen from the server's detail, whose start button opens its deck select.
    public class EventBattleTests
    {
        static void TapEvent(BattleTabRun run, int index)
        {
            run.Tabs.Tap(run.Tabs.Shown<BattleAreaCell>().First(c => c.Index == index).getChildAt(0));
        }

        [Fact]
        public void TheColosseumShowsItsDetailAndOpensItsDeckSelect()
        {
            using (var run = new BattleTabRun("vsplayer"))
            {
                TapEvent(run, 0);
                Assert.IsType<ColosseumViewController>(run.Current);
                Assert.Equal("C-01", (string)run.Tabs.Sent("/api/battle/colosseumdetail")["colosseum_id"]);

                run.Tabs.Tap("start_btn");
                run.Tabs.Until(() => run.ReadyScreen is SelectDeckColosseumViewController && run.Tabs.Texts().Contains("デッキ01"), "the deck select");
                Assert.Equal("/api/deck/list", run.LastRequest);
            }
        }

        [Fact]
        public void TheCupShowsItsBattleTermItsRankingAndItsDeckSelect()
        {
            using (var run = new BattleTabRun("vsplayer"))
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
            using (var run = new BattleTabRun("vsplayer"))
            {
                TapEvent(run, 1);
                run.Tabs.Tap("top100_btn");
                Assert.IsType<CupRankingViewController>(run.Current);
                Assert.Equal("CUP1", (string)run.Tabs.Sent("/api/cup/ranking")["cup_id"]);
                Assert.Contains("Cup Queen", run.Tabs.Texts());
            }
        }
    }
}
