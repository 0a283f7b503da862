/*
 * Builds an image element. The constructor creates an image widget on the owned GameObject, and
 * the properties forward sprite, color, material, type and fill settings to it. Alpha bypasses the
 * widget and edits the Image script's color directly. Initialize adds nothing to the base hook.
 */
namespace obvato.unity.ui.uGUIProvider.Component {
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using obvato.unity.ui.uGUIProvider.Core;
	using obvato.unity.ui.uGUIProvider.Widget;

	public class uGUIImageComponent : uGUIGameObject, IuGUIImage {

		public uGUIImageComponent () : this ("Image") {
		}

		public uGUIImageComponent (string objectName) : base (objectName) {
			this.Init ();
		}

		/// <summary>
		/// Protected so subclasses can reach the widget; Init assigns it during construction.
		/// </summary>
		protected uGUIImage imageWidget = null;

		public Image ImageScript {
			get {
				return this.imageWidget.ImageScript;
			}
			set {
				this.imageWidget.ImageScript = value;
			}
		}

		public Sprite Sprite {
			get {
				return this.imageWidget.Sprite;
			}
			set {
				this.imageWidget.Sprite = value;
			}
		}

		public Color Color {
			get {
				return this.imageWidget.Color;
			}
			set {
				this.imageWidget.Color = value;
			}
		}

		public Material Material {
			get {
				return this.imageWidget.Material;
			}
			set {
				this.imageWidget.Material = value;
			}
		}

		public Image.Type Type {
			get {
				return this.imageWidget.Type;
			}
			set {
				this.imageWidget.Type = value;
			}
		}

		public bool FillCenter {
			get {
				return this.imageWidget.FillCenter;
			}
			set {
				this.imageWidget.FillCenter = value;
			}
		}

		public float Alpha {
			get {
				return this.ImageScript.color.a;
			}
			set {
				// Color is a struct, so only the alpha changes by rebuilding it from the current
				// red, green and blue. For example, 1,0,0,1 with Alpha 0.5 becomes 1,0,0,0.5.
				this.ImageScript.color = new Color (this.ImageScript.color.r, 
				                                    this.ImageScript.color.g, 
				                                    this.ImageScript.color.b, value);
			}
		}

		protected void Init () {
			this.imageWidget = new uGUIImage (this.GameObject);
		}

		public override void Initialize () {
			base.Initialize ();
		}
	}
}
