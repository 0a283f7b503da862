/*
 * Adds a Text to the given GameObject and exposes its string, font, color, size, style, spacing,
 * rich text flag, alignment, overflow modes and alpha as properties that read and write that
 * component.
 */
using UnityEngine;
using UnityEngine.UI;
using FontStyle = UnityEngine.FontStyle;
using obvato.unity.ui.uGUIProvider.Core;

namespace obvato.unity.ui.uGUIProvider.Widget
{
    /// <summary>
    /// Label
    /// </summary>
    public class uGUIText : IuGUIText
    {
        public uGUIText(GameObject gameObject)
        {
            // Each construction adds a new Text to the object passed in. TextScript keeps it for
            // the properties below.
            TextScript = gameObject.AddComponent<Text>();
        }

        #region IuGUIText
        public Text TextScript { get; set; }

        public string Text
        {
            get
            {
                return TextScript.text;
            }
            set
            {
                TextScript.text = value;
            }
        }

        public Font Font
        {
            get
            {
                return TextScript.font;
            }
            set
            {
                TextScript.font = value;
            }
        }

        public Color Color
        {
            get
            {
                return TextScript.color;
            }
            set
            {
                TextScript.color = value;
            }
        }

        public int FontSize
        {
            get
            {
                return TextScript.fontSize;
            }
            set
            {
                TextScript.fontSize = value;
            }
        }

        public FontStyle FontStyle
        {
            get
            {
                return TextScript.fontStyle;
            }
            set
            {
                TextScript.fontStyle = value;
            }
        }

        /// <summary>
        /// Multiplier on the font's line height; 1 is normal spacing.
        /// </summary>
        public float LineSpacing
        {
            get
            {
                return TextScript.lineSpacing;
            }
            set
            {
                TextScript.lineSpacing = value;
            }
        }

        /// <summary>
        /// When true, tags in the string are read as formatting. The input field component turns
        /// this off for its text child.
        /// </summary>
        public bool SupportRichText
        {
            get
            {
                return TextScript.supportRichText;
            }
            set
            {
                TextScript.supportRichText = value;
            }
        }

        public TextAnchor Alignment
        {
            get
            {
                return TextScript.alignment;
            }
            set
            {
                TextScript.alignment = value;
            }
        }

        /// <summary>
        /// Wrap breaks long lines at the rect's width, and Overflow lets them run past it.
        /// VerticalOverflow makes the same choice between truncating at the rect's height and
        /// overflowing.
        /// </summary>
        public HorizontalWrapMode HorizontalOverflow
        {
            get
            {
                return TextScript.horizontalOverflow;
            }
            set
            {
                TextScript.horizontalOverflow = value;
            }
        }

        public VerticalWrapMode VerticalOverflow
        {
            get
            {
                return TextScript.verticalOverflow;
            }
            set
            {
                TextScript.verticalOverflow = value;
            }
        }

        /// <summary>
        /// Goes through this class's own Color property: it reads the current color, keeps red,
        /// green and blue and writes a new Color with the given alpha. For example, black at Alpha
        /// 0.5 becomes (0, 0, 0, 0.5).
        /// </summary>
        public float Alpha
        {
            set
            {
                Color = new Color(Color.r, Color.g, Color.b, value);
            }
            get
            {
                return Color.a;
            }
        }
        #endregion
    }
}
