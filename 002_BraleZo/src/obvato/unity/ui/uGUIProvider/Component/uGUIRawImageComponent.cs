/*
 * Game object carrying a RawImage, with texture, color, material and alpha forwarded to a
 * uGUIRawImage wrapper that Init creates from the constructor. It shows a Texture directly, with
 * no sprite or slicing as in the Image-based components.
 */
using UnityEngine;
using UnityEngine.UI;
using obvato.unity.ui.uGUIProvider;
using obvato.unity.ui.uGUIProvider.Component;
using obvato.unity.ui.uGUIProvider.Widget;
using obvato.unity.ui.uGUIProvider.Core;

namespace obvato.unity.ui.uGUIProvider.Component
{
    public class uGUIRawImageComponent : uGUIGameObject, IuGUIRawImage
    {
        /// <summary>
        /// Protected so subclasses can reach the wrapper. It is set in Init, and every property
        /// below dereferences it.
        /// </summary>
        protected uGUIRawImage rawImageWidget;

        public uGUIRawImageComponent() : this("Image") { }

        public uGUIRawImageComponent(string objectName) : base(objectName)
        {
            Init();
        }

        public RawImage RawImageScript
        {
            get
            {
                return rawImageWidget.RawImageScript;
            }
            set
            {
                rawImageWidget.RawImageScript = value;
            }
        }

        /// <summary>
        /// Reads and writes the texture through the wrapper's RawImage script directly instead of
        /// through the wrapper's Texture property; both reach the same component.
        /// </summary>
        public Texture Texture
        {
            get
            {
                return rawImageWidget.RawImageScript.texture;
            }
            set
            {
                rawImageWidget.RawImageScript.texture = value;
            }
        }

        public Color Color
        {
            get
            {
                return rawImageWidget.Color;
            }

            set
            {
                rawImageWidget.Color = value;
            }
        }

        public Material Material
        {
            get
            {
                return rawImageWidget.Material;
            }

            set
            {
                rawImageWidget.Material = value;
            }
        }

        /// <summary>
        /// Rebuilds the struct Color with the current red, green and blue and the new alpha.
        /// Reading returns the alpha of that color.
        /// </summary>
        public float Alpha
        {
            set
            {
                rawImageWidget.Color = new Color(rawImageWidget.Color.r, rawImageWidget.Color.g, rawImageWidget.Color.b, value);
            }
            get
            {
                return rawImageWidget.Color.a;
            }
        }
        #region initialization
        protected void Init()
        {
            rawImageWidget = new uGUIRawImage(GameObject);
        }

        /// <summary>
        /// Adds no setup of its own beyond the base Initialize.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

        }


        #endregion
    }
}
