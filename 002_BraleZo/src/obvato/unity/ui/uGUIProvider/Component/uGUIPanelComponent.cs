/*
 * Sets up a panel as an image that fills its parent after the base image setup. Stretch anchors
 * with zero SizeDelta give it exactly the parent's rect, and it is drawn at half alpha.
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
    /// <summary>
    /// Panel
    /// </summary>
    public class uGUIPanelComponent : uGUIImageComponent, IuGUIImage
    {
        public uGUIPanelComponent() : this("Panel") { }

        public uGUIPanelComponent(string objectName) : base(objectName) { }

        #region hook Method
        public override void Initialize()
        {
            base.Initialize();

            // The skin is loaded as a Texture and set on the image's material, not as a sprite.
            // Resources.Load returns null if no asset is at that path.
            Material.mainTexture = Resources.Load<Texture>(Skins.SpriteSkin);

            Type = Image.Type.Sliced;

            X = 0;
            Y = 0;

            AnchoredMin = new Vector2(0, 0);
            AnchoredMax = new Vector2(1, 1);

            SizeDelta = new Vector2(0, 0);

            Alpha = 1f / 2;
        }
        #endregion
    }
}
