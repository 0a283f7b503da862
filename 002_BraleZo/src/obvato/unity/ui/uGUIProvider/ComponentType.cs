/*
 * Holds the string names of three object kinds: game object, button and image.
 */
using UnityEngine;

namespace obvato.unity.ui.uGUIProvider
{
    public struct ComponentType
    {
        public static string GameObject = "GameObject";

        public static string Button = "Button";

        public static string Image = "Image";
    }
}
