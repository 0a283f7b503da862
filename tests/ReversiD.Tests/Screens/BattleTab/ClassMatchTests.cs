using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Controllers.Battle;
using BraleZo.ReversiD.Main.Controllers.PvPBattle;
using Xunit;

namespace ReversiD.Tests.Screens.BattleTab
{
    // Class match: from the player battle top, its top shows the stand-in's class match info, and its
    // buttons lead to the rankings and the season reports.
    public class ClassMatchTests
    {
        static BattleTabRun OpenClassMatch()
        {
            var run = new BattleTabRun("VSPlayerButton");
            run.Tabs.Tap("classMatch_btn");
            Assert.IsType<ClassMatchTopViewController>(run.Current);
            Assert.Equal("/api/classmatch/info", run.LastRequest);
            Assert.Contains("Silver II", run.Tabs.Texts());
            return run;
        }

        // The start button opens the PvP ready screens at the deck select, with the class match decks.
        [Fact]
        public void TheStartButtonOpensTheDeckSelectOfTheClassMatchDecks()
        {
            using (var run = OpenClassMatch())
            {
                run.Tabs.Tap("start_btn");
                run.Tabs.Until(() => run.ReadyScreen is SelectDeckClassMatchViewController, "the deck select");
                Assert.Equal("/api/deck/list", run.LastRequest);
                Assert.Contains("デッキ01", run.Tabs.Texts());
            }
        }

        [Fact]
        public void TheRankingListsTheServersTopPlayersOfTheSeason()
        {
            using (var run = OpenClassMatch())
            {
                run.Tabs.Tap("ranking_btn");
                Assert.IsType<ClassMatchRankingViewController>(run.Current);
                Assert.Equal("7", (string)run.Tabs.Sent("/api/classmatch/ranking")["season"]);
                Assert.Contains("Top Taro", run.Tabs.Texts());
            }
        }

        [Fact]
        public void TheSeasonReportsListTheServersSeasonsAndOpenOnesDetail()
        {
            using (var run = OpenClassMatch())
            {
                run.Tabs.Tap("SeasonReportButton");
                Assert.Equal("/api/classmatch/report", run.LastRequest);
                Assert.Contains("シーズン選択", run.Tabs.Texts());

                run.Tabs.TapCell(0);
                Assert.Equal("6", (string)run.Tabs.Sent("/api/classmatch/reportdetail")["season"]);
            }
        }
    }
}
