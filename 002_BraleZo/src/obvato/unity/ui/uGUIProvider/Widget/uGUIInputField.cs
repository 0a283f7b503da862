/*
 * Adds an InputField to the given GameObject and exposes its transition, state colors, navigation,
 * text settings, placeholder, caret, selection, mobile input and change event as properties that
 * read and write that component. The InputField draws through two graphics given to it from
 * outside: TextComponent for the typed string and Placeholder for the hint shown while the field
 * is empty. The input field component sets both after creating its children. Single state colors
 * are edited by copying the ColorBlock struct, changing one field and assigning the block back.
 */
using UnityEngine;
using UnityEngine.UI;
using obvato.unity.ui.uGUIProvider.Core;

namespace obvato.unity.ui.uGUIProvider.Widget
{
    /// <summary>
    /// Text input field.
    /// </summary>
    public class uGUIInputField : IuGUIInputField
    {
        public uGUIInputField(GameObject gameObject)
        {
            // Each construction adds a new InputField to the object passed in.
            InputFieldScript = gameObject.AddComponent<InputField>();
        }

        #region IuGUIInputField
        public InputField InputFieldScript { get; set; }

        public Selectable.Transition Transition
        {
            set
            {
                InputFieldScript.transition = value;
            }

            get
            {
                return InputFieldScript.transition;
            }
        }

        public ColorBlock ColorBlock
        {
            set
            {
                InputFieldScript.colors = value;
            }

            get
            {
                return InputFieldScript.colors;
            }

        }

        /// <summary>
        /// Copies colors, sets only normalColor and writes the block back. ColorBlock is a struct,
        /// so assigning a field of InputFieldScript.colors directly would not compile. The other
        /// states keep their values; the setters below follow the same pattern.
        /// </summary>
        public Color NormalColor
        {
            get
            {
                return ColorBlock.normalColor;
            }
            set
            {
                ColorBlock cb = ColorBlock;
                cb.normalColor = value;
                ColorBlock = cb;
            }
        }

        public Color HighlightedColor
        {
            get
            {
                return ColorBlock.highlightedColor;
            }
            set
            {
                ColorBlock cb = ColorBlock;
                cb.highlightedColor = value;
                ColorBlock = cb;
            }
        }

        public Color PressedColor
        {
            get
            {
                return ColorBlock.pressedColor;
            }
            set
            {
                ColorBlock cb = ColorBlock;
                cb.pressedColor = value;
                ColorBlock = cb;
            }
        }

        public Color DisabledColor
        {
            get
            {
                return ColorBlock.disabledColor;

            }
            set
            {
                ColorBlock cb = ColorBlock;
                cb.disabledColor = value;
                ColorBlock = cb;
            }
        }

        public float ColorMultiplier
        {
            get
            {
                return ColorBlock.colorMultiplier;
            }
            set
            {
                ColorBlock cb = ColorBlock;
                cb.colorMultiplier = value;
                ColorBlock = cb;
            }
        }

        public float FadeDuration
        {
            get
            {
                return ColorBlock.fadeDuration;
            }
            set
            {
                ColorBlock cb = ColorBlock;
                cb.fadeDuration = value;
                ColorBlock = cb;
            }
        }

        public Navigation Navigation
        {
            set
            {
                InputFieldScript.navigation = value;
            }
            get
            {
                return InputFieldScript.navigation;

            }
        }

        public Text TextComponent
        {
            set
            {
                InputFieldScript.textComponent = value;
            }
            get
            {
                return InputFieldScript.textComponent;
            }
        }

        /// <summary>
        /// Reads and replaces the field's current content.
        /// </summary>
        public string Text
        {
            set
            {
                InputFieldScript.text = value;
            }
            get
            {
                return InputFieldScript.text;
            }
        }

        /// <summary>
        /// Maximum number of characters the user may enter; 0 means no limit.
        /// </summary>
        public int CharacterLimit
        {
            set
            {
                InputFieldScript.characterLimit = value;
            }
            get
            {
                return InputFieldScript.characterLimit;
            }
        }

        /// <summary>
        /// Maps to contentType, which decides which characters are accepted and how they are shown,
        /// for example digits only or a masked password. The property name differs from the field
        /// it wraps.
        /// </summary>
        public InputField.ContentType ConvertType
        {
            set
            {
                InputFieldScript.contentType = value;
            }
            get
            {
                return InputFieldScript.contentType;
            }
        }

        /// <summary>
        /// Whether the field is single line, or whether Return submits or inserts a new line.
        /// </summary>
        public InputField.LineType LineType
        {
            set
            {
                InputFieldScript.lineType = value;
            }
            get
            {
                return InputFieldScript.lineType;
            }
        }

        /// <summary>
        /// Graphic shown while the text is empty. The input field component assigns its placeholder
        /// child's Text here.
        /// </summary>
        public Graphic Placeholder
        {
            set
            {
                InputFieldScript.placeholder = value;
            }
            get
            {
                return InputFieldScript.placeholder;
            }
        }

        /// <summary>
        /// How many times per second the caret blinks.
        /// </summary>
        public float CaretBlinkRate
        {
            set
            {
                InputFieldScript.caretBlinkRate = value;
            }
            get
            {
                return InputFieldScript.caretBlinkRate;
            }
        }

        public Color SelectionColor
        {
            set
            {
                InputFieldScript.selectionColor = value;
            }
            get
            {
                return InputFieldScript.selectionColor;
            }
        }

        /// <summary>
        /// On mobile, whether the native input box shown above the keyboard is hidden.
        /// </summary>
        public bool ShouldHideMobileInput
        {
            set
            {
                InputFieldScript.shouldHideMobileInput = value;
            }
            get
            {
                return InputFieldScript.shouldHideMobileInput;
            }
        }

        /// <summary>
        /// Set-only, and it replaces onValueChanged outright, so listeners on the event held there
        /// before are no longer called by the InputField. With no getter, listeners cannot be added
        /// through this class.
        /// </summary>
        public InputField.OnChangeEvent OnChangeEvent
        {
            set
            {
                InputFieldScript.onValueChanged = value;
            }
        }
        #endregion
    }
}
