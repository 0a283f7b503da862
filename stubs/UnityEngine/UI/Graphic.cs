// Stands in for Unity's UI (UnityEngine.UI) graphics and the Canvas: the engine can't be had here.
// Nothing is drawn; each component keeps the values that are set.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool pixelPerfect { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;

        public int renderOrder
        {
            get { return sortingOrder; }
        }

    }

    public sealed class CanvasRenderer : Component
    {
        private Color mColor = Color.white;

        public void SetColor(Color color)
        {
            mColor = color;
        }

        public Color GetColor()
        {
            return mColor;
        }

        public void SetAlpha(float alpha)
        {
            mColor.a = alpha;
        }

        /// <summary>
        /// Does nothing in this stub; Unity clears the renderer's cached vertices.
        /// </summary>
        public void Clear()
        {
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>
        /// An unset material stays null in this stub, unlike Unity, which returns the default UI
        /// material.
        /// </summary>
        public virtual Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        /// <summary>
        /// Null in this stub, unlike Unity, which falls back to the material's texture or a white
        /// texture.
        /// </summary>
        public virtual Texture mainTexture
        {
            get { return null; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

        [SerializeField] private Sprite m_Sprite;
        private float mFillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Sprite overrideSprite { get; set; }
        public Type type { get; set; }
        public bool fillCenter { get; set; } = true;

        /// <summary>
        /// Gives null with no sprite in this stub; Unity gives a white texture then.
        /// </summary>
        public override Texture mainTexture
        {
            get { return (overrideSprite ?? m_Sprite)?.texture; }
        }

    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        /// <summary>
        /// Gives null with no texture in this stub; Unity gives a white texture then.
        /// </summary>
        public override Texture mainTexture
        {
            get { return m_Texture; }
        }

    }

    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }

    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public bool supportRichText { get; set; } = true;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }

    }
}
