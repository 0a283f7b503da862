using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BraleZo.ReversiD.Battles;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using ReversiD.Tests.Server;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ReversiD.Tests.BattleScreens
{
    // The game on the game server stand-in (replies in Data/BattleScreens/<replies>), with the scenes the
    // start registers: ApplicationMain runs its start (which ends at the device check, refused by its
    // stand-in), the player logs in as the login screen does (static data, a session, the user's data),
    // and the Main scene opens, from which the battle screens are entered. The game's log is kept.
    public sealed class BattleSceneRun : IDisposable
    {
        public readonly GameServerRun Run;
        public readonly List<string> Log = new List<string>();

        // The battle's bundles beside those ServeAssets serves: its particles, board cells and top view,
        // and each card's piece and picture.
        static readonly string[] BattleBundles = {
            "battleparticle/battleparticle", "battleparticle/skillparticlemapper", "battleparticle/b_ps_deadly_2",
            "battlegameboard/specialcell", "battlegameboard/atlases", "ugui/battle_top",
        };

        public BattleSceneRun(string replies, params string[] cardIds)
        {
            Run = new GameServerRun(Path.Combine("..", "BattleScreens", replies));
            Run.ServeAssets(BattleBundles.Concat(cardIds.SelectMany(id => new[] { "chara/piece/" + id, "chara/512/" + id, "chara/boss/" + id })).ToArray());
            Application.logMessageReceived += OnLog;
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
            if (!Run.RunUntil(() => loggedIn)) {
                throw new Exception("login failed:\n" + string.Join("\n", Log));
            }

            // The assets and sounds, as ApplicationMain sets them up once its checks have passed.
            Run.SetupAssets();

            SceneManager.LoadScene("Main");
            if (!Run.RunUntil(() => MainScene.Instance != null)) {
                throw new Exception("no main scene:\n" + string.Join("\n", Log));
            }
        }

        // The quest battle of Data/BattleScreens/quest.json (its area, the trial deck and the helper),
        // entered as the quest screen enters it: BattleNavigationHelper takes the Main scene down and
        // loads the battle scene. Runs until the player's first turn waits for a place, or the battle ends.
        public void EnterQuestBattle()
        {
            var quest = JSON.Parse(Data("quest.json"));
            var area = BattleAreaModel.Create(quest["area"]);
            var deck = new CardDeckModel(DeckType.TRIAL_DECK, quest["deck"], null);
            BattleNavigationHelper.MoveToQuestBattle(ImmutableBattleModel.Create(area, area[0], deck, new ImmutableBattleHelperModel(quest["helper"]), null));
            if (!RunUntil(() => BattleState.CurrentState is PlayersTurnState || BattleState.CurrentState is BattleEndState)) {
                throw new Exception("the battle did not start:\n" + Describe());
            }
        }

        public BattleMain Battle
        {
            get { return UnityEngine.Object.FindObjectOfType<BattleMain>(); }
        }

        // What the battle's uniSWF stage shows, in drawing order.
        public IEnumerable<DisplayObject> Shown()
        {
            return Tree(UniSWFUtils.StageRef);
        }

        public static IEnumerable<DisplayObject> Tree(DisplayObject shown)
        {
            yield return shown;
            var container = shown as DisplayObjectContainer;
            if (container != null && shown.visible) {
                for (int i = 0; i < container.numChildren; i++) {
                    foreach (var child in Tree(container.getChildAt(i))) {
                        yield return child;
                    }
                }
            }
        }

        // The texts shown under the display object.
        public static List<string> Texts(DisplayObject shown)
        {
            return Tree(shown).OfType<TextField>().Select(t => t.text).ToList();
        }

        // A tap on the art: the press that its listeners hear, then frames.
        public void Tap(DisplayObject art)
        {
            art.dispatchEvent(new MouseEvent(MouseEvent.MOUSE_DOWN));
            FrameLoop.Run(2);
        }

        // The data the game sent in its last request to the path.
        public JSONNode Sent(string path)
        {
            var request = Run.Server.Requests.LastOrDefault(r => r.Path == path);
            return request == null ? null : JSON.Parse(request.Data)["data"];
        }

        // What went wrong, for a failed check: the requests the stand-in received and the log's end.
        public string Describe()
        {
            return string.Join("\n", Run.Server.Requests.Select(r => r.Path)) + "\n" + string.Join("\n", Log.Skip(Math.Max(0, Log.Count - 40)));
        }

        public static string Data(string name)
        {
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "BattleScreens", name));
        }

        public bool RunUntil(Func<bool> done, double seconds = 60)
        {
            return Run.RunUntil(done, seconds);
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            Log.Add(type + ": " + condition + (type == LogType.Exception || type == LogType.Error ? "\n" + stackTrace : ""));
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Run.Dispose();
        }
    }
}
