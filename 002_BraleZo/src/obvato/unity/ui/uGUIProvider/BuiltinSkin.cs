using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Default builtin resources for uGUI.
/// </summary>
namespace obvato.unity.ui.uGUIProvider
{
    /// <summary>
    /// Builtin skin in uGUI
    /// </summary>
    public class BuiltinSkin
    {
        /// <summary>
        /// Standard sprite for GUI
        /// </summary>
        public const string UISprite = "UI/Skin/UISprite.psd";

        /// <summary>
        /// Background for GUI
        /// </summary>
        public const string Background = "UI/Skin/Background.psd";

        /// <summary>
        /// Background of Inputfiled
        /// </summary>
        public const string InputFieldBackground = "UI/Skin/InputFieldBackground.psd";

        /// <summary>
        /// Knob for sliders/scrollbars
        /// </summary>
        public const string Knob = "UI/Skin/Knob.psd";

        /// <summary>
        /// Checkmark for toggles
        /// </summary>
        public const string Checkmark = "UI/Skin/Checkmark.psd";
    }
}
