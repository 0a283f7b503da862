/*
 * Creates a root UI canvas. The constructor adds a Canvas, a CanvasScaler and a GraphicRaycaster
 * to the owned GameObject and defaults to screen-space overlay rendering. The properties forward
 * reads and writes to those three components, so they are usable from construction on without
 * calling Initialize.
 */
namespace obvato.unity.ui.uGUIProvider.Component {

	using UnityEngine;
	using UnityEngine.UI;
	using obvato.unity.ui.uGUIProvider.Core;

	public class uGUICanvas : uGUIGameObject, IuGUICanvas, IuGUIGameObject {

		public uGUICanvas () : this ("Canvas") {
		}

		public uGUICanvas (string objectName) : base (objectName) {
			this.Canvas = this.GameObject.AddComponent <Canvas> ();
			this.CanvasScaler = this.GameObject.AddComponent <CanvasScaler> ();
			this.GraphicRaycaster = this.GameObject.AddComponent <GraphicRaycaster> ();
			// Overlay rendering draws the canvas over the screen without a camera; WorldCamera and
			// PlaneDistance take effect only in the camera-based render modes.
			this.RenderMode = RenderMode.ScreenSpaceOverlay;
		}

		#region Canvas
		public Canvas Canvas {
			get;
			set;
		}

		public RenderMode RenderMode {
			get {
				return this.Canvas.renderMode;
			}
			set {
				this.Canvas.renderMode = value;
			}
		}

		public bool PixelPerfect {
			get {
				return this.Canvas.pixelPerfect;
			}
			set {
				this.Canvas.pixelPerfect = value;
			}
		}

		/// <summary>
		/// Looks up a Camera on the canvas's own GameObject, not the one in WorldCamera. The
		/// constructor adds no camera, so this finds one only if it is added elsewhere.
		/// </summary>
		public Camera Camera {
			get {
				return this.Canvas.GetComponent <Camera> ();
			}
		}

		public Camera WorldCamera {
			get {
				return this.Canvas.worldCamera;
			}
			set {
				this.Canvas.worldCamera = value;
			}
		}

		public float PlaneDistance {
			get {
				return this.Canvas.planeDistance;
			}
			set {
				this.Canvas.planeDistance = value;
			}
		}

		/// <summary>
		/// Read-only, because Unity computes the render order itself.
		/// </summary>
		public int RenderOrder {
			get {
				return this.Canvas.renderOrder;
			}
		}

		public string SortingLayerName {
			get {
				return this.Canvas.sortingLayerName;
			}
			set {
				this.Canvas.sortingLayerName = value;
			}
		}
		#endregion

		#region CanvasScaler
		public CanvasScaler CanvasScaler {
			get; set;
		}

		public CanvasScaler.ScaleMode uiScaleMode {
			get {
				return this.CanvasScaler.uiScaleMode;
			}
			set {
				this.CanvasScaler.uiScaleMode = value;
			}
		}

		public float ScaleFactor {
			get {
				return this.CanvasScaler.scaleFactor;
			}
			set {
				this.CanvasScaler.scaleFactor = value;
			}
		}

		public float ReferencePixelsPerUnit {
			get {
				return this.CanvasScaler.referencePixelsPerUnit;
			}
			set {
				this.CanvasScaler.referencePixelsPerUnit = value;
			}
		}
		#endregion

		#region GraphicRaycaster
		public GraphicRaycaster GraphicRaycaster {
			get;
			set;
		}

		public bool IgnoreReversedGraphics {
			get {
				return this.GraphicRaycaster.ignoreReversedGraphics;
			}
			set {
				this.GraphicRaycaster.ignoreReversedGraphics = value;
			}
		}

		/// <summary>
		/// Chooses which kinds of objects, 2D or 3D, can block raycasts to the UI graphics.
		/// </summary>
		public GraphicRaycaster.BlockingObjects BlockingObject {
			get {
				return this.GraphicRaycaster.blockingObjects;
			}
			set {
				this.GraphicRaycaster.blockingObjects = value;
			}
		}
		#endregion
	}
}
