using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Cache;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Login.Controllers;
using BraleZo.ReversiD.Logger;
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
        private readonly string mPlatformBefore = Environment.GetEnvironmentVariable("UNITY_PLATFORM");

        public StartRun(string replies)
        {
            // The ad SDK runs in the editor's way: on the stand-in's default platform its bridge refuses.
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", "OSXEditor");
            Run = new GameServerRun(System.IO.Path.Combine("..", "Screens", replies));
            // A new device: no session from an earlier run in this process.
            UserManager.Instance.InitWithSession(new ImmutableSessionModel());
            AddBlankSwfBundles(Run.Replies);
            AddBlankSounds(Run.Replies);
            ApplicationSettings.AssetServerType = AssetServerType.LOCAL;
            global::Start.Scenes.Register();
            SceneManager.LoadScene(global::Start.Scenes.FIRST);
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
            // The cache is set up once a process, as in the game: a later run makes its folders again
            // and forgets the bundles an earlier run cached.
            Directory.CreateDirectory(AssetBundleCacheManager.CacheFileBasePath);
            Directory.CreateDirectory(AssetBundleCacheManager.TempFileBasePath);
            AssetBundleCacheManager.CleanCache();
            AssetBundleManager.SetAssetBundleBaseDownloadingURL(StaticData.Instance.AssetBundlePath);
            AssetBundleLoadAssetOperation manifest = AssetBundleManager.Initialize(null);
            yield return manifest;
            if (manifest.error != null) {
                Failure = "manifest: " + manifest.error + " " + string.Join(" ", Run.Server.Requests.ConvertAll(r => r.Path));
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

        // ReadyDownloadAssetBundles and DownloadAssetBundles, once the login has the user's data.
        void ReadyDownloadAssetBundles(List<JSONNode> banners)
        {
            AdLogger.SendLaunch(UserManager.Instance.User.UserId.ToString(), () => {
                FirstPlayHelper.Log(FirstPlayLogId.APP_START, null, null);
                bool isOpening = FirstPlayHelper.Status == FirstPlayStatus.INTRO;
                Download = new DownloadBundleViewController(Container, banners != null && banners.Count > 0, isOpening,
                    LoadNextScene, (error, cacheErrorType) => Failure = "download: " + error);
                Download.StartDownloadAssetBundles();
            });
        }

        // LoadNextScene.
        void LoadNextScene()
        {
            Login.Destroy();
            Download.Destroy();
            SceneManager.LoadScene(ApplicationScene.Main.ToString());
        }

        // The swf art is missing: each swf bundle the screens name (LinkageSWF) is a blank one on the
        // asset server, unless the replies hold it.
        static void AddBlankSwfBundles(string replies)
        {
            foreach (var field in typeof(LinkageSWF).GetFields(BindingFlags.Public | BindingFlags.Static)) {
                var pathAndName = field.GetValue(null) as string[];
                if (pathAndName == null || pathAndName.Length != 2) {
                    continue;
                }
                string file = Path.Combine(replies, "Android", "swf", pathAndName[0].ToLower(), pathAndName[1].ToLower());
                if (!File.Exists(file)) {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllText(file, "{\"assets\": []}");
                }
            }
        }

        // The sounds are missing too: each sound bank holds one blank sound, listed in the sound
        // settings bundle (audiosettings) and kept in its own bundle, unless the replies hold them.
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

        public void Dispose()
        {
            Run.Dispose();
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", mPlatformBefore);
        }
    }
}
