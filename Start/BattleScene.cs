// The battle scene's objects (scene "BattleMain", the name BattleNavigationHelper loads), which Unity
// would read from the scene file (not in the project): the cameras and objects the battle code finds by
// name or tag, the camera behaviours whose static handles it takes in their Awake, and BattleMain.
using UnityEngine;
using pumpkin.display;
using TouchScript.Layers;
using BraleZo.ReversiD.Battles;

namespace Start
{
	public static class BattleScene
	{
		public const string NAME = "BattleMain";

		public static void Register () {
			FrameLoop.SceneContent[NAME] = Build;
		}

		static void Build () {
			new GameObject("Battle");

			// CameraWork takes the camera of its first child.
			var rig = new GameObject("BattleCameraRig");
			var main = new GameObject("BattleMainCam");
			main.tag = "MainCamera";
			main.AddComponent<Camera>();
			main.transform.parent = rig.transform;
			rig.AddComponent<CameraWork>();

			new GameObject("OtherCam").AddComponent<Camera>();
			new GameObject("OVLP Camera").AddComponent<Camera>().gameObject.AddComponent<BraleZo.ReversiD.Presentations.OverlayParticlesCamera>();
			Camera2D("Overlay 2D Camera").AddComponent<Overlay2DCamera>();
			Camera2D("2D Camera Front");
			// Last, so that it is the uniSWF camera BattleMain's UniSWFUtils.Initialize(string.Empty) takes.
			Camera2D("2D Camera");

			new GameObject("TouchScript").AddComponent<FullscreenLayer>();

			new GameObject("BattleMain").AddComponent<BattleMain>();
		}

		static GameObject Camera2D (string name) {
			var camera = new GameObject(name);
			camera.AddComponent<Camera>();
			camera.AddComponent<MovieClipOverlayCameraBehaviour>();
			return camera;
		}
	}
}
