/*
 * Builds a clickable UI element on one GameObject. The constructor attaches an image widget and a
 * button widget, and the properties forward their settings. Image settings read and write the
 * Image script directly, while button settings go through the button widget. Initialize, which
 * AddChild calls after parenting, sets a default position and size, a texture and sliced drawing,
 * and adds a centered text child.
 */
namespace obvato.unity.ui.uGUIProvider.Component {
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using obvato.unity.ui.uGUIProvider.Core;
	using obvato.unity.ui.uGUIProvider.Widget;

	public class uGUIButtonComponent : uGUIGameObject, IuGUIButton, IuGUIImage {
		public uGUIButtonComponent () : this ("Button") {
		}

		public uGUIButtonComponent (string objectName) : base (objectName) {
			this.Init ();
		}

		#region uGUIImage
		/// <summary>
		/// Created by Init in the constructor; every image property below dereferences it or its
		/// Image script.
		/// </summary>
		private uGUIImage imageWidget = null;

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
				return this.ImageScript.sprite;
			}
			set {
				this.ImageScript.sprite = value;
			}
		}

		public Color Color {
			get {
				return this.ImageScript.color;
			}
			set {
				this.ImageScript.color = value;
			}
		}

		public Material Material {
			get {
				return this.ImageScript.material;
			}
			set {
				this.ImageScript.material = value;
			}
		}

		public Image.Type Type {
			get {
				return this.ImageScript.type;
			}
			set {
				this.ImageScript.type = value;
			}
		}

		public bool FillCenter {
			get {
				return this.ImageScript.fillCenter;
			}
			set {
				this.ImageScript.fillCenter = value;
			}
		}

		public float Alpha {
			get {
				return this.ImageScript.color.a;
			}
			set {
				// Color is a value type, so the alpha changes by building a new color from the
				// current red, green and blue. For example, 1,1,1,1 with Alpha 0.4 becomes
				// 1,1,1,0.4.
				this.ImageScript.color = new Color (this.ImageScript.color.r, 
				                                    this.ImageScript.color.g, 
				                                    this.ImageScript.color.b, value);

				// Keeps the label's transparency in step with the background. uGUIText is assigned
				// only in Initialize, so Alpha cannot be set before Initialize has run.
				this.uGUIText.Alpha = value;
			}
		}
		#endregion

		#region uGUIButton
		private uGUIButton buttonWidget = null;

		public Button ButtonScript {
			get {
				return this.buttonWidget.ButtonScript;
			}
			set {
				this.buttonWidget.ButtonScript =value;
			}
		}

		public Selectable.Transition Transition {
			get {
				return this.buttonWidget.Transition;
			}
			set {
				this.buttonWidget.Transition = value;
			}
		}

		public ColorBlock ColorBlock {
			get {
				return this.buttonWidget.ColorBlock;
			}
			set {
				this.buttonWidget.ColorBlock = value;
			}
		}

		public Color NormalColor {
			get {
				return this.buttonWidget.ColorBlock.normalColor;
			}
			set {
				// ColorBlock is a struct, so a changed field must be written back through
				// ColorBlock; editing the returned copy alone would be lost. The setters below
				// follow the same copy, change and assign pattern.
				var colorBlock = this.buttonWidget.ColorBlock;

				colorBlock.normalColor = value;

				this.ColorBlock = colorBlock;
			}
		}

		public Color HighlightedColor {
			get {
				return this.buttonWidget.ColorBlock.highlightedColor;
			}
			set {
				var colorBlock = this.buttonWidget.ColorBlock;

				colorBlock.highlightedColor = value;

				this.ColorBlock = colorBlock;
			}
		}

		public Color PressedColor {
			get {
				return this.buttonWidget.ColorBlock.pressedColor;
			}
			set {
				var colorBlock = this.buttonWidget.ColorBlock;

				colorBlock.pressedColor = value;

				this.ColorBlock = colorBlock;
			}
		}

		public Color DisabledColor {
			get {
				return this.buttonWidget.ColorBlock.disabledColor;
			}
			set {
				var colorBlock = this.buttonWidget.ColorBlock;

				colorBlock.disabledColor = value;

				this.ColorBlock = colorBlock;
			}
		}

		public float ColorMultiplier {
			get {
				return this.buttonWidget.ColorBlock.colorMultiplier;
			}
			set {
				var colorBlock = this.buttonWidget.ColorBlock;

				colorBlock.colorMultiplier = value;

				this.ColorBlock = colorBlock;
			}
		}

		public float FadeDuration {
			get {
				return this.buttonWidget.ColorBlock.fadeDuration;
			}
			set {
				var colorBlock = this.buttonWidget.ColorBlock;

				colorBlock.fadeDuration = value;

				this.ColorBlock = colorBlock;
			}
		}

		public Navigation Navigation {
			get {
				return this.buttonWidget.Navigation;
			}
			set {
				this.buttonWidget.Navigation = value;
			}
		}

		public Button.ButtonClickedEvent OnClick {
			get {
				return this.buttonWidget.OnClick;
			}
			set {
				this.buttonWidget.OnClick = value;
			}
		}
		#endregion

		public uGUITextComponent uGUIText {
			get;
			set;
		}

		private void Init () {
			// Both widgets wrap the same GameObject, so the image and the button act on one scene
			// object.
			this.imageWidget = new uGUIImage (this.GameObject);
			this.buttonWidget = new uGUIButton (this.GameObject);
		}

		public override void Initialize () {
			// The default layout is 160 by 30 at anchored position 0,0.
			X = 0;
			Y = 0;
			Width = 160.0f;
			Height = 30.0f;
			// Loads a texture from a Resources path into the material that the Image returns.
			this.Material.mainTexture = Resources.Load <Texture> ("images/white10x10");
			this.Type = Image.Type.Sliced;

			// AddChild parents the text under this button and runs its Initialize before the
			// settings below replace its defaults.
			this.uGUIText = this.AddChild <uGUITextComponent> ();
			this.uGUIText.Text = "Button";
			this.uGUIText.Pivot = new Vector2 (0.5f, 0.5f);
			// Anchors from 0,0 to 1,1 with a zero size delta stretch the text over the whole
			// button, and the centered pivot and alignment center the label.
			this.uGUIText.AnchoredMax = new Vector2 (1, 1);
			this.uGUIText.AnchoredMin = new Vector2 (0, 0);
			this.uGUIText.Alignment = TextAnchor.MiddleCenter;
            this.uGUIText.SizeDelta = new Vector2 (0, 0);
		}
	}
}
