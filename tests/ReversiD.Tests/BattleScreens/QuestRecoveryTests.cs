using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Views;
using pumpkin.display;
using ReversiD.Tests.Screens.Tabs;
using ReversiD.Tests.Server;
using SimpleJSON;
using TouchScript.Gestures;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.BattleScreens
{
    // A quest battle left mid-way (the process ended) and the game started again on the same device: the
    // battle is offered from its snapshot and resumed. Its board (Data/BattleScreens/Quest, board
    // "recovery") leaves the player two places and the CPU one: the player takes one, the CPU its own,
    // and the battle is left there; resumed, the player takes the other, and neither side can place again.
    public class QuestRecoveryTests
    {
        [Fact]
        public void AQuestLeftMidWayIsResumedOnTheNextStartAndPlayedToItsEnd()
        {
            GameServerRun.Device = Path.Combine(Path.GetTempPath(), "reversid-device-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var run = new BattleSceneRun("Quest", QuestBattleTests.Cards()))
                {
                    run.UseBoard("recovery");
                    run.EnterQuestBattle();
                    run.PlayersTurn();
                    var game = run.Battle.GameMaster;
                    BattleSceneRun.Place(game);
                    Assert.True(run.RunUntil(() => game.Board.FilledCells.Count() == 6 + 2), run.Describe());
                    run.PlayersTurn();
                    // The CPU's place left the battle's snapshot at the player's next turn, under the user's folder.
                    Assert.True(run.RunUntil(() => Snapshot() != null && Snapshot()["StartAt"].AsInt == (int)State.PLAYERS_TURN), run.Describe());
                    Assert.Equal((int)RecoveryState.NORMAL_RECOVERING, Snapshot()["RecoveryState"].AsInt);
                    Assert.DoesNotContain(run.Log, l => l.Contains("[Recovery] Serialize failed"));
                }

                // The game started again on the same device: the battle tab, whose first task polls the battle
                // status (BattleTopViewController), finds the quest unfinished and resumes it.
                using (var tabs = OpenBattleTab())
                {
                    // The battle scene asks whether to resume; the player says yes.
                    AlertButton yes = null;
                    Assert.True(GameServerRun.RunFramesUntil(() => (yes = Shown<AlertButton>().FirstOrDefault(b => b.LabelName == AlertDefinition.EnumToLabel(AlertDefinition.Label.YES))) != null), tabs.Start.Describe());
                    Assert.Contains(AlertDefinition.EnumToMessage(AlertDefinition.Message.RECOVERY_QUEST), BattleSceneRun.Texts(Overlay2DCamera.Stage));
                    BattleSceneRun.Tap(yes);

                    // The battle goes on from its snapshot, at the player's turn: the two pieces placed before and
                    // the HP that each place took (the player's 10, the CPU's 8) on the board and the HP bars.
                    PlayersTurnState turn = null;
                    Assert.True(GameServerRun.RunFramesUntil(() => (turn = BattleState.CurrentState as PlayersTurnState) != null && turn.EnableInteraction), tabs.Start.Describe());
                    var game = UnityEngine.Object.FindObjectOfType<BraleZo.ReversiD.Battles.BattleMain>().GameMaster;
                    Assert.Equal(6 + 2, GameBoardView.Instance.AllCells.Count(c => c.HasPiece));
                    Assert.Equal(850 - 8, PlayerUI.Instance.Hpbar.Current);
                    Assert.Equal(800 - 10, EnemyUI.Instance.Hpbar.Current);
                    Assert.Single(game.PlayerPuttableCells);
                    BattleSceneRun.Place(game);

                    // Neither side can place again: the battle ends, and its result reaches the server.
                    Assert.True(GameServerRun.RunFramesUntil(() => tabs.Start.Run.Server.Requests.Any(r => r.Path == "/api/battle/regist")), tabs.Start.Describe());
                    var progress = tabs.Sent("/api/battle/progress");
                    Assert.Equal("b-1", (string)progress["battle_no"]);
                    Assert.Equal("clear", (string)progress["result"]);
                    Assert.Equal("780", (string)progress["enemy_hp_remain"]);
                    Assert.Equal("clear", (string)tabs.Sent("/api/battle/regist")["result"]);
                }
            }
            finally
            {
                try { Directory.Delete(GameServerRun.Device, true); } catch (IOException) { }
                GameServerRun.Device = null;
            }
        }

        // The game started again, into its battle tab: the start on the card box tab (TabsRun, with the battle
        // tab's replies and the battle's), then the battle tab's button, as a player opens it.
        static TabsRun OpenBattleTab()
        {
            var tabs = new TabsRun(TabContent.CARD_BOX, "BattleTab", "Recovery");
            tabs.Start.Run.ServeAssets(BattleSceneRun.Bundles(QuestBattleTests.Cards()));
            var tab = tabs.Shown<TabButton>().Single(b => b.TabContent == TabContent.PVP_BATTLE);
            TabsRun.Press(BattleSceneRun.Tree(tab).First(o => o.name == "base_mc"));
            return tabs;
        }

        // The art of that type on the battle's overlay (its dialogs).
        static List<T> Shown<T>() where T : DisplayObject
        {
            return Overlay2DCamera.Stage == null ? new List<T>() : BattleSceneRun.Tree(Overlay2DCamera.Stage).OfType<T>().ToList();
        }

        // The quest's snapshot on the device, as the game reads it.
        static JSONNode Snapshot()
        {
            var saved = BattleSnapShoot.Load_Snapshoot(GameMode.QUEST);
            return saved == null ? null : JSON.Parse(saved);
        }
    }
}
