using System;
using System.Linq;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;
using pumpkin.display;
using ReversiD.Tests.Server;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ReversiD.Tests.Screens.Tabs
{
    // The game after login, on the game server stand-in (replies in Data/Screens/Tabs): the first scene's
    // ApplicationMain runs its start, which ends at the security check (the stand-in of the device check
    // refuses); the test then logs in as the login screen does (static data, a session, the user's data)
    // and loads the Main scene as ApplicationMain.LoadNextScene does, whose MainScene opens the main tabs.
    public sealed class TabsRun : IDisposable
    {
        public readonly GameServerRun Run;

        public TabsRun()
        {
            Run = new GameServerRun(System.IO.Path.Combine("..", "Screens", "Tabs"));
            FrameLoop.SceneContent["ApplicationMain"] = ApplicationMainScene;
            FrameLoop.SceneContent["AssetManagers"] = AssetManagersScene;
            FrameLoop.SceneContent["Main"] = MainSceneContent;

            SceneManager.LoadScene("ApplicationMain");
            // ApplicationMain's start ends at the security check, which shows its alert.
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
                throw new Exception("login failed: " + string.Join("\n", Run.Server.Requests));
            }

            SceneManager.LoadScene("Main");
        }

        // The tab bar controller once MainScene has opened it.
        public MainTabBarController TabBar
        {
            get {
                var root = MainScene.Instance != null ? MainScene.Instance.RootController : null;
                return root != null ? root.TabBarController : null;
            }
        }

        public void Dispose()
        {
            Run.Dispose();
        }

        // The scenes' objects as Start/Scenes.cs makes them.
        static void ApplicationMainScene()
        {
            Camera2D("2D Camera", "ApplicationMain2DCamera");
            var services = new GameObject("Services");
            services.AddComponent<HardKeyInputService>();
            services.AddComponent<ImageStore>();
            services.AddComponent<MemoryManager>();
            new GameObject("ApplicationMain").AddComponent<ApplicationMain>();
        }

        static void AssetManagersScene()
        {
            var managers = new GameObject("AssetManagers");
            managers.AddComponent<AssetOperationManager>();
            managers.AddComponent<AssetBundleManager>();
            managers.AddComponent<AudioManager>();
            managers.AddComponent<MaterialManager>();
        }

        static void MainSceneContent()
        {
            Camera2D("2D Camera Foreground", "Main2DForegroundCamera");
            Camera2D("2D Camera Front", "Main2DFrontCamera").AddComponent<SwipeRecognizer>();
            Camera2D("2D Camera Back", "Main2DBackCamera");
            Camera3D("3D Camera Back", "Main3DBackCamera");
            Camera3D("3D Camera Front", "Main3DFrontCamera");
            new GameObject("MainScene").AddComponent<MainScene>();
        }

        static GameObject Camera2D(string name, string tag)
        {
            var camera = Camera3D(name, tag);
            camera.AddComponent<MovieClipOverlayCameraBehaviour>();
            return camera;
        }

        static GameObject Camera3D(string name, string tag)
        {
            var camera = new GameObject(name);
            camera.tag = tag;
            camera.AddComponent<Camera>();
            return camera;
        }
    }
}
