using System.Linq;
using System.Reflection;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Views;
using Xunit;

namespace ReversiD.Tests.BattleScreens.PvP
{
    public class PvPBattleTests
    {
        // The display objects under the view, shown yet or not.
        static System.Collections.Generic.IEnumerable<pumpkin.display.DisplayObject> All(pumpkin.display.DisplayObject shown)
        {
            yield return shown;
            var container = shown as pumpkin.display.DisplayObjectContainer;
            for (int i = 0; container != null && i < container.numChildren; i++)
            {
                foreach (var child in All(container.getChildAt(i)))
                {
                    yield return child;
                }
            }
        }

        // A PvP battle as the game enters one: the ready flow (Main/PvP's PvPReady, worked as its screens
        // work it) invites the rival on the match server stand-in, takes both decks from the game server
        // stand-in and enters the battle scene through BattleNavigationHelper. The battle's PvP state sends
        // the shuffled decks and the battle's start to the rival, whose device answers as the opponent's
        // game does. Its board (Data/BattleScreens/PvP, board "2") leaves the first mover one place; then
        // neither side can place and the battle ends on the HP.
        [Fact]
        public void PvPBattleFromTheReadyFlowToItsResult()
        {
            var ids = Enumerable.Range(1, 16).SelectMany(i => new[] { "c_p" + i, "c_r" + i }).ToArray();
            using (var run = new PvPBattleRun(ids))
            {
                var rival = run.Rival;
                var ready = run.InviteAsHost("2");
                // The rival answers the game's deck with its own.
                rival.Game(CommandType.DECK_NO, "{deck_no: 2}");

                run.Until(() => rival.Heard.ContainsKey(CommandType.STARTING), "the battle's start", 120);
                var preparing = rival.Heard[CommandType.PREPARING];
                // The host draws who moves first; a first player's turn that runs out places on its own.
                bool playerFirst = (string)preparing["initiative"] == "1";
                if (!playerFirst)
                {
                    // The rival's one place, with the first card of its hand as the host dealt it.
                    rival.Sync(run, CommandType.TURN_START_SYNC, "{}", GameStatus.PUT_PIECE);
                    rival.Sync(run, CommandType.PLACED_PIECE, "{\"col\":2,\"row\":2,\"pieceID\":\"" + (string)preparing["deck_guest"]["backstage"][0]["uid"] + "\"}", GameStatus.PRESENTATION);
                }
                run.Until(() => BattleState.CurrentState is BattleEndState, "the battle's end", 120);
                var clearView = typeof(BattleEndState).GetField("clearView", BindingFlags.NonPublic | BindingFlags.Instance);
                ResultView result = null;
                run.Until(() => (result = clearView.GetValue(BattleState.CurrentState) as ResultView) != null, "the result screen", 120);

                // One place on the board: the one who placed has all its HP left and wins on the share of
                // HP left. The rival's place cost the player one card's attack (10); the player's, the rival's.
                var game = run.Scene.Battle.GameMaster;
                Assert.Equal(playerFirst ? BattleResult.WIN : BattleResult.LOSE, game.Battle.Result);
                Assert.Equal(playerFirst ? 16 : 16 - 10, game.PlayersDeck.CurrentHP);
                Assert.Equal(playerFirst ? 800 - 10 : 800, game.OpponentsDeck.CurrentHP);
                // The result screen of a practice match, with the rival the ready flow found.
                Assert.IsType<PvPResultView>(result);
                Assert.DoesNotContain(run.Scene.Log, l => l.Contains("[Recovery] Serialize failed"));
                Assert.Equal("Rival", All(result).OfType<BraleZo.ReversiD.Main.Views.OpponentPreviewCell>().Single().Opponent.Username);

                // The game server stand-in: the battle started as the ready flow set it up, its result registered.
                var start = run.Scene.Sent("/api/pvpbattle/start");
                Assert.Equal("FL", (string)start["pvp_type"]);
                Assert.Equal(2, start["board_type_id"].AsInt);
                Assert.Equal(2, start["opponent_user_id"].AsInt);
                Assert.Equal(1, start["roomid"].AsInt);
                Assert.Equal(2, start["opponent_deck_no"].AsInt);
                // The rival's deck: 16 cards of attack 10 and HP 50.
                Assert.Equal(16 * 50, start["opponent_total_hp"].AsInt);
                Assert.Equal(16 * 10, start["opponent_total_attack"].AsInt);
                var regist = run.Scene.Sent("/api/pvpbattle/regist");
                Assert.Equal("pb-1", (string)regist["pvp_battle_no"]);
                Assert.Equal(playerFirst ? "win" : "lose", (string)regist["result"]);
                Assert.Equal(game.PlayersDeck.CurrentHP, regist["owner_hp_remain"].AsInt);
                Assert.Equal(game.OpponentsDeck.CurrentHP, regist["opponent_hp_remain"].AsInt);

                // The match server stand-in: the game's side of the match, in order, and the rival's deck and
                // the battle number that reached the rival.
                var game1 = run.Received().Where(m => m.StartsWith("1 ") && !m.EndsWith("GET_STATE") && !m.EndsWith("RETURN_STATE")).Distinct().ToList();
                Assert.Equal(new[] { "1 auth", "1 create", "1 game DECK_NO", "1 game PREPARING", "1 game STARTING" }
                    .Concat(playerFirst ? new[] { "1 game TURN_START_SYNC", "1 game I_TIME_OUT" } : new string[0])
                    .Concat(new[] { "1 leave" }), game1);
                Assert.Equal("pb-1", (string)rival.Heard[CommandType.STARTING]["battleNo"]);
                Assert.Equal("2", (string)preparing["boardId"]);
                Assert.Equal(16, preparing["deck_guest"]["backstage"].Count + preparing["deck_guest"]["rest"].Count);
                ready.Destroy();
            }
        }

        // A deck sent through the game's DeckSender from one member of a room on the match server stand-in
        // to the other: its serialized form in chunks of at most 500 characters, in index order, the last
        // one flagged.
        [Fact]
        public void DeckSenderSendsTheDeckInChunksToTheRoom()
        {
            InRoom((match, host) =>
            {
                var deck = Enumerable.Range(1, 100).Select(i => "card" + i).ToList();
                var serialized = ReversidUtils.Serialize(deck);
                bool sent = false;
                new DeckSender().Send(host, deck, () => sent = true, error => Assert.Fail(error));
                System.Func<System.Collections.Generic.List<SimpleJSON.JSONNode>> chunks = () =>
                    match.Messages.Where(m => m.MemId == "1" && m.Command == "DECK_NO").Select(m => m.Data["content"]).ToList();
                int count = (serialized.Length + 499) / 500;
                Assert.True(Server.GameServerRun.RunFramesUntil(() => sent && chunks().Count == count));

                Assert.True(count > 1);
                Assert.Equal(Enumerable.Range(0, count), chunks().Select(c => c["index"].AsInt));
                Assert.Equal(Enumerable.Range(0, count).Select(i => i == count - 1), chunks().Select(c => c["eof"].AsBool));
                Assert.Equal(serialized, string.Concat(chunks().Select(c => (string)c["data"])));
            });
        }

        // Game messages sent from the play connection two in one frame, each with a success callback (as a
        // battle's step sends while the heartbeat's ping is on its way): both of a pair have gone out before
        // the next frame, and each send's callback runs. A send may complete before its callback's wait has
        // started, so pairs follow one another, each a frame after the last.
        [Fact]
        public void TwoSendsInOneFrameEachCallTheirOwnSuccess()
        {
            InRoom((match, host) =>
            {
                for (int pair = 1; pair <= 8; pair++)
                {
                    bool first = false, second = false;
                    host.Game(CommandType.TURN_START_SYNC, () => first = true);
                    host.Game(CommandType.PLACED_PIECE, () => second = true);
                    Assert.True(System.Threading.SpinWait.SpinUntil(() => match.Messages.Count(m => m.MemId == "1" && m.Command == "PLACED_PIECE") == pair, 10000));
                    // The sends' completions, which come on the socket's worker thread as the messages go out.
                    System.Threading.Thread.Sleep(100);
                    // Within the heartbeat's 3 seconds, which each message puts off, so no ping's send comes between.
                    Assert.True(Server.GameServerRun.RunFramesUntil(() => first && second, 2), "pair " + pair);
                }
            });
        }

        // Host and guest, each with the game's play connection, in one room on the match server stand-in.
        static void InRoom(System.Action<Stubs.MatchServerStandIn, PvPPlayConnection> body)
        {
            UnityEngine.FrameLoop.Reset();
            var match = new Stubs.MatchServerStandIn(PvPBattleRun.MatchKey);
            match.Start();
            var host = new PvPPlayConnection("Play_UserId_1");
            var guest = new PvPPlayConnection("Play_UserId_2");
            try
            {
                host.Connect(match.Url, "s-host", 1);
                guest.Connect(match.Url, "s-guest", 2);
                Assert.True(Server.GameServerRun.RunFramesUntil(() => host.AuthSucceed && guest.AuthSucceed));
                host.CreateRoom("2", "FL", "2");
                Assert.True(Server.GameServerRun.RunFramesUntil(() => host.EnteredRoomAsHost));
                guest.EnterRoom(host.RoomId);
                Assert.True(Server.GameServerRun.RunFramesUntil(() => guest.EnteredRoomAsGuest));

                body(match, host);
            }
            finally
            {
                host.Destroy();
                guest.Destroy();
                match.Dispose();
            }
        }
    }
}
