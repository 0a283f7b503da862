using System;
using BraleZo.ReversiD.Main.Controllers.Battle;
using BraleZo.ReversiD.Main.Controllers.PvPBattle;
using System.Linq;
using System.Reflection;
using BraleZo.ReversiD.Views;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Screens.BattleTab
{
    // Practice battles: the player battle top (the stand-in's pvpbattle status and vsplayer replies) leads
    // to the practice top, whose buttons open the search and deck-select screens of each mode.
    public class PracticeTests
    {
        static BattleTabRun OpenPractice()
        {
            var run = new BattleTabRun("VSPlayerButton");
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

        // Direct battle asks for a player id; the one the player types is searched and its player listed.
        [Fact]
        public void DirectBattleSearchesTheTypedPlayerId()
        {
            using (var run = OpenPractice())
            {
                run.Tabs.Tap("playerId_btn");
                Assert.IsType<SearchFriendDirectViewController>(run.ReadyScreen);
                Assert.Contains("プレイヤーID入力", run.Tabs.Texts());

                // The player taps the field and types on the device's keyboard, which then closes.
                var field = run.Tabs.Shown<InputUserIdView>().Single();
                run.Tabs.Tap(field);
                var keyboard = (TouchScreenKeyboard)typeof(InputTextView).GetField("mKeyboard", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(field);
                keyboard.text = "123456789012";
                keyboard.active = false;
                run.Tabs.Settle();
                run.Tabs.Tap("confirm_btn");
                Assert.Equal("123456789012", (string)run.Tabs.Sent("/api/pvpbattle/opponent")["user_uqid"]);
                Assert.IsType<PvPOpponentListViewController>(run.ReadyScreen);
                Assert.Contains("Far Fumi", run.Tabs.Texts());
            }
        }

        // With the device's location set, the near search sends it and lists the server's opponents near by.
        [Fact]
        public void NearBattleSendsTheLocationAndListsTheOpponents()
        {
            var before = Environment.GetEnvironmentVariable("UNITY_LOCATION");
            Environment.SetEnvironmentVariable("UNITY_LOCATION", "43.0621,141.3544");
            try
            {
                using (var run = OpenPractice())
                {
                    run.Tabs.Tap("near_btn");
                    run.Tabs.Until(() => run.ReadyScreen is PvPOpponentListViewController && run.Tabs.Texts().Contains("Near Nao"), "the opponents");
                    var sent = run.Tabs.Sent("/api/pvpbattle/nearsearch");
                    Assert.Equal(43.0621, sent["lat"].AsDouble, 4);
                    Assert.Equal(141.3544, sent["lon"].AsDouble, 4);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_LOCATION", before);
            }
        }

        // The near search asks the device for its location, which it has not unless set: the game says so.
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
