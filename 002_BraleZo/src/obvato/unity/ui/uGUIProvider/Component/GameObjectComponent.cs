/*
 * Wraps a Unity GameObject that is created on construction, and exposes its transform and parent
 * to the UI component classes built on top of it.
 */
namespace obvato.unity.ui.uGUIProvider.Component {
	using UnityEngine;
	using UnityEngine.UI;

	public class GameObjectComponent : Core.IGameObject {
		public GameObjectComponent (string objectName) {
			this.GameObject = new GameObject (objectName);
		}

		public GameObject GameObject {
			get;
			set;
		}

		public Transform Parent {
			get {
				return this.Transform.parent;
			}
			// SetParent with one argument keeps the object's world position when it moves to a new
			// parent.
			set {
				this.Transform.SetParent (value);
			}
		}

		public Transform Transform {
			get {
				return this.GameObject.transform;
			}
		}
	}
}
