using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using ReversiD.Tests.Server;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ReversiD.Tests.Screens.Start
{
    // The game's start on the game server stand-in (replies in Data/Screens/<name>). The first scene's
    // ApplicationMain runs as the start runs it (Start/Scenes.cs), as Unity's editor runs it, and stops at
    // the security check, whose device checks always refuse here. The run then goes on behind the check
    // with ApplicationMain's own next step, RegisterNotification (the call the check guards): the push
    // token, static data, the storage check, the asset bundles and sounds, the login screen. The test taps
    // the screens as a player does; after the login the game downloads the bundles (the download screen)
    // and loads the Main scene, whose MainScene opens the main tabs.
    public sealed class StartRun : IDisposable
    {
        // The host runs the game as Unity's editor does (as Start/ does), on a platform that the ad SDK knows.
        private const string Platform = "OSXEditor";

        public readonly GameServerRun Run;
        private readonly string mPlatformBefore = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
        private readonly List<string> mErrors = new List<string>();
        private bool mBehindTheCheck;

        public StartRun(string replies, string firstScene = global::Start.Scenes.FIRST)
        {
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", Platform);
            Application.logMessageReceived += OnLog;
            Run = new GameServerRun(System.IO.Path.Combine("..", "Screens", replies));
            AddBlankSounds(Run.Replies);
            Run.ServeAssets("tips/tips", "ugui/battle_top", "battletop/battletop");
            ProcessObjects.ReviveUIButtons();
            global::Start.Scenes.Register();
            SceneManager.LoadScene(firstScene);
        }

        // The tab bar controller once MainScene has opened it.
        public MainTabBarController TabBar
        {
            get {
                var root = MainScene.Instance != null ? MainScene.Instance.RootController : null;
                return root != null ? root.TabBarController : null;
            }
        }

        // ApplicationMain's stage (its 2D camera's), where the start shows its screens and alerts.
        public Stage Stage
        {
            get { return GameObject.FindGameObjectWithTag("ApplicationMain2DCamera").GetComponent<MovieClipOverlayCameraBehaviour>().stage; }
        }

        // What went wrong behind the security check: the text of the alert that the start shows (a failed
        // request, the asset bundles, the storage), or null.
        public string Failure
        {
            get {
                var camera = GameObject.FindGameObjectWithTag("ApplicationMain2DCamera");
                var alert = !mBehindTheCheck || camera == null ? null : Tree(Stage).OfType<AbstractAlert>().LastOrDefault();
                return alert == null ? null : "alert: " + string.Join(" ", Tree(alert).OfType<TextField>().Select(t => t.text));
            }
        }

        // Runs ApplicationMain's start until it stops at the security check (its alert is up).
        public bool RunToTheSecurityCheck()
        {
            return Run.RunUntil(() => ApplicationMain.Instance != null && Alert.IsActive);
        }

        // Goes on behind the security check: its alert is taken away unanswered (so nothing that its buttons
        // do runs) and ApplicationMain goes on with the call that the check guards.
        public void StartBehindTheCheck()
        {
            // The sound engine's set-up is kept for the process: an earlier run's here is torn down first, as
            // ApplicationMain.Restart does, so the start sets it up as a new process does.
            Run.RunRoutine(AudioManager.TearDown());
            foreach (var alert in Tree(Stage).OfType<AbstractAlert>().ToList())
            {
                alert.Hide();
            }
            mBehindTheCheck = true;
            // The download bar's art starts empty; its blank placeholder is at full scale, which the bar reads
            // as a download already complete (the Main scene would open while the preload runs).
            Stage.addEventListener(CEvent.ADDED_TO_STAGE, e => {
                if (((DisplayObject)e.target).name == "progressBarMc")
                {
                    ((DisplayObject)e.target).scaleX = 0;
                }
            }, true);
            typeof(ApplicationMain).GetMethod("RegisterNotification", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ApplicationMain.Instance, null);
        }

        // The login screen's start: a tap on the screen (its full-screen tap area), once it shows.
        public void TapStart()
        {
            Tap("TapArea");
        }

        // The start as a player meets it, up to the Main scene: to the security check, behind it, the login
        // screen tapped; then runs until the Main scene is up and shows what is asked (shown, if given).
        public void RunToTheMainScene(Func<bool> shown = null)
        {
            if (!RunToTheSecurityCheck())
            {
                throw new Exception("no security check:\n" + Describe());
            }
            StartBehindTheCheck();
            TapStart();
            if (!Run.RunUntil(() => Failure != null || MainScene.Instance != null && (shown == null || shown())) || Failure != null)
            {
                throw new Exception("no main scene:\n" + Describe());
            }
        }

        // A tap on the start's art of that name where a player's goes: once it shows and the stage is not
        // locked, the press, the touch's end and the release.
        public void Tap(string name)
        {
            DisplayObject art = null;
            if (!Run.RunUntil(() => Failure != null || ((art = Tree(Stage).LastOrDefault(o => o.name == name)) != null
                && !ApplicationUtils.LockedStage(Stage))) || Failure != null)
            {
                throw new Exception("no " + name + " to tap:\n" + Describe());
            }
            Tap(art);
        }

        // A player's tap on the art (every test's, once the art's stage takes taps): the press, a touch that
        // ends, and the release where the finger lifts: on the art, or on its stage when the tap took the art
        // away. A release on the art that leaves it on the stage ends with its CLICK, as uniSWF sends it (the
        // mouse events bubble up to the stage).
        public static void Tap(DisplayObject art)
        {
            var stage = art.stage;
            art.dispatchEvent(new MouseEvent(MouseEvent.MOUSE_DOWN));
            Input.SetTouches(new Touch { phase = TouchPhase.Ended });
            FrameLoop.Run(2);
            Input.SetTouches();
            (art.stage != null || stage == null ? art : stage).dispatchEvent(new MouseEvent(MouseEvent.MOUSE_UP));
            if (art.stage != null)
            {
                art.dispatchEvent(new MouseEvent(MouseEvent.CLICK));
            }
        }

        // What is shown (the visible objects) under the object.
        static IEnumerable<DisplayObject> Tree(DisplayObject shown)
        {
            if (!shown.visible)
            {
                yield break;
            }
            yield return shown;
            var container = shown as DisplayObjectContainer;
            for (int i = 0; container != null && i < container.numChildren; i++)
            {
                foreach (var child in Tree(container.getChildAt(i)))
                {
                    yield return child;
                }
            }
        }

        // The art and sounds are missing: the asset server holds a blank bundle for each swf (ServeAssets),
        // and each sound bank one blank sound, listed in the sound settings bundle (audiosettings) and kept
        // in its own bundle.
        static void AddBlankSounds(string replies)
        {
            string settings = Path.Combine(replies, "Android", "audiosettings");
            if (File.Exists(settings)) {
                return;
            }
            var listed = new List<string>();
            foreach (AudioBankType bank in Enum.GetValues(typeof(AudioBankType))) {
                if (bank == AudioBankType.NONE) {
                    continue;
                }
                string name = "blank_" + bank.ToString().ToLower();
                listed.Add("{\"name\": \"" + name + "\", \"type\": \"AudioResourceSetting\", \"data\": {\"bank\": " + (int)bank + ", \"directory\": \"sound\"}}");
                string file = Path.Combine(replies, "Android", "sound", name);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, "{\"assets\": [{\"name\": \"" + name + ".wav\", \"text\": \"RIFF\"}]}");
            }
            File.WriteAllText(settings, "{\"assets\": [" + string.Join(", ", listed) + "]}");
        }

        // What went wrong, for a failed check: the alert shown, the requests the stand-in received and the log.
        public string Describe()
        {
            return Failure + "\n" + string.Join("\n", Run.Server.Requests.ConvertAll(r => r.Path)) + "\n" + string.Join("\n", mErrors.GetRange(Math.Max(0, mErrors.Count - 40), Math.Min(40, mErrors.Count)));
        }

        void OnLog(string message, string stackTrace, LogType type)
        {
            mErrors.Add(type + ": " + message + (type == LogType.Exception ? "\n" + stackTrace : ""));
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Run.Dispose();
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", mPlatformBefore);
        }
    }
}
