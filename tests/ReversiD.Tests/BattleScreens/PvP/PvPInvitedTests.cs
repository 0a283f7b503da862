using System.IO;
using System.Linq;
using System.Reflection;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.Battle;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using ReversiD.Tests.Screens.Tabs;
using SimpleJSON;
using Xunit;

namespace ReversiD.Tests.BattleScreens.PvP
{
    public class PvPInvitedTests
    {
        // The art of that name on the layer, once it shows and the stage takes taps.
        static DisplayObject Shown(PvPBattleRun run, DisplayObjectContainer layer, string name)
        {
            DisplayObject art = null;
            run.Until(() => (art = BattleSceneRun.Tree(layer).LastOrDefault(o => o.name == name)) != null && !TabsRun.Locked, name);
            return art;
        }

        static JSONNode Reply(string name)
        {
            return JSON.Parse(BattleSceneRun.Data(Path.Combine("PvP", "api", "pvpbattle", name)))["data"];
        }

        // A deck of the game server's reply as the host's battle deals it and sends it (the battle's
        // MutableDeckModel, its backstage filled, ToJSON_simple).
        static JSONNode Dealt(string reply)
        {
            var data = Reply(reply);
            var deck = new CardDeckModel(DeckType.NORMAL, data, new CardBoxModel(data["card"].AsArray));
            var dealt = new MutableDeckModel(deck.No, deck.LeaderCardUqId, deck.ToList().Cast<ICard>().ToList());
            dealt.InitializeBackStage();
            return dealt.ToJSON_simple();
        }

        // The game on the battle tab's home, which signs in on the live server (the match server
        // stand-in's /live); the rival's device, the host, makes a room naming the game's user. The game
        // asks the game server for the host, enters the room and shows the invitation; the player accepts
        // it and takes the deck the deck screen shows; both deck numbers are exchanged and the battle
        // starts. The host sends what the host's battle sends (the dealt decks and who moves first, the
        // battle number, its turn's start and its place), each until the game has taken it in; the game
        // answers the host's state questions itself. The host's one place ends the battle (board "2"),
        // which the game loses on the HP and registers.
        [Fact]
        public void PvPBattleAsTheInvitedSideFromTheInvitationToItsResult()
        {
            var ids = Enumerable.Range(1, 16).SelectMany(i => new[] { "c_p" + i, "c_r" + i }).ToArray();
            using (var run = new PvPBattleRun(ids))
            {
                var rival = run.Rival;
                // The host that the game server names, on the match server stand-in.
                var opponent = Path.Combine(run.Scene.Run.Replies, "api", "pvpbattle", "opponent.json");
                File.WriteAllText(opponent, File.ReadAllText(opponent).Replace("ws://127.0.0.1/", run.Match.Url));
                // The host's player invites a moment after the home shows (an invitation that came with
                // the answer to the live sign-in, in the same frame, would not be heard).
                int frames = 0;
                run.Until(() => UnityEngine.Object.FindObjectOfType<BattleTopMenuView>() != null && !TabsRun.Locked
                    && run.Match.Messages.Any(m => m.MemId == "1" && m.Action == "auth") && ++frames > 60, "the home signed in on live");
                rival.Play.CreateRoom("1", "FL", "2");

                var yes = Shown(run, CameraHelper.AlertLayer, "yes_btn");
                Assert.Equal("Host", BattleSceneRun.Tree(CameraHelper.AlertLayer).OfType<OpponentPreviewCell>().Single().Opponent.Username);
                Assert.Equal("2", (string)run.Scene.Sent("/api/pvpbattle/opponent")["user_id"]);
                TabsRun.Press(yes);
                run.Until(() => run.Match.Messages.Any(m => m.MemId == "1" && m.Command == "ACCEPT_INVITE"), "the game's answer");
                // The host's player chooses its deck, as the game's deck screen waits for a tap: the game listens for the
                // host's deck once its answer has gone out.
                frames = 0;
                run.Until(() => ++frames > 30, "the host's deck choice");
                rival.Game(CommandType.DECK_NO, "{deck_no: 2}");
                TabsRun.Press(Shown(run, CameraHelper.Front2DStage, "ready_btn"));
                run.Until(() => rival.Heard.ContainsKey(CommandType.DECK_NO), "the game's deck");
                Assert.Equal(1, rival.Heard[CommandType.DECK_NO]["deck_no"].AsInt);
                Assert.Equal("1", (string)run.Scene.Sent("/api/pvpbattle/deck")["deck_no"]);
                Assert.Equal("2", (string)run.Scene.Sent("/api/pvpbattle/opponentdeck")["opponent_deck_no"]);

                var preparing = new JSONClass();
                preparing["initiative"] = "2";
                preparing["deck_host"] = Dealt("opponentdeck.json");
                preparing["deck_guest"] = Dealt("deck.json");
                preparing["stageAssetID"] = BattleInitialInfo.RandomStageAssetId();
                preparing["boardId"] = "2";
                rival.Sync(run, CommandType.PREPARING, preparing.ToString(), GameStatus.STARTING);
                var start = Reply("start.json");
                var starting = new JSONClass();
                starting["battleNo"] = start["pvp_battle_no"];
                starting["stampNode"] = start["stamp_set"].ToString();
                rival.Sync(run, CommandType.STARTING, starting.ToString(), GameStatus.TURN_START_SYNCING);
                rival.Sync(run, CommandType.TURN_START_SYNC, "{}", GameStatus.PUT_PIECE);
                rival.Sync(run, CommandType.PLACED_PIECE, "{\"col\":2,\"row\":2,\"pieceID\":\"" + (string)preparing["deck_host"]["backstage"][0]["uid"] + "\"}", GameStatus.PRESENTATION);

                run.Until(() => BattleState.CurrentState is BattleEndState, "the battle's end");
                var clearView = typeof(BattleEndState).GetField("clearView", BindingFlags.NonPublic | BindingFlags.Instance);
                ResultView result = null;
                run.Until(() => (result = clearView.GetValue(BattleState.CurrentState) as ResultView) != null, "the result screen");
                var game = run.Scene.Battle.GameMaster;
                Assert.Equal(BattleResult.LOSE, game.Battle.Result);
                Assert.Equal(16 - 10, game.PlayersDeck.CurrentHP);
                Assert.Equal(800, game.OpponentsDeck.CurrentHP);
                Assert.IsType<PvPResultView>(result);
                Assert.Equal("pb-1", (string)run.Scene.Sent("/api/pvpbattle/check")["pvp_battle_no"]);
                var regist = run.Scene.Sent("/api/pvpbattle/regist");
                Assert.Equal("pb-1", (string)regist["pvp_battle_no"]);
                Assert.Equal("lose", (string)regist["result"]);
                // The room's owner is the host.
                Assert.Equal(800, regist["owner_hp_remain"].AsInt);
                Assert.Equal(6, regist["opponent_hp_remain"].AsInt);

                var game1 = run.Received().Where(m => m.StartsWith("1 ") && !m.EndsWith("RETURN_STATE")).Distinct().ToList();
                Assert.Equal(new[] { "1 auth", "1 enter", "1 game ACCEPT_INVITE", "1 game DECK_NO", "1 leave" }, game1);
            }
        }
    }
}
