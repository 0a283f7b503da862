using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Cache;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Login.Controllers;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Notifications;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using ReversiD.Tests.Server;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ReversiD.Tests.Screens.Start
{
    // The game's start on the game server stand-in (replies in Data/Screens/<name>). The first scene's
    // ApplicationMain runs as the start runs it (Start/Scenes.cs) and stops at the security check, whose
    // device checks always refuse here. The run then goes on behind the check as ApplicationMain goes on
    // after it: static data, the storage check, the asset bundles and sounds, the login screen
    // (LoginViewController), the download screen (DownloadBundleViewController) and the Main scene,
    // whose MainScene opens the main tabs.
    public sealed class StartRun : IDisposable
    {
        public readonly GameServerRun Run;
        public DisplayObjectContainer Container { get; private set; }
        public LoginViewController Login { get; private set; }
        public DownloadBundleViewController Download { get; private set; }
        public string Failure { get; private set; }
        private readonly List<string> mErrors = new List<string>();

        public StartRun(string replies, string firstScene = global::Start.Scenes.FIRST)
        {
            Application.logMessageReceived += OnLog;
            Run = new GameServerRun(System.IO.Path.Combine("..", "Screens", replies));
            AddBlankSounds(Run.Replies);
            Run.ServeAssets("tips/tips", "ugui/battle_top", "battletop/battletop");
            // A new device: the session the game takes from PlayerPrefs when it starts (none), not an earlier
            // run's in this process.
            UserManager.Instance.InitWithSession(new ImmutableSessionModel());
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

        // Runs ApplicationMain's start until it stops at the security check (its alert is up).
        public bool RunToTheSecurityCheck()
        {
            return Run.RunUntil(() => ApplicationMain.Instance != null && BraleZo.ReversiD.Alerts.Alert.IsActive);
        }

        // Goes on behind the security check as ApplicationMain does after it, up to the login screen.
        public void StartBehindTheCheck()
        {
            var camera = GameObject.FindGameObjectWithTag("ApplicationMain2DCamera");
            Stage stage = camera.GetComponent<MovieClipOverlayCameraBehaviour>().stage;
            Container = new DisplayObjectContainer();
            stage.addChild(Container);
            UnityUtils.StartCoroutine(AfterTheCheck());
        }

        IEnumerator AfterTheCheck()
        {
            // The engine's state is the process's, as in the game: the sounds and the asset bundle cache of
            // an earlier run here are torn down and cleared first, as ApplicationMain.Restart and the cache
            // clearing of the support menu do.
            yield return AudioManager.TearDown();

            // RegisterNotification, then RetrieveStaticData.
            bool pushed = false;
            PushNotificationHelper.RetrievePushToken(token => pushed = true, error => pushed = true);
            while (!pushed) {
                yield return null;
            }
            bool staticData = false;
            var api = new GetStaticDataAPI();
            api.RegisterCallback((sender, node) => {
                StaticData.Instance.RegisterStaticData(node);
                staticData = true;
            }, (sender, error) => Failure = "static data: " + error.Message);
            api.Send();
            while (!staticData) {
                yield return null;
            }

            // CheckRemainingStorage, then SetupAssetBundles.
            if (!StorageChecker.CheckRemainingStorage()) {
                Failure = "storage";
                yield break;
            }
            CacheErrorType cacheError = CacheErrorType.NONE;
            yield return UnityUtils.StartCoroutine(AssetBundleCacheManager.Initialize(result => cacheError = result));
            if (cacheError != CacheErrorType.NONE) {
                Failure = "asset bundle cache: " + cacheError;
                yield break;
            }
            Directory.CreateDirectory(AssetBundleCacheManager.CacheFileBasePath);
            Directory.CreateDirectory(AssetBundleCacheManager.TempFileBasePath);
            if (AssetBundleCacheManager.CleanCache() != CacheErrorType.NONE) {
                Failure = "asset bundle cache: not cleared";
                yield break;
            }
            AssetBundleManager.SetAssetBundleBaseDownloadingURL(StaticData.Instance.AssetBundlePath);
            AssetBundleLoadAssetOperation manifest = AssetBundleManager.Initialize(null);
            yield return manifest;
            if (manifest.error != null) {
                Failure = "manifest: " + manifest.error;
                yield break;
            }
            yield return UnityUtils.StartCoroutine(AssetBundleManager.InitializeExpirationSettings());

            // SetupAudio.
            bool audioError = false;
            yield return UnityUtils.StartCoroutine(AudioManager.Initialize(() => audioError = true));
            if (audioError) {
                Failure = "audio";
                yield break;
            }
            AudioSetupProjectOperation project = AudioManager.SetupDownloadProjectAsync();
            yield return project;
            if (project.error != null) {
                Failure = "audio project: " + project.error;
                yield break;
            }
            yield return AudioUtils.LoadBank(AudioBankType.EMBED_LOGIN);
            AudioUtils.PlayBGM("mus012");

            // AddLoginViewController.
            List<JSONNode> banners = StaticData.Instance.GetActiveBanners();
            Login = new LoginViewController(Container, banners, () => ReadyDownloadAssetBundles(banners));
        }

        // ReadyDownloadAssetBundles and DownloadAssetBundles, once the login has the user's data. The ad SDK's
        // launch report (AdLogger.SendLaunch, whose callback goes on here) is left out: the SDK's bridge refuses
        // the stand-in's platform, and the SDK, once started in a process, keeps the platform it started on
        // (the ad SDK's own tests cover the report).
        void ReadyDownloadAssetBundles(List<JSONNode> banners)
        {
            FirstPlayHelper.Log(FirstPlayLogId.APP_START, null, null);
            bool isOpening = FirstPlayHelper.Status == FirstPlayStatus.INTRO;
            Download = new DownloadBundleViewController(Container, banners != null && banners.Count > 0, isOpening,
                LoadNextScene, (error, cacheErrorType) => Failure = "download: " + error);
            // The download bar's art starts empty; its blank placeholder is at full scale, which the bar
            // reads as a download already complete (the Main scene would open while the preload runs).
            foreach (var bar in Tree(Container.stage).Where(o => o.name == "progressBarMc"))
            {
                bar.scaleX = 0;
            }
            Download.StartDownloadAssetBundles();
        }

        static IEnumerable<DisplayObject> Tree(DisplayObject shown)
        {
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

        // LoadNextScene.
        void LoadNextScene()
        {
            Login.Destroy();
            Download.Destroy();
            SceneManager.LoadScene(ApplicationScene.Main.ToString());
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

        // What went wrong, for a failed check: the failure and the requests the stand-in received.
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
        }
    }
}
