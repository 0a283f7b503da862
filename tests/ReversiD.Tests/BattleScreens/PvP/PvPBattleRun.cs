using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.PvP;
using BraleZo.ReversiD.Services;
using SimpleJSON;
using Stubs;

namespace ReversiD.Tests.BattleScreens.PvP
{
    // A PvP battle's run: the game started to the Main scene (BattleSceneRun, on the quest's replies with
    // the PvP ones, Data/BattleScreens/PvP, laid over them, whose session names the match server stand-in as
    // the live server), the match server stand-in, and the rival's device on it.
    public sealed class PvPBattleRun : IDisposable
    {
        // The key that the game's PvPConnection encrypts its messages in.
        public const string MatchKey = "YOUR_16CHAR_KEY!";

        public readonly BattleSceneRun Scene;
        public readonly MatchServerStandIn Match;
        public readonly RivalDevice Rival;
        private readonly BraleZo.ReversiD.Common.GameMode mGameMode;

        // The replies given (folders of Data/BattleScreens) are laid over the PvP ones.
        public PvPBattleRun(string[] cardIds, params string[] replies)
        {
            Match = new MatchServerStandIn(MatchKey);
            Match.Start();
            // The checks that screens register for the ready flow while they are shown (a deck selection's
            // "not now"), left by an earlier run's screens that the engine's reset took down unclosed.
            ((List<Func<bool>>)typeof(BraleZo.ReversiD.Main.Helpers.PvPReadyHelper).GetField("mConnectableFuncs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
            // The session's live server: the match server stand-in's lobby.
            Scene = new BattleSceneRun(new[] { "Quest", "PvP" }.Concat(replies).ToArray(), cardIds, folder => {
                var session = Path.Combine(folder, "api", "auth", "uuid.json");
                File.WriteAllText(session, File.ReadAllText(session).Replace("ws://127.0.0.1/live", Match.Url + "live"));
            });
            mGameMode = BraleZo.ReversiD.Common.ApplicationSettings.GameMode;
            Rival = new RivalDevice(Match.Url);
            Until(() => Rival.Play.AuthSucceed, "the rival's sign-in on the match server");
        }

        // Runs frames until done holds, the rival's device listening on.
        public void Until(Func<bool> done, string what, double seconds = 120)
        {
            if (!Scene.RunUntil(() => { if (Rival != null) Rival.Listen(); return done(); }, seconds))
            {
                throw new TimeoutException("no " + what + ":\n" + Describe());
            }
        }

        // The battle entered as the host, as the game enters one on the board: the deck screen lists the decks (their
        // cards fill the card cache, whose save as the Main scene is left makes the user's folder for the battle's
        // snapshots) and hands the chosen deck, the ready flow (Main/PvP's PvPReady, worked as its screens work it)
        // invites the rival, and the navigation controller enters the battle. The rival enters the room the game
        // made and accepts; runs until the game has sent its deck and the rival's player has taken a moment to choose
        // its own, which the rival is to answer with.
        public PvPReady InviteAsHost(string board)
        {
            Scene.ListDecks();
            var ready = new PvPReady();
            ready.ConfirmDeckEvent += (sender, e) => ready.SetOwnDeck(new CardDeckModel(DeckType.NORMAL, 1, null));
            ready.ReadyCompleteEvent += (sender, args) => BattleNavigationHelper.MoveToPvPBattle(
                args.Play, args.ReadyType, args.OwnDeck, args.OpponentDeck, args.Opponent, args.IsHost,
                args.BoardId, args.MatchingTimeSeconds, new PvPReadyInfoModel());
            var opponent = new ImmutablePvPBattleOpponentModel(JSON.Parse(
                "{\"user_id\":\"2\",\"user_name\":\"Rival\",\"realtime\":true,\"play_server\":\"" + Match.Url + "\"}"));
            if (!ready.Invite(opponent, PvPReadyType.FL, board))
            {
                throw new Exception("no invitation:\n" + Describe());
            }
            Until(() => Match.Messages.Any(m => m.Action == "create"), "the room");
            Rival.Play.EnterRoom("1");
            Until(() => Rival.Play.EnteredRoomAsGuest, "the rival in the room");
            // The rival's player takes a moment to accept, as the game's invitation alert waits for a tap.
            int frames = 0;
            Until(() => ++frames > 10, "the rival's answer");
            Rival.Game(CommandType.ACCEPT_INVITE, "{accept: true}");
            Until(() => Rival.Heard.ContainsKey(CommandType.DECK_NO), "the game's deck");
            // The rival's player chooses its deck, as the game's deck screen waits for a tap: the game listens for the
            // rival's deck once its own has gone out.
            frames = 0;
            Until(() => ++frames > 30, "the rival's deck choice");
            return ready;
        }

        // The messages the match server stand-in received, as "memid action[ cmd]".
        public List<string> Received()
        {
            return Match.Messages.Where(m => m.Action != "ping").Select(m => m.MemId + " " + m.Action + (m.Command != null ? " " + m.Command : "")).ToList();
        }

        public string Describe()
        {
            return "state: " + BraleZo.ReversiD.Battles.Models.BattleState.CurrentState + "\n" + Scene.Describe() + "\n--- match server:\n" + string.Join("\n", Received());
        }

        public void Dispose()
        {
            // The battle's mode, which the game sets back on leaving the result screen (not tapped here).
            BraleZo.ReversiD.Common.ApplicationSettings.GameMode = mGameMode;
            BraleZo.ReversiD.PvPs.PvP.Instance.Destroy();
            if (Rival != null)
            {
                Rival.Play.Destroy();
            }
            Match.Dispose();
            Scene.Dispose();
        }
    }

    // The rival's device: the game's own play connection, which answers the host's state questions
    // (GET_STATE) by itself, taking on each state that the opponent's PvP sequence takes on when the
    // host's messages come (Opponent_Online's Accept* steps): a one-shot listener a command, listened to
    // again the frame after it was heard.
    public sealed class RivalDevice
    {
        public readonly PvPPlayConnection Play = new PvPPlayConnection("Play_UserId_2");
        public readonly ConcurrentDictionary<CommandType, JSONNode> Heard = new ConcurrentDictionary<CommandType, JSONNode>();
        private readonly HashSet<CommandType> mListening = new HashSet<CommandType>();

        private static readonly Dictionary<CommandType, GameStatus> Follows = new Dictionary<CommandType, GameStatus> {
            { CommandType.PREPARING, GameStatus.STARTING },
            { CommandType.STARTING, GameStatus.TURN_START_SYNCING },
            { CommandType.TURN_START_SYNC, GameStatus.PUT_PIECE },
            { CommandType.PLACED_PIECE, GameStatus.PRESENTATION },
            { CommandType.I_TIME_OUT, GameStatus.PRESENTATION },
            { CommandType.DECK_NO, GameStatus.NONE },
        };

        public RivalDevice(string server)
        {
            Play.Connect(server, "s-rival", 2);
        }

        // Called each frame: listens again to each command heard since.
        public void Listen()
        {
            if (!Play.IsAlive)
            {
                return;
            }
            foreach (var follow in Follows)
            {
                bool listen;
                lock (mListening)
                {
                    listen = mListening.Add(follow.Key);
                }
                if (listen)
                {
                    var cmd = follow.Key;
                    Play.ListenOneShoot(cmd, json => {
                        Heard[cmd] = json;
                        if (follow.Value != GameStatus.NONE)
                        {
                            Play.SetGameStatus(follow.Value);
                        }
                        lock (mListening)
                        {
                            mListening.Remove(cmd);
                        }
                    });
                }
            }
        }

        public void Game(CommandType cmd, string content)
        {
            Play.Game(cmd, JSON.Parse(content) as JSONClass);
        }

        // As the opponent's PvP sequence tells its state (Opponent_Online.SyncGameState): the command,
        // then, 30 frames on, the host's state asked for (GET_STATE), again until the host has taken it in.
        public void Sync(PvPBattleRun run, CommandType cmd, string content, GameStatus next)
        {
            string state = null;
            run.Until(() => {
                if (state == next.ToString())
                {
                    return true;
                }
                Game(cmd, content);
                int frames = 0;
                run.Until(() => ++frames > 30, "the host's time to take " + cmd + " in");
                state = null;
                bool answered = false;
                Play.PingPong(CommandType.GET_STATE, CommandType.RETURN_STATE, json => { state = json["state"].Value; answered = true; }, error => answered = true, () => answered = true);
                run.Until(() => answered, "the host's state");
                return state == next.ToString();
            }, "the host's " + next);
        }
    }
}
