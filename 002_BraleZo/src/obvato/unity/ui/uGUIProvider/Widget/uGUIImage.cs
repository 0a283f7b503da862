/*
 * Adds an Image to the given GameObject and exposes its sprite, color, material, type, fill flag
 * and alpha as properties that read and write that component.
 */
using UnityEngine;
using UnityEngine.UI;
using obvato.unity.ui.uGUIProvider.Core;

namespace obvato.unity.ui.uGUIProvider.Widget
{
    /// <summary>
    /// Image
    /// </summary>
    public class uGUIImage : IuGUIImage
    {
        public uGUIImage(GameObject gameObject)
        {
            // Each construction adds a new Image to the object passed in.
            ImageScript = gameObject.AddComponent<Image>();
        }

        #region IuGUIImage
        public Image ImageScript { get; set; }

        public Sprite Sprite
        {
            get
            {
                return ImageScript.sprite;
            }
            set
            {
                ImageScript.sprite = value;
            }
        }

        public Color Color
        {
            get
            {
                return ImageScript.color;
            }

            set
            {
                ImageScript.color = value;
            }
        }

        public Material Material
        {
            get
            {
                return ImageScript.material;
            }

            set
            {
                ImageScript.material = value;
            }
        }

        /// <summary>
        /// How the sprite is drawn. Sliced uses the sprite's borders, and FillCenter decides
        /// whether the middle of a sliced image is drawn.
        /// </summary>
        public Image.Type Type
        {
            get
            {
                return ImageScript.type;
            }
            set
            {
                ImageScript.type = value;
            }
        }

        public bool FillCenter
        {
            get
            {
                return ImageScript.fillCenter;
            }
            set
            {
                ImageScript.fillCenter = value;
            }
        }

        /// <summary>
        /// Color is a struct, so the alpha is changed by building a new Color from the current red,
        /// green and blue. For example, (1, 0, 0, 1) with Alpha 0.25 gives (1, 0, 0, 0.25).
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
    }
}
