using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BraleZo.ReversiD.Battles;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using pumpkin.text;
using ReversiD.Tests.Screens.Start;
using ReversiD.Tests.Server;
using SimpleJSON;
using TouchScript.Gestures;
using UnityEngine;

namespace ReversiD.Tests.BattleScreens
{
    // The game as it starts (StartRun: ApplicationMain behind its security check, the login screen tapped, the
    // download, the Main scene at its battle tab), on the game server stand-in with the replies of
    // Data/BattleScreens/<replies> (each folder laid over the one before), from which the battle screens are
    // entered. The game's log is kept.
    public sealed class BattleSceneRun : IDisposable
    {
        public readonly StartRun Start;
        public readonly GameServerRun Run;
        public readonly List<string> Log = new List<string>();

        // The battle's bundles beside those ServeAssets serves: its particles, board cells, the battle tab
        // home's views and background, and each card's piece and picture.
        static readonly string[] BattleBundles = {
            "battleparticle/battleparticle", "battleparticle/b_ps_deadly_2",
            "battlegameboard/specialcell", "battlegameboard/atlases", "ugui/battle_top", "battletop/battletop",
        };

        public static string[] Bundles(string[] cardIds)
        {
            return BattleBundles.Concat(cardIds.SelectMany(id => new[] { "chara/piece/" + id, "chara/512/" + id, "chara/boss/" + id })).ToArray();
        }

        public BattleSceneRun(string replies, params string[] cardIds) : this(new[] { replies }, cardIds, null)
        {
        }

        // The replies mended by prepare (given the run's replies folder) before the start.
        public BattleSceneRun(string[] replies, string[] cardIds, Action<string> prepare)
        {
            Application.logMessageReceived += OnLog;
            // The battle's static state that BattleMain's teardown clears (the states and their menu, the
            // piece atlases, the decks, the PvP session, the buffs, the bridge's data, the loaded
            // resources), left by a battle or a battle screen of an earlier run in this process; and the
            // boards that the game keeps for the process (fetched again on a new revision), an earlier
            // run's: the start fetches this run's.
            BattleState.Destroy();
            PieceAtlas.DestroyAtlases();
            DeckRegistry.Instance.Destroy();
            BraleZo.ReversiD.PvPs.PvP.Instance.Destroy();
            BraleZo.ReversiD.Skills.BuffRegistry.Destroy();
            BraleZo.ReversiD.Bridge.MainBattleBridge.ClearAll();
            BattleEmbededResourceLoader.ClearAll();
            ForgetBoards();

            Start = new StartRun(Path.Combine(AppContext.BaseDirectory, "Data", "BattleScreens", replies[0]));
            Run = Start.Run;
            foreach (var folder in replies.Skip(1).Select(r => Path.Combine(AppContext.BaseDirectory, "Data", "BattleScreens", r)))
            {
                Run.Lay(folder);
            }
            prepare?.Invoke(Run.Replies);
            Run.ServeAssets(Bundles(cardIds));
            ProcessObjects.ReviveTweenEngine();

            // Up to the Main scene's tabs, as a player meets it before a screen enters a battle: the battle tab's
            // home shown and the stage unlocked (a battle entered while the home loads broke off its loading).
            Start.RunToTheMainScene(() => MainScene.Instance.RootController != null && MainScene.Instance.RootController.Inited && !Screens.Tabs.TabsRun.Locked);
        }

        // The boards that the game keeps for the process (BattleBoardJSON): this run's and another run's are
        // other boards.
        static void ForgetBoards()
        {
            typeof(BattleBoardJSON).GetProperty("JSON").SetValue(null, null);
        }

        // The quest battle of Data/BattleScreens/quest.json or another (its area, the trial deck and the helper),
        // entered as the quest screen enters it: its deck select fetches the deck list (whose cards fill
        // the card cache, which leaving the Main scene saves under the user's folder, where the battle's
        // snapshots go), then BattleNavigationHelper takes the Main scene down and loads the battle scene.
        // Runs until the player's first turn waits for a place, or the battle ends.
        public void EnterQuestBattle(string file = "quest.json")
        {
            ListDecks();
            var quest = JSON.Parse(Data(file));
            var area = BattleAreaModel.Create(quest["area"]);
            var deck = new CardDeckModel(DeckType.TRIAL_DECK, quest["deck"], null);
            // The states of an earlier battle in this process are left behind: a state of this one.
            var earlier = BattleState.CurrentState;
            BattleNavigationHelper.MoveToQuestBattle(ImmutableBattleModel.Create(area, area[0], deck, new ImmutableBattleHelperModel(quest["helper"]), null));
            if (!RunUntil(() => BattleState.CurrentState != earlier && (BattleState.CurrentState is PlayersTurnState || BattleState.CurrentState is BattleEndState))) {
                throw new Exception("the battle did not start:\n" + Describe());
            }
        }

        // The deck list, as a battle's deck select fetches it.
        public void ListDecks()
        {
            bool listed = false;
            var deckList = new DeckListAPI(UserManager.Instance.Session);
            deckList.RegisterCallback((sender, decks) => listed = true, (sender, error) => { });
            deckList.Send(DeckType.NORMAL, false, true);
            if (!RunUntil(() => listed)) {
                throw new Exception("no deck list:\n" + Describe());
            }
        }

        // The CPU's deck names the battle's board (getboard.json's "cpu" in the replies): another one.
        public void UseBoard(string board)
        {
            var file = Path.Combine(Run.Replies, "api", "battle", "enemydeck.json");
            File.WriteAllText(file, File.ReadAllText(file).Replace("\"board_type_id\":\"cpu\"", "\"board_type_id\":\"" + board + "\""));
        }

        // Runs until the player's turn (a new one, after the turn given) takes input: the board, the backstage
        // pieces and the menu.
        public PlayersTurnState PlayersTurn(PlayersTurnState after = null)
        {
            PlayersTurnState turn = null;
            if (!RunUntil(() => (turn = BattleState.CurrentState as PlayersTurnState) != null && turn != after && turn.EnableInteraction)) {
                throw new Exception("no player's turn:\n" + Describe());
            }
            return turn;
        }

        // The player's place: the first backstage piece, by its touch area's tap, then a touch on the first
        // cell the player may take, where the battle's camera shows it.
        public static void Place(GameMaster game)
        {
            Select(GameObject.Find("Plane0"));
            Touch(game.PlayerPuttableCells.First());
        }

        // A tap on a backstage piece's touch area, then the frames until the board shows the cells where its card
        // may go: the combo worker (a thread) finds them, and until it has, the board takes no place.
        public static void Select(GameObject piece)
        {
            piece.GetComponent<TapGesture>().SetState(Gesture.GestureState.Ended);
            var updating = typeof(ComboablePresentation).GetField("isUpdatingCellColor", BindingFlags.NonPublic | BindingFlags.Static);
            if (!GameServerRun.RunFramesUntil(() => !(bool)updating.GetValue(null)))
            {
                throw new TimeoutException("the selected card's cells were not shown");
            }
        }

        // A touch on the cell where the battle's camera shows it, then its release: the turn's input handler
        // (PlayersTurnInteraction) casts the touch's ray and submits the cell that it hits.
        public static void Touch(ICell cell)
        {
            var point = Camera.main.WorldToScreenPoint(GameBoardView.Instance[cell.Col, cell.Row].transform.position);
            Input.SetTouches(new Touch { position = new Vector2(point.x, point.y), phase = TouchPhase.Began });
            FrameLoop.Run(1);
            Input.SetTouches(new Touch { position = new Vector2(point.x, point.y), phase = TouchPhase.Ended });
            FrameLoop.Run(1);
            Input.SetTouches();
        }

        // Gives the quest up on the player's turn: the menu's touch area over the enemy's UI, the menu's
        // give-up, and the give-up screen's button. The battle then ends and goes back to the Main scene.
        public void GiveUp()
        {
            PlayersTurn();
            GameObject.Find("menuHitArea").GetComponent<TapGesture>().SetState(Gesture.GestureState.Ended);
            Tap(Art<Btn>("giveup"));
            if (!RunUntil(() => BattleState.CurrentState is GiveupState)
                || !TapUntil(Art<MovieClip>("btn_giveup"), () => Battle.GameMaster.Battle.Result == BattleResult.GIVEUP)) {
                throw new Exception("not given up:\n" + Describe());
            }
        }

        // The art of that name and type shown on top.
        public T Art<T>(string name) where T : DisplayObject
        {
            T art = null;
            if (!RunUntil(() => (art = Shown().OfType<T>().LastOrDefault(o => o.name == name)) != null)) {
                throw new Exception("no " + name + " shown:\n" + Describe());
            }
            return art;
        }

        public BattleMain Battle
        {
            get { return UnityEngine.Object.FindObjectOfType<BattleMain>(); }
        }

        // What the battle's uniSWF stages show, in drawing order: the battle's, then the overlay's.
        public IEnumerable<DisplayObject> Shown()
        {
            return Tree(UniSWFUtils.StageRef).Concat(Overlay2DCamera.Stage == null ? Enumerable.Empty<DisplayObject>() : Tree(Overlay2DCamera.Stage));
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

        // A tap on the art where a player's goes: once its stage is not locked, StartRun.Tap.
        public static void Tap(DisplayObject art)
        {
            if (!GameServerRun.RunFramesUntil(() => art.stage == null || !ApplicationUtils.LockedStage(art.stage)))
            {
                throw new TimeoutException("the stage stayed locked");
            }
            StartRun.Tap(art);
        }

        // Taps the art, as a player taps again, until the screen has taken the tap (its show over).
        public bool TapUntil(DisplayObject art, Func<bool> taken)
        {
            return RunUntil(() => {
                Tap(art);
                return taken();
            }, 20);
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

        public bool RunUntil(Func<bool> done, double seconds = 120)
        {
            return Run.RunUntil(done, seconds);
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            Log.Add(type + ": " + condition + (type == LogType.Exception || type == LogType.Error ? "\n" + stackTrace : ""));
        }

        public void Dispose()
        {
            // The screen the battle went back to is the process's: cleared for later runs, as a battle's
            // entry clears it.
            BattleNavigationHelper.ResetBattleJustBefore();
            ForgetBoards();
            Application.logMessageReceived -= OnLog;
            Start.Dispose();
        }
    }
}
