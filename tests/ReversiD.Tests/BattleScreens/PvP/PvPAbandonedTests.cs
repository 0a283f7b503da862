using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Views;
using ReversiD.Tests.Screens.BattleTab;
using ReversiD.Tests.Screens.Tabs;
using ReversiD.Tests.Server;
using Xunit;

namespace ReversiD.Tests.BattleScreens.PvP
{
    public class PvPAbandonedTests
    {
        // A PvP battle left mid-way (the process ended after the first place) and the game started again on the
        // same device. Its board (Data/BattleScreens/PvPAbandoned, board "3") leaves each side one place, whoever
        // moves first. On the new start the battle tab's home polls the battle status: the user's data names the
        // PvP battle (Data/Screens/PvPAbandoned), the server finds no penalty and no player left on it, and the
        // game settles it from its PvP snapshot with the AI, registers the result and offers to show it.
        // The player's cards deal 23 (attack 13, damage skill 10; 16 x 30 HP), the rival's 11 and heal 6 (16 x 25 HP).
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AnAbandonedPvPBattleIsSettledByTheAIFromTheHomesCheck(bool playerFirst)
        {
            GameServerRun.Device = Path.Combine(Path.GetTempPath(), "reversid-device-" + Guid.NewGuid().ToString("N"));
            try
            {
                var ids = Enumerable.Range(1, 16).SelectMany(i => new[] { "c_p" + i, "c_r" + i }).ToArray();
                using (var run = new PvPBattleRun(ids, "PvPAbandoned"))
                {
                    // The battle entered as the host, on board "3".
                    var rival = run.Rival;
                    var ready = run.InviteAsHost("3");
                    // The host's draw of who moves first (Random.value >= .5): the engine's generator, seeded before
                    // each frame with a seed whose first draws all fall on the side asked for.
                    int seed = Enumerable.Range(0, 100000).First(i => {
                        UnityEngine.Random.InitState(i);
                        return Enumerable.Range(0, 8).All(j => UnityEngine.Random.value >= .5f == playerFirst);
                    });
                    rival.Game(CommandType.DECK_NO, "{deck_no: 2}");
                    run.Until(() => { UnityEngine.Random.InitState(seed); return rival.Heard.ContainsKey(CommandType.STARTING); }, "the battle's start");

                    // The first place: the player's by a tap on the cell, or the rival's on its one cell.
                    var game = run.Scene.Battle.GameMaster;
                    Assert.Equal(playerFirst, game.HasPlayerInitiative);
                    if (playerFirst)
                    {
                        run.Scene.PlayersTurn();
                        BattleSceneRun.Place(game);
                    }
                    else
                    {
                        var cell = game.OpponentPuttableCells.Single();
                        var card = (string)rival.Heard[CommandType.PREPARING]["deck_guest"]["backstage"][0]["uid"];
                        rival.Sync(run, CommandType.TURN_START_SYNC, "{}", GameStatus.PUT_PIECE);
                        rival.Sync(run, CommandType.PLACED_PIECE, "{\"col\":" + cell.Col + ",\"row\":" + cell.Row + ",\"pieceID\":\"" + card + "\"}", GameStatus.PRESENTATION);
                    }
                    // The place's PvP snapshot, under the user's folder, as the game reads it: the board with its five pieces.
                    BattleSnapShoot snapshot = null;
                    run.Until(() => (snapshot = Snapshot()) != null && snapshot.GameMaster.Board.FilledCells.Count() == 4 + 1, "the snapshot");
                    Assert.Equal("pb-1", snapshot.GameMaster.Battle.BattleNO);
                    Assert.DoesNotContain(run.Scene.Log, l => l.Contains("[Recovery] Serialize failed"));
                    ready.Destroy();
                }

                // The game started again on the same device, at the battle tab's home as the login leaves it. Its
                // check asks for the penalty, then the battle's status (no player left), and the AI plays the rest
                // (the other side's one place), as the live rules play it: the player's place cost the rival 23, the
                // rival's cost the player 11 and healed the rival 6 (nothing at full HP, moving first), and the
                // player, with the greater share of HP left, wins.
                using (var home = new BattleTabRun(null, "PvPAbandoned"))
                {
                    var tabs = home.Tabs;
                    var view = AlertDefinition.EnumToLabel(AlertDefinition.Label.VIEW_RESULT);
                    tabs.Until(() => tabs.Shown<AlertButton>().Any(b => b.LabelName == view), "the AI's result alert");
                    Assert.Contains(AlertDefinition.EnumToMessage(AlertDefinition.Message.PVP_PENALTY_COMPLETE), tabs.Texts());
                    Assert.Equal("pb-1", (string)tabs.Sent("/api/pvpbattle/check")["pvp_battle_no"]);
                    var regist = tabs.Sent("/api/pvpbattle/regist");
                    Assert.Equal("pb-1", (string)regist["pvp_battle_no"]);
                    Assert.Equal("win", (string)regist["result"]);
                    Assert.Equal(480 - 11, regist["owner_hp_remain"].AsInt);
                    Assert.Equal(400 - 23 + (playerFirst ? 6 : 0), regist["opponent_hp_remain"].AsInt);

                    // The player asks to see the result: the battle scene shows the settled battle (the AI's place on
                    // its board) and fades its result screen in, with the rival of the snapshot.
                    tabs.Start.Run.ServeAssets(BattleSceneRun.Bundles(ids));
                    TabsRun.Press(tabs.Shown<AlertButton>().Last(b => b.LabelName == view));
                    var clearView = typeof(BattleEndState).GetField("clearView", BindingFlags.NonPublic | BindingFlags.Instance);
                    ResultView result = null;
                    tabs.Until(() => BattleState.CurrentState is BattleEndState && (result = clearView.GetValue(BattleState.CurrentState) as ResultView) != null, "the result screen");
                    var settled = UnityEngine.Object.FindObjectOfType<BraleZo.ReversiD.Battles.BattleMain>().GameMaster;
                    Assert.Equal(BattleResult.WIN, settled.Battle.Result);
                    Assert.Equal(4 + 2, settled.Board.FilledCells.Count());
                    Assert.IsType<PvPResultView>(result);
                    tabs.Until(() => result.visible && result.alpha == 1, "the result screen shown");
                    Assert.Equal("Rival", BattleSceneRun.Tree(result).OfType<OpponentPreviewCell>().Single().Opponent.Username);
                    // Shown, the battle is no longer offered: its snapshot is gone.
                    tabs.Until(() => !BattleSnapShoot.IsExistsPvPSnapshoot, "the snapshot's removal");
                }
            }
            finally
            {
                try { Directory.Delete(GameServerRun.Device, true); } catch (IOException) { }
                GameServerRun.Device = null;
                UnityEngine.Random.InitState(Environment.TickCount);
            }
        }

        // The PvP snapshot on the device, as the game reads it (none while the game writes it).
        static BattleSnapShoot Snapshot()
        {
            try
            {
                return BattleSnapShoot.DeserializeSnapshoot(BattleSnapShoot.Load_Snapshoot(GameMode.PVP));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
