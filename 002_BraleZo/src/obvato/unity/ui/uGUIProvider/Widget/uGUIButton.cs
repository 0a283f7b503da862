/*
 * Adds a Button to the given GameObject and exposes its transition, colors, navigation and click
 * event. ColorBlock is a struct returned by value. Each single-color property therefore reads the
 * whole block, changes one field and assigns the block back. This keeps the other fields intact
 * and is how the change reaches the Button at all.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using obvato.unity.ui.uGUIProvider.Core;

namespace obvato.unity.ui.uGUIProvider.Widget
{
    public class uGUIButton : IuGUIButton
    {
        public uGUIButton(GameObject gameObject)
        {
            // Each construction adds a new Button to the object passed in. ButtonScript holds it
            // for every property below.
            ButtonScript = gameObject.AddComponent<Button>();
        }

        #region IuGUIButton
        public Button ButtonScript { get; set; }

        public Selectable.Transition Transition
        {
            set
            {
                ButtonScript.transition = value;
            }

            get
            {
                return ButtonScript.transition;
            }
        }

        public ColorBlock ColorBlock
        {
            set
            {
                ButtonScript.colors = value;
            }

            get
            {
                return ButtonScript.colors;
            }

        }

        /// <summary>
        /// For example, setting NormalColor to red copies colors, sets only normalColor and writes
        /// the copy back, so highlighted, pressed, disabled, multiplier and fade keep their values.
        /// Assigning a field of ButtonScript.colors directly would not compile, since the property
        /// returns a copy.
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

        /// <summary>
        /// Multiplies the state colors; the same copy-and-assign pattern applies.
        /// </summary>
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

        /// <summary>
        /// Seconds a color transition takes between states.
        /// </summary>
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
            get
            {
                return ButtonScript.navigation;
            }
            set
            {
                ButtonScript.navigation = value;
            }
        }

        /// <summary>
        /// Setting OnClick replaces the whole click event, so listeners added to the previous event
        /// are dropped. To add handlers, get the event and call AddListener on it.
        /// </summary>
        public Button.ButtonClickedEvent OnClick
        {
            get
            {
                return ButtonScript.onClick;
            }
            set
            {
                ButtonScript.onClick = value;
            }
        }
        #endregion
    }
}
