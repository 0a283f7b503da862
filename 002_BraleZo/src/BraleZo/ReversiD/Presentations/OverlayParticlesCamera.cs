/*
 * Ties Unity game objects to the 2D display list through a camera. OverlayParticlesCamera
 * publishes its camera statically while it exists. It positions game objects from screen
 * coordinates, or attaches SyncLocation3D so they follow a DisplayObject every frame.
 * SyncLocation2D works the other way round, moving a DisplayObject to follow this object's screen
 * position.
 */
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using System.Collections;
using UnityEngine;
using pumpkin.display;

namespace BraleZo.ReversiD.Presentations
{
	public class OverlayParticlesCamera : MonoBehaviour
	{
		public static Camera OVLParticleCam { get; private set; }
		public static float LastCreatedTime { get; private set; }
		void Awake()
		{
			OVLParticleCam = this.gameObject.GetComponent<Camera>();
		}
		void OnDestroy()
		{
			OVLParticleCam = null;
		}
		public static GameObject AddGameObject(GameObject go, Vector2 screenLoc)
		{
			// Records the time of the last add by screen position; the DisplayObject overload does
			// not update it.
			LastCreatedTime = Time.time;

			SetGoLocation(go, screenLoc);

			UnityUtils.SetLayer(go, 16);
			return go;
		}

		public static GameObject AddGameObject(GameObject go, DisplayObject target)
		{
			SyncLocation3D sync = go.AddComponent<SyncLocation3D>();
			sync.Target = target;
			UnityUtils.SetLayer(go, 16);
			return go;
		}

		public static void SetGoLocation(GameObject go, Vector2 screenLoc)
		{
			// Requires OVLParticleCam to be set, which happens once a camera with this component
			// has run Awake.
			var worldLoc = UnityUtils.ScreenToWorld(screenLoc, OVLParticleCam);
			go.transform.position = worldLoc;
		}

		/// <summary>
		/// Coroutine that sets the camera's enabled state and then waits one frame.
		/// </summary>
		public static IEnumerator Enabled(bool enabled)
		{
			OVLParticleCam.enabled = enabled;
			yield return null;
		}
	}

	public class SyncLocation2D : MonoBehaviour
	{
		public DisplayObject Display;
		public float Offset_X = 0;
		public float Offset_Y = 0;
		private Vector2 _prevLocation;

		void Start()
		{
			Reset();
			Sync();
		}

		void OnEnable()
		{
			Reset();
			Sync();
		}

		void Update()
		{
			Reset();
			Sync();
		}

		void Reset()
		{
			_prevLocation = Vector2.zero;
		}

		void Sync()
		{
			if (Display == null) return;
			var screenPos = UnityUtils.WorldToScreen(transform.position, null);
			if (screenPos == _prevLocation) return;

			// IFloating2D displays take the offset screen position as one Location, while other
			// displays get x and y set directly.
			if (Display is IFloating2D)
			{
				(Display as IFloating2D).Location = screenPos + new Vector2(Offset_X, Offset_Y);
			}
			else
			{
				Display.x = screenPos.x + Offset_X;
				Display.y = screenPos.y + Offset_Y;
			}
		}
	}

	public class SyncLocation3D : MonoBehaviour
	{
		public DisplayObject Target { get; set; }

		private Camera cam;
		private Transform myTrans;

		public Vector2 Offset = new Vector2(0, 0);//在目标上的偏移量

		private Vector2 curScreen;

		protected void Start()
		{
			// The camera is captured once here. If none existed at Start, Sync does nothing for
			// this component.
			cam = OverlayParticlesCamera.OVLParticleCam;
			myTrans = transform;
			Reset();
			Sync();
		}

		protected void OnEnable()
		{
			Reset();
			Sync();
		}
		protected void Update()
		{
			Sync();
		}
		private void Sync()
		{
			if (Target == null) return;
			if (Target.parent == null) return;
			if (cam == null) return;
			// Target coordinates plus Offset are converted from the parent's local space to global
			// space. The transform moves only when that point changes.
			Vector2 screenPos = Target.parent.localToGlobal(new Vector2((float)(Target.x + Offset.x), (float)(Target.y + Offset.y)));

			if (screenPos.y != curScreen.y || screenPos.x != curScreen.x)
			{
				curScreen = screenPos;
				myTrans.position = UnityUtils.ScreenToWorld(screenPos, cam);
			}
		}

		private void Reset()
		{
			curScreen = Vector2.zero;
		}
	}
}
