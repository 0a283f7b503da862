/*
 * Builds a text input field as one game object that carries both an Image, used as its background,
 * and an InputField, then adds a placeholder child and a text child and wires them into the
 * InputField. Image properties forward to a uGUIImage and input field properties to a
 * uGUIInputField. Both wrap components on the same GameObject and are created in Init, which the
 * constructor calls. Initialize runs after construction: it creates the two children, points
 * Placeholder and TextComponent at their Text scripts, loads the skin sprite and sizes the field
 * to 160 by 30.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using obvato.unity.ui.uGUIProvider;
using obvato.unity.ui.uGUIProvider.Component;
using obvato.unity.ui.uGUIProvider.Widget;
using obvato.unity.ui.uGUIProvider.Core;

namespace obvato.unity.ui.uGUIProvider.Component
{
    public class uGUIInputFieldComponent : uGUIGameObject, IuGUIImage, IuGUIInputField
    {
        /// <summary>
        /// Wraps the Image added to this object's GameObject. Every image property of this class
        /// reads and writes through it, so Init must have set it before any of them is used.
        /// </summary>
        private uGUIImage imageWidget;
        /// <summary>
        /// Wraps the InputField on the same GameObject. The input field properties forward to it,
        /// and it does the copy-change-assign work for the single state colors.
        /// </summary>
        private uGUIInputField inputFieldWidget;

        /// <summary>
        /// Child created in Initialize whose Text is given to the InputField as its placeholder. It
        /// stays null until Initialize runs.
        /// </summary>
        private uGUIPlaceholderComponent uGUIPlaceholderComponent;
        /// <summary>
        /// Child created in Initialize whose Text the InputField draws the typed string into. It
        /// stays null until Initialize runs.
        /// </summary>
        private uGUITextComponent uGUITextComponent;
        public uGUIInputFieldComponent() : this("InputField") { }

        /// <summary>
        /// base(objectName) runs before Init, so the GameObject that the widgets attach to already
        /// exists when Init adds the Image and InputField components.
        /// </summary>
        public uGUIInputFieldComponent(string objectName) : base(objectName)
        {
            Init();
        }

        #region IuGUIImage

        public Image ImageScript
        {
            get
            {
                return imageWidget.ImageScript;
            }
            set
            {
                imageWidget.ImageScript = value;
            }
        }

        public Sprite Sprite
        {
            get
            {
                return imageWidget.Sprite;
            }
            set
            {
                imageWidget.Sprite = value;
            }
        }

        public Color Color
        {
            get
            {
                return imageWidget.Color;
            }

            set
            {
                imageWidget.Color = value;
            }
        }

        public Material Material
        {
            get
            {
                return imageWidget.Material;
            }

            set
            {
                imageWidget.Material = value;
            }
        }

        public Image.Type Type
        {
            get
            {
                return imageWidget.Type;
            }
            set
            {
                imageWidget.Type = value;
            }
        }

        public bool FillCenter
        {
            get
            {
                return imageWidget.FillCenter;
            }
            set
            {
                imageWidget.FillCenter = value;
            }
        }

        /// <summary>
        /// Color is a struct, so the alpha is changed by building a new Color from the current red,
        /// green and blue and the given alpha. For example, (1, 1, 1, 1) with Alpha 0.5 becomes (1,
        /// 1, 1, 0.5).
        /// </summary>
        public float Alpha
        {
            set
            {
                ImageScript.color = new Color(ImageScript.color.r, ImageScript.color.g, ImageScript.color.b, value);
            }
            get
            {
                return ImageScript.color.a;
            }
        }
        #endregion

        #region IuGUIInputField
        public UnityEngine.UI.InputField InputFieldScript
        {
            get
            {
                return inputFieldWidget.InputFieldScript;
            }
            set
            {
                inputFieldWidget.InputFieldScript = value;
            }
        }

        public Selectable.Transition Transition
        {
            get
            {
                return inputFieldWidget.Transition;
            }
            set
            {
                inputFieldWidget.Transition = value;
            }
        }

        public ColorBlock ColorBlock
        {
            get
            {
                return inputFieldWidget.ColorBlock;
            }
            set
            {
                inputFieldWidget.ColorBlock = value;
            }

        }

        /// <summary>
        /// These single-color setters go through the wrapper. It reads the whole ColorBlock,
        /// changes one field and assigns the block back, so the other states' colors keep their
        /// values.
        /// </summary>
        public Color NormalColor
        {
            get
            {
                return inputFieldWidget.NormalColor;
            }
            set
            {
                inputFieldWidget.NormalColor = value;
            }
        }

        public Color HighlightedColor
        {
            get
            {
                return inputFieldWidget.HighlightedColor;
            }
            set
            {
                inputFieldWidget.HighlightedColor = value;
            }
        }

        public Color PressedColor
        {
            get
            {
                return inputFieldWidget.PressedColor;
            }
            set
            {
                inputFieldWidget.PressedColor = value;
            }
        }

        public Color DisabledColor
        {
            get
            {
                return inputFieldWidget.DisabledColor;

            }
            set
            {
                inputFieldWidget.DisabledColor = value;
            }
        }

        public float ColorMultiplier
        {
            get
            {
                return inputFieldWidget.ColorMultiplier;
            }
            set
            {
                inputFieldWidget.ColorMultiplier = value;
            }
        }

        public float FadeDuration
        {
            get
            {
                return inputFieldWidget.FadeDuration;
            }
            set
            {
                inputFieldWidget.FadeDuration = value;
            }
        }

        public Navigation Navigation
        {
            get
            {
                return inputFieldWidget.Navigation;
            }
            set
            {
                inputFieldWidget.Navigation = value;
            }
        }

        /// <summary>
        /// The Text that the InputField renders typed characters into. Initialize points it at the
        /// text child.
        /// </summary>
        public Text TextComponent
        {
            get
            {
                return inputFieldWidget.TextComponent;
            }
            set
            {
                inputFieldWidget.TextComponent = value;
            }
        }

        public string Text
        {
            get
            {
                return inputFieldWidget.Text;
            }
            set
            {
                inputFieldWidget.Text = value;
            }
        }

        public int CharacterLimit
        {
            get
            {
                return inputFieldWidget.CharacterLimit;
            }
            set
            {
                inputFieldWidget.CharacterLimit = value;
            }
        }

        public InputField.ContentType ConvertType
        {
            get
            {
                return inputFieldWidget.ConvertType;
            }
            set
            {
                inputFieldWidget.ConvertType = value;
            }
        }

        public InputField.LineType LineType
        {
            get
            {
                return inputFieldWidget.LineType;
            }
            set
            {
                inputFieldWidget.LineType = value;
            }
        }

        public Graphic Placeholder
        {
            get
            {
                return inputFieldWidget.Placeholder;
            }
            set
            {
                inputFieldWidget.Placeholder = value;
            }
        }

        public float CaretBlinkRate
        {
            get
            {
                return inputFieldWidget.CaretBlinkRate;
            }
            set
            {
                inputFieldWidget.CaretBlinkRate = value;
            }
        }

        public Color SelectionColor
        {
            get
            {
                return inputFieldWidget.SelectionColor;
            }
            set
            {
                inputFieldWidget.SelectionColor = value;
            }
        }

        public bool ShouldHideMobileInput
        {
            get
            {
                return inputFieldWidget.ShouldHideMobileInput;
            }
            set
            {
                inputFieldWidget.ShouldHideMobileInput = value;
            }
        }

        /// <summary>
        /// Set-only. Assigning replaces the InputField's value-changed event object, so listeners
        /// added to the object it held before are no longer called by the InputField.
        /// </summary>
        public InputField.OnChangeEvent OnChangeEvent
        {
            set
            {
                inputFieldWidget.OnChangeEvent = value;
            }
        }
        #endregion
        /// <summary>
        /// Adds the Image and InputField components to this GameObject through their wrappers. It
        /// is called from the constructor so that every property above has a target.
        /// </summary>
        public void Init()
        {
            imageWidget = new uGUIImage(GameObject);

            inputFieldWidget = new uGUIInputField(GameObject);
        }

        public override void Initialize()
        {
            // The placeholder child is created and handed to the InputField first; the InputField
            // shows its Text while the typed text is empty.
            this.uGUIPlaceholderComponent = this.AddChild<uGUIPlaceholderComponent>();
            Placeholder = uGUIPlaceholderComponent.TextScript;

            this.uGUITextComponent = this.AddChild<uGUITextComponent>();
            // Anchors (0,0)-(1,1) stretch the text child over the whole field. SizeDelta (-20,
            // -13) then makes it 20 narrower and 13 shorter than the field, so in the 160 by 30
            // field set below it is 140 by 17. AnchoredPosition moves it down by 0.5.
            this.uGUITextComponent.AnchoredMin = new Vector2(0, 0);
            this.uGUITextComponent.AnchoredMax = new Vector2(1, 1);
            this.uGUITextComponent.X = 0;
            this.uGUITextComponent.Y = -0.5f;
            this.uGUITextComponent.AnchoredPosition = new Vector2(0.0f, -0.5f);
            this.uGUITextComponent.SizeDelta = new Vector2(-20f, -13f);

            // Points the InputField at the child's Text so the typed string is drawn there instead
            // of on this object.
            TextComponent = this.uGUITextComponent.TextScript;

            // Rich text is turned off on that Text so that markup characters typed by the user are
            // shown as typed rather than read as formatting.
            TextComponent.supportRichText = false;

            // The skin is given to the image as its sprite, so only this field's background shows it.
            Sprite = Resources.Load<Sprite>(Skins.SpriteSkin);

            // Sliced draws the sprite nine-sliced. When it is stretched to the field's size, the
            // corners keep their size and only the middle stretches, using the borders of the
            // loaded sprite.
            Type = Image.Type.Sliced;

            X = 0;
            Y = 0;

            // Default field size in pixels. The text child's -20 by -13 inset is measured against
            // it.
            SizeDelta = new Vector2(160.0f, 30.0f);

        }
    }
}
