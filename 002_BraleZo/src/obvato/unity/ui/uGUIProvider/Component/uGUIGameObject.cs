/*
 * Base for the UI component classes: it adds a RectTransform on construction and forwards layout
 * values to it. AddChild builds a child of a given type, parents it under this object and then
 * calls its Initialize hook, which subclasses override to set defaults. X, Y, Width and Height
 * change one axis of the anchored position or size delta and keep the other.
 */
namespace obvato.unity.ui.uGUIProvider.Component {
	using UnityEngine;
	using UnityEngine.UI;

	public class uGUIGameObject : GameObjectComponent, IuGUIGameObject {
		public uGUIGameObject (string objectName) : base (objectName) {
			// Adding a RectTransform replaces the plain Transform, so the inherited Transform
			// property then returns this same RectTransform.
			this.RectTransform = this.GameObject.AddComponent <RectTransform> ();
		}

		public T AddChild <T> () where T : IuGUIGameObject, new () {
			var child = new T ();

			// Initialize runs only after the child is parented, so any anchors and positions it
			// sets are relative to this object.
			child.Parent = this.Transform;

			child.Initialize ();

			return child;
		}

		public RectTransform RectTransform {
			get;
			set;
		}

		public Vector2 AnchoredPosition {
			get {
				return this.RectTransform.anchoredPosition;
			}
			set {
				this.RectTransform.anchoredPosition = value;
			}
		}

		public Vector3 AnchoredPosition3D {
			get {
				return this.RectTransform.anchoredPosition3D;
			}
			set {
				this.RectTransform.anchoredPosition3D = value;
			}
		}

		public Vector2 AnchoredMax {
			get {
				return this.RectTransform.anchorMax;
			}
			set {
				this.RectTransform.anchorMax = value;
			}
		}

		public Vector2 AnchoredMin {
			get {
				return this.RectTransform.anchorMin;
			}
			set {
				this.RectTransform.anchorMin = value;
			}
		}

		public Vector2 OffsetMax {
			get {
				return this.RectTransform.offsetMax;
			}
			set {
				this.RectTransform.offsetMax = value;
			}
		}

		public Vector2 OffsetMin {
			get {
				return this.RectTransform.offsetMin;
			}
			set {
				this.RectTransform.offsetMin = value;
			}
		}

		public Vector2 Pivot {
			get {
				return this.RectTransform.pivot;
			}
			set {
				this.RectTransform.pivot = value;
			}
		}

		public Vector2 Rect {
			get {
				return this.RectTransform.anchorMin;
			}
		}

		public Vector2 SizeDelta {
			get {
				return this.RectTransform.sizeDelta;
			}
			set {
				this.RectTransform.sizeDelta = value;
			}
		}

		public float X {
			get {
				return this.RectTransform.localPosition.x;
			}
			set {
				// Builds the anchored position from the given x and the current local y. For
				// example, with local y at 20, setting X to 5 gives an anchored position of 5,20.
				this.AnchoredPosition = new Vector2 (value, this.RectTransform.localPosition.y);
			}
		}

		public float Y {
			get {
				return this.RectTransform.localPosition.y;
			}
			set {
				this.AnchoredPosition = new Vector2 (this.RectTransform.localPosition.x, value);
			}
		}

		public float Width {
			get {
				return this.SizeDelta.x;
			}
			set {
				// For example, a size delta of 160,30 becomes 200,30 when Width is set to 200.
				this.SizeDelta = new Vector2 (value, this.SizeDelta.y);
			}
		}

		public float Height {
			get {
				return this.SizeDelta.y;
			}
			set {
				this.SizeDelta = new Vector2 (this.SizeDelta.x, value);
			}
		}

		public virtual void Initialize () {
		}
	}
}
