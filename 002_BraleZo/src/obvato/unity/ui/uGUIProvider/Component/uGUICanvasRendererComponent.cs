/*
 * Holds a UI GameObject that gets a CanvasRenderer component when constructed; the parameterless
 * constructor gives the object an empty name.
 */
namespace obvato.unity.ui.uGUIProvider.Component {
	using UnityEngine;
	using obvato.unity.ui.uGUIProvider.Core;

	public class uGUICanvasRendererComponent : uGUIGameObject, IuGUICanvasRenderer {
		public uGUICanvasRendererComponent () : this (string.Empty) {
		}

		public uGUICanvasRendererComponent (string objectName) : base (objectName) {
			this.Init ();
		}

		public CanvasRenderer CanvasRenderer {
			get;
			set;
		}

		private void Init () {
			this.CanvasRenderer = this.GameObject.AddComponent <CanvasRenderer> ();
		}
	}
}
