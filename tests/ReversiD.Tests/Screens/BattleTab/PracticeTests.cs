using BraleZo.ReversiD.Main.Controllers.Battle;
using BraleZo.ReversiD.Main.Controllers.PvPBattle;
using Xunit;

namespace ReversiD.Tests.Screens.BattleTab
{
    // Practice battles: the player battle top (the stand-in's pvpbattle status and vsplayer replies) leads
    // to the practice top, whose buttons open the search and deck-select screens of each mode.
    public class PracticeTests
    {
        static BattleTabRun OpenPractice()
        {
            var run = new BattleTabRun("vsplayer");
            Assert.IsType<VsPlayerTopViewController>(run.Current);
            run.Tabs.Tap("practice_btn");
            Assert.IsType<PracticeBattleTopViewController>(run.Current);
            return run;
        }

        [Fact]
        public void QuickBattleOpensTheDeckSelectWithTheTrialDecks()
        {
            using (var run = OpenPractice())
            {
                run.Tabs.Tap("random_btn");
                run.Tabs.Until(() => run.ReadyScreen is SelectDeckQuickViewController && run.Tabs.Texts().Contains("デッキ01"), "the deck select");
                Assert.Equal("/api/deck/list", run.LastRequest);
                Assert.Equal("true", (string)run.Tabs.Sent("/api/deck/list")["with_trial_deck"]);
            }
        }

        [Fact]
        public void FriendBattleListsTheServersOpponents()
        {
            using (var run = OpenPractice())
            {
                run.Tabs.Tap("friend_btn");
                run.Tabs.Until(() => run.ReadyScreen is PvPOpponentListViewController && run.Tabs.Texts().Contains("Rival Rin"), "the opponents");
                Assert.Equal("/api/pvpbattle/friend", run.LastRequest);
                Assert.Contains("対戦相手一覧", run.Tabs.Texts());
            }
        }

        [Fact]
        public void DirectBattleAsksForThePlayerId()
        {
            using (var run = OpenPractice())
            {
                run.Tabs.Tap("playerId_btn");
                Assert.IsType<SearchFriendDirectViewController>(run.ReadyScreen);
                Assert.Contains("プレイヤーID入力", run.Tabs.Texts());
            }
        }

        // The near search asks the device for its location, which the stand-in never has: the game says so.
        [Fact]
        public void NearBattleSaysWhenTheLocationIsMissing()
        {
            using (var run = OpenPractice())
            {
                run.Tabs.Tap("near_btn");
                run.Tabs.Until(() => run.Tabs.Texts().Exists(t => t.StartsWith("位置情報を取得できませんでした")), "the location alert");
            }
        }
    }
}
