/*
 * Holds the Resources path, without file extension, that the input field and panel load as their
 * skin.
 */
using UnityEngine;
using UnityEngine.UI;
using obvato.unity.ui.uGUIProvider;
using obvato.unity.ui.uGUIProvider.Core;
using obvato.unity.ui.uGUIProvider.Component;

namespace obvato.unity.ui.uGUIProvider
{
    /// <summary>
    /// Skin Pack
    /// </summary>
    public class Skins
    {
        public const string SpriteSkin = "images/white10x10";
    }
}
