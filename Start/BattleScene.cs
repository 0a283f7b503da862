// The battle scene's objects (scene "BattleMain", the name BattleNavigationHelper loads), which Unity
// would read from the scene file (not in the project): the cameras and objects the battle code finds by
// name or tag, the camera behaviours whose static handles it takes in their Awake, and BattleMain.
using System.Reflection;
using UnityEngine;
using pumpkin.display;
using TouchScript.Gestures;
using TouchScript.Layers;
using BraleZo.ReversiD.Battles;
using BraleZo.ReversiD.Battles.Presentations.Pieces;

namespace Start
{
	public static class BattleScene
	{
		public const string NAME = "BattleMain";

		public static void Register () {
			FrameLoop.SceneContent[NAME] = Build;
		}

		static void Build () {
			// BattleMain is the first root, so that a scene change destroys it (its OnDestroy tears the battle down
			// through the board and the world) before the world under "Battle"; it wakes last, once the rest is there.
			var battleMain = new GameObject("BattleMain");
			battleMain.SetActive(false);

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

			// The touch areas over the UI, quads whose corners HitAreaLayout lays out: the menu button,
			// the chat, and the four backstage pieces (their index set in the scene).
			HitArea("menuHitArea").AddComponent<TapGesture>();
			HitArea("chatHitArea").AddComponent<TapGesture>();
			var index = typeof(PieceInteraction).GetField("index", BindingFlags.NonPublic | BindingFlags.Instance);
			for (int i = 0; i < 4; i++) {
				var piece = HitArea("Plane" + i);
				piece.AddComponent<LongPressGesture>();
				piece.AddComponent<MetaGesture>();
				piece.AddComponent<PanGesture>();
				piece.AddComponent<TapGesture>();
				index.SetValue(piece.AddComponent<PieceOnBackstageInteraction>(), i);
			}

			// The world's blocks, lights and wall, which the battle finds by name beside its blank world
			// scene (WorldScene.Initialize, StageBuilder, WorldScene.Show).
			new GameObject("AreaBlocks");
			new GameObject("Lights");
			new GameObject("WorldWall");

			battleMain.AddComponent<BattleMain>();
			battleMain.SetActive(true);
		}

		static GameObject HitArea (string name) {
			var area = new GameObject(name);
			var quad = new Mesh();
			quad.vertices = new Vector3[4];
			quad.triangles = new[] { 0, 2, 1, 0, 3, 2 };
			area.AddComponent<MeshFilter>().sharedMesh = quad;
			area.AddComponent<MeshCollider>().sharedMesh = quad;
			return area;
		}

		static GameObject Camera2D (string name) {
			var camera = new GameObject(name);
			camera.AddComponent<Camera>();
			camera.AddComponent<MovieClipOverlayCameraBehaviour>();
			return camera;
		}
	}
}
