using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;
using ReversiD.Tests.Server;
using SimpleJSON;
using Stubs;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ReversiD.Tests.BattleScreens.PvP
{
    // A PvP battle's run: the game on the game server stand-in (replies in Data/BattleScreens/PvP) and the
    // match server stand-in, logged in as the login screen does and on the Main scene, from which the PvP
    // ready flow enters the battle; and the rival's device, the game's own play connection on the match
    // stand-in, answering as the opponent's game does.
    public sealed class PvPBattleRun : IDisposable
    {
        // The key that the game's PvPConnection encrypts its messages in.
        public const string MatchKey = "YOUR_16CHAR_KEY!";

        public readonly GameServerRun Run;
        public readonly MatchServerStandIn Match;
        public readonly List<string> Log = new List<string>();

        // The battle's bundles beside those ServeAssets serves: its particles, board cells and top view,
        // and each card's piece and picture.
        static readonly string[] BattleBundles = {
            "battleparticle/battleparticle", "battleparticle/skillparticlemapper", "battleparticle/b_ps_deadly_2",
            "battlegameboard/specialcell", "battlegameboard/atlases", "ugui/battle_top",
        };

        public PvPBattleRun(params string[] cardIds)
        {
            Run = new GameServerRun(Path.Combine("..", "BattleScreens", "PvP"));
            Match = new MatchServerStandIn(MatchKey);
            Match.Start();
            Run.ServeAssets(BattleBundles.Concat(cardIds.SelectMany(id => new[] { "chara/piece/" + id, "chara/512/" + id })).ToArray());
            Application.logMessageReceived += OnLog;
            if (Environment.GetEnvironmentVariable("F2_LOG") != null) AppDomain.CurrentDomain.FirstChanceException += (o, ev) => { if (!(ev.Exception is IOException || ev.Exception is OperationCanceledException || ev.Exception is System.Net.Sockets.SocketException || ev.Exception is System.Net.WebSockets.WebSocketException)) File.AppendAllText(Environment.GetEnvironmentVariable("F2_LOG"), "=== FIRST " + ev.Exception.GetType().Name + ": " + ev.Exception.Message + "\n" + new System.Diagnostics.StackTrace(1, true) + "\n"); };
            Start.Scenes.Register();

            SceneManager.LoadScene(Start.Scenes.FIRST);
            FrameLoop.Run(120);

            bool loggedIn = false;
            var staticData = new GetStaticDataAPI();
            staticData.RegisterCallback((sender, node) => StaticData.Instance.RegisterStaticData(node), (sender, error) => { });
            staticData.Send();
            var uuid = new UuidAPI();
            uuid.RegisterCallback((sender, session) => {
                UserManager.Instance.InitWithSession(session);
                UserManager.Instance.RetrieveUserData(error => loggedIn = error == null);
            }, (sender, error) => { });
            uuid.Send("1", "linkage-1", null);
            Until(() => loggedIn, "the login");

            Run.SetupAssets();
            SceneManager.LoadScene("Main");
            Until(() => MainScene.Instance != null, "the main scene");
        }

        public void Until(Func<bool> done, string what, double seconds = 60)
        {
            if (Environment.GetEnvironmentVariable("F2_LOG") != null) File.AppendAllText(Environment.GetEnvironmentVariable("F2_LOG"), DateTime.Now.ToString("HH:mm:ss.fff ") + "UNTIL " + what + "\n");
            if (!Run.RunUntil(done, seconds))
            {
                if (Environment.GetEnvironmentVariable("F2_LOG") != null) File.AppendAllText(Environment.GetEnvironmentVariable("F2_LOG"), "TIMEOUT\n" + Describe());
                throw new TimeoutException("no " + what + ":\n" + Describe());
            }
        }

        public string Describe()
        {
            return string.Join("\n", Log)
                + "\n--- game server:\n" + string.Join("\n", Run.Server.Requests)
                + "\n--- match server:\n" + string.Join("\n", Match.Messages);
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            Log.Add(type + ": " + condition + (type == LogType.Exception || type == LogType.Error ? "\n" + stackTrace : ""));
            if (Environment.GetEnvironmentVariable("F2_LOG") != null) File.AppendAllText(Environment.GetEnvironmentVariable("F2_LOG"), DateTime.Now.ToString("HH:mm:ss.fff ") + Log[Log.Count - 1] + "\n");
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            BraleZo.ReversiD.PvPs.PvP.Instance.Destroy();
            Match.Dispose();
            Run.Dispose();
        }
    }

    // The rival's device: the game's own play connection, which answers the game's state questions
    // (GET_STATE) by itself, and takes on each state that the opponent's PvP sequence takes on when the
    // host's messages come (Opponent_Online's Accept* steps): a one-shot listener a command, listened to
    // again the frame after it was heard.
    public sealed class RivalDevice
    {
        public readonly PvPPlayConnection Play = new PvPPlayConnection("Play_UserId_2");
        public readonly System.Collections.Concurrent.ConcurrentDictionary<CommandType, JSONNode> Heard = new System.Collections.Concurrent.ConcurrentDictionary<CommandType, JSONNode>();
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
            if (!Play.AuthSucceed && Play.RoomId == null)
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
    }
}
