/*
 * Text child laid out like the input field's text area: stretched with a -20 by -13 inset and
 * drawn at half alpha, so its black default color shows as (0, 0, 0, 0.5).
 */
using UnityEngine;
using UnityEngine.UI;
using obvato.unity.ui.uGUIProvider.Component;
using obvato.unity.ui.uGUIProvider.Core;

namespace obvato.unity.ui.uGUIProvider.Component
{
    public class uGUIPlaceholderComponent : uGUITextComponent, IuGUIText
    {
        public uGUIPlaceholderComponent() : this("Placeholder") { }

        public uGUIPlaceholderComponent(string objectName) : base(objectName) { }

        public override void Initialize()
        {
            X = 0;
            Y = 0;

            AnchoredMin = new Vector2(0, 0);
            AnchoredMax = new Vector2(1, 1);
            AnchoredPosition = new Vector2(0.0f, -0.5f);
            SizeDelta = new Vector2(-20f, -13f);

            Alpha = 1f / 2;
        }
    }
}
