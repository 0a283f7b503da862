/*
 * Wraps a raw image so its material's _Position and _Alpha shader floats behave as plain float
 * properties that callers can read and assign.
 */
using obvato.unity.ui.uGUIProvider.Component;

namespace BraleZo.ReversiD.Views
{
	public class SplashImageComponent : uGUIRawImageComponent
    {
        public SplashImageComponent()
        {
            return;
        }

        public float ImagePosition
        {
            get { return this.Material.GetFloat("_Position"); }
            set
            {
                this.Material.SetFloat("_Position", value);
                return;
            }
        }

        /// <summary>
        /// No value is stored in the component; each get and set goes straight to the material.
        /// </summary>
        public float ImageAlpha
        {
            get { return this.Material.GetFloat("_Alpha"); }
            set
            {
                this.Material.SetFloat("_Alpha", value);
                return;
            }
        }
	}
}
