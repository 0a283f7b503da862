// The scenes' objects, which Unity would read from the scene files (not in the project). Each scene
// holds what the code looks up in it: the objects it finds by tag and the MonoBehaviours whose single
// instance it takes (set in their Awake). The start and the tests load the scenes through these.
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Services;
using pumpkin.display;

namespace Start
{
	public static class Scenes
	{
		/// <summary>The first scene, ApplicationMain.</summary>
		public const string FIRST = "ApplicationMain";

		public static void Register () {
			FrameLoop.SceneContent[FIRST] = ApplicationMainScene;
			FrameLoop.SceneContent["AssetManagers"] = AssetManagersScene;
			FrameLoop.SceneContent["Main"] = MainScene;
			BattleScene.Register();
		}

		static void ApplicationMainScene () {
			Camera2D("2D Camera", "ApplicationMain2DCamera");

			var services = new GameObject("Services");
			services.AddComponent<HardKeyInputService>();
			services.AddComponent<ImageStore>();
			services.AddComponent<MemoryManager>();

			new GameObject("ApplicationMain").AddComponent<ApplicationMain>();
		}

		static void AssetManagersScene () {
			var managers = new GameObject("AssetManagers");
			managers.AddComponent<AssetOperationManager>();
			managers.AddComponent<AssetBundleManager>();
			managers.AddComponent<AudioManager>();
			managers.AddComponent<MaterialManager>();
		}

		static void MainScene () {
			Camera2D("2D Camera Foreground", "Main2DForegroundCamera");
			Camera2D("2D Camera Front", "Main2DFrontCamera").AddComponent<SwipeRecognizer>();
			Camera2D("2D Camera Back", "Main2DBackCamera");
			Camera3D("3D Camera Back", "Main3DBackCamera");
			Camera3D("3D Camera Front", "Main3DFrontCamera");

			new GameObject("MainScene").AddComponent<BraleZo.ReversiD.Main.MainScene>();
		}

		static GameObject Camera2D (string name, string tag) {
			var camera = Camera3D(name, tag);
			camera.AddComponent<MovieClipOverlayCameraBehaviour>();
			return camera;
		}

		static GameObject Camera3D (string name, string tag) {
			var camera = new GameObject(name);
			camera.tag = tag;
			camera.AddComponent<Camera>();
			return camera;
		}
	}
}
