/*
 * Game object carrying a Text, with every text property forwarded to a uGUIText wrapper. The
 * constructor calls Init, which adds the Text and gives it the builtin Arial font and a black
 * color, so these defaults are in place before any caller changes them. Initialize then centers
 * the object in its parent at 160 by 30. The placeholder subclass replaces that layout instead of
 * extending it, and the input field resets the rect of its text child after creating it.
 */
using UnityEngine;
using UnityEngine.UI;
using FontStyle = UnityEngine.FontStyle;
using obvato.unity.ui.uGUIProvider;
using obvato.unity.ui.uGUIProvider.Component;
using obvato.unity.ui.uGUIProvider.Widget;
using obvato.unity.ui.uGUIProvider.Core;

namespace obvato.unity.ui.uGUIProvider.Component
{
    public class uGUITextComponent : uGUIGameObject, IuGUIText
    {
        /// <summary>
        /// Wrapper around the Text added in Init. All properties below forward through it.
        /// </summary>
        private uGUIText textWidget;

        public uGUITextComponent() : this("Text") { }

        public uGUITextComponent(string objectName) : base(objectName)
        {
            Init();
        }

        public Text TextScript
        {
            get
            {
                return textWidget.TextScript;
            }
            set
            {
                textWidget.TextScript = value;
            }
        }

        public string Text
        {
            get
            {
                return textWidget.Text;
            }
            set
            {
                textWidget.Text = value;
            }
        }

        public Font Font
        {
            get
            {
                return textWidget.Font;
            }
            set
            {
                textWidget.Font = value;
            }
        }

        public Color Color
        {
            get
            {
                return textWidget.Color;
            }
            set
            {
                textWidget.Color = value;
            }
        }

        public int FontSize
        {
            get
            {
                return textWidget.FontSize;
            }
            set
            {
                textWidget.FontSize = value;
            }
        }

        public FontStyle FontStyle
        {
            get
            {
                return textWidget.FontStyle;
            }
            set
            {
                textWidget.FontStyle = value;
            }
        }

        public float LineSpacing
        {
            get
            {
                return textWidget.LineSpacing;
            }
            set
            {
                textWidget.LineSpacing = value;
            }
        }

        public bool SupportRichText
        {
            get
            {
                return textWidget.SupportRichText;
            }
            set
            {
                textWidget.SupportRichText = value;
            }
        }

        public TextAnchor Alignment
        {
            get
            {
                return textWidget.Alignment;
            }
            set
            {
                textWidget.Alignment = value;
            }
        }

        public HorizontalWrapMode HorizontalOverflow
        {
            get
            {
                return textWidget.HorizontalOverflow;
            }
            set
            {
                textWidget.HorizontalOverflow = value;
            }
        }

        public VerticalWrapMode VerticalOverflow
        {
            get
            {
                return textWidget.VerticalOverflow;
            }
            set
            {
                textWidget.VerticalOverflow = value;
            }
        }

        /// <summary>
        /// Forwarded to the wrapper, which keeps red, green and blue and replaces only the alpha.
        /// For example, black with Alpha 0.5 becomes (0, 0, 0, 0.5).
        /// </summary>
        public float Alpha
        {
            get
            {
                return textWidget.Alpha;
            }
            set
            {
                textWidget.Alpha = value;
            }
        }

        #region initialization
        private void Init()
        {
            textWidget = new uGUIText(GameObject);
            // Loads the builtin Arial font by name. The as-cast yields null rather than throwing
            // if the resource is not a Font.
            Font = (Resources.GetBuiltinResource(typeof(Font), "Arial.ttf")) as Font;
            // Black is the starting color; Alpha later changes only its alpha channel.
            Color = Color.black;
        }

        public override void Initialize()
        {
            // The pivot and both anchors at (0.5, 0.5) place the object at its parent's center
            // with a fixed size. SizeDelta is therefore the full 160 by 30 size rather than an
            // inset, and X, Y of 0 mean centered.
            Pivot = new Vector2(0.5f, 0.5f);

            AnchoredMax = new Vector2(0.5f, 0.5f);
            AnchoredMin = new Vector2(0.5f, 0.5f);
            SizeDelta = new Vector2(160, 30);

            X = 0;
            Y = 0;
        }
        #endregion
    }
}
