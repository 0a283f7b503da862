// The scenes' objects, which Unity would read from the scene files (not in the project). Each scene
// holds what the code looks up in it: the objects it finds by tag and the MonoBehaviours whose single
// instance it takes (set in their Awake). The start and the tests load the scenes through these.
using System.Reflection;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Services;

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
			FrameLoop.SceneContent["BattleTop"] = BattleTopScene;
			FrameLoop.SceneContent[ApplicationScene.SelectAppMode.ToString()] = SelectAppModeScene;
			FrameLoop.SceneContent[ApplicationScene.GachaMachine.ToString()] = GachaMachineScene;
			BattleScene.Register();
		}

		static void ApplicationMainScene () {
			Camera2D("2D Camera", "ApplicationMain2DCamera");

			var services = new GameObject("Services");
			services.AddComponent<HardKeyInputService>();
			services.AddComponent<ImageStore>();
			services.AddComponent<MemoryManager>();

			// The scene file also holds ApplicationMain's serialized fields, which Unity fills before Awake:
			// the kerning tables of the number fonts.
			var main = new GameObject("ApplicationMain");
			main.SetActive(false);
			var applicationMain = main.AddComponent<ApplicationMain>();
			Serialized(applicationMain, "kerningParameters", Kerning());
			Serialized(applicationMain, "kerningParametersItalic", Kerning());
			main.SetActive(true);
		}

		// The developer start screen (ApplicationScene.SelectAppMode), which a development build opens
		// first: its chosen settings lead on to the scene its serialized Destination names, ApplicationMain.
		static void SelectAppModeScene () {
			new GameObject("SelectAppMode").AddComponent<BraleZo.ReversiD.Dev.SelectAppMode>().Destination = ApplicationScene.ApplicationMain;
		}

		// The gacha machine (ApplicationScene.GachaMachine), loaded over Main for a draw: GachaMachineMain on
		// its first root object, with its serialized camera and black and white masks; the "Lever" (its
		// collider, its attention arrows and its arm "lever_anm", which the lever art holds) and the
		// "Inlet" that it finds by name. The machine, lever and stone art come from the gacha bundles.
		static void GachaMachineScene () {
			var root = new GameObject("GachaMachineMain");
			root.SetActive(false);
			var machine = root.AddComponent<GachaMachineMain>();
			var camera = Child(root, "Main Camera");
			camera.AddComponent<Camera>();
			machine.MainCameraTf = camera.transform;
			machine.BlackMask = Mask(camera, "BlackMask");
			machine.WhiteMask = Mask(camera, "WhiteMask");
			root.SetActive(true);

			var lever = new GameObject("Lever");
			lever.AddComponent<BoxCollider>();
			var attention = Child(lever, "Attention");
			for (int i = 1; i <= 3; i++) {
				Mask(attention, "Arrow_" + i);
			}
			Child(lever, "lever_anm").AddComponent<Animation>();
			new GameObject("Inlet");
		}

		static Renderer Mask (GameObject parent, string name) {
			var mask = Child(parent, name).AddComponent<MeshRenderer>();
			mask.sharedMaterial = new Material((Shader)null);
			return mask;
		}

		// Sets a component's serialized field to the value the scene file holds, as Unity does on load.
		static void Serialized (Component component, string field, object value) {
			component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
		}

		// The number fonts' kerning table asset: a row and a column for each glyph class (the digits,
		// '.', '-' and the other signs), with no offsets.
		static KerningParameters Kerning () {
			const int classes = 13;
			var kerning = ScriptableObject.CreateInstance<KerningParameters>();
			kerning.datas = new KerningParameters.entry[classes];
			for (int i = 0; i < classes; i++) {
				kerning.datas[i].offset = new float[classes];
			}
			return kerning;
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

		// The battle tab's top screen, loaded over Main: its cameras (the 3D one with the Animator that plays its
		// controller), its uGUI canvas with the raycaster and the containers its views go in.
		static void BattleTopScene () {
			var root = new GameObject("BattleTopScene");
			root.SetActive(false);
			var scene = root.AddComponent<BraleZo.ReversiD.Main.Views.Battle.BattleTopScene>();
			scene.Camera2D = Child(root, "Camera2D").AddComponent<Camera>();
			scene.Camera3D = Child(root, "Camera3D").AddComponent<Camera>();
			scene.Camera3D.gameObject.AddComponent<Animator>();
			scene.Content3D = Child(root, "Content3D").transform;
			var canvas = Child(root, "Canvas");
			scene.Content2D = Child(canvas, "Content2D").transform;
			scene.CenterArea = Child(canvas, "CenterArea").AddComponent<RectTransform>();
			Serialized(scene, "m_GraphicRaycaster", canvas.AddComponent<UnityEngine.UI.GraphicRaycaster>());
			root.SetActive(true);
		}

		static GameObject Child (GameObject parent, string name) {
			var child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child;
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
