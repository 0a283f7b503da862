/*
 * Adds a RawImage to the given GameObject and exposes its texture, color, material and alpha as
 * properties that read and write that component.
 */
using UnityEngine;
using UnityEngine.UI;
using obvato.unity.ui.uGUIProvider.Core;

namespace obvato.unity.ui.uGUIProvider.Widget
{
    /// <summary>
    /// Image
    /// </summary>
    public class uGUIRawImage : IuGUIRawImage
    {
        public uGUIRawImage(GameObject gameObject)
        {
            // Each construction adds a new RawImage to the object passed in.
            RawImageScript = gameObject.AddComponent<RawImage>();
        }

        #region IuGUIRawImage
        public RawImage RawImageScript { get; set; }

        public Texture Texture {
            get
            {
                return RawImageScript.texture;
            }
            set
            {
                RawImageScript.texture = value;
            }
        }

        public Color Color
        {
            get
            {
                return RawImageScript.color;
            }

            set
            {
                RawImageScript.color = value;
            }
        }

        public Material Material
        {
            get
            {
                return RawImageScript.material;
            }

            set
            {
                RawImageScript.material = value;
            }
        }

        /// <summary>
        /// Builds a new Color that keeps red, green and blue and uses the given alpha, since the
        /// color is a struct read by value. For example, (0.2, 0.4, 0.6, 1) with Alpha 0 gives
        /// (0.2, 0.4, 0.6, 0).
        /// </summary>
        public float Alpha
        {
            set
            {
                RawImageScript.color = new Color(RawImageScript.color.r, RawImageScript.color.g, RawImageScript.color.b, value);
            }
            get
            {
                return RawImageScript.color.a;
            }
        }
        #endregion

    }
}
