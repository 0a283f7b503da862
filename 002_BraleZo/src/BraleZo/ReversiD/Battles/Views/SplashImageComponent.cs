/*
 * Reads and writes the floats _Position and _Alpha on the component's Material through two
 * properties, so every get or set goes straight to the shader value.
 */
using obvato.unity.ui.uGUIProvider.Component;
using UnityEngine;
using UnityEngine.UI;

namespace BraleZo.ReversiD.Battles.Views
{
	public class SplashImageComponent : uGUIRawImageComponent
	{
		public SplashImageComponent()
		{
		}

        public float ImagePosition
		{
			get
			{
                return Material.GetFloat("_Position");
			}
			set
			{
                Material.SetFloat("_Position", value);
			}
		}

        public float ImageAlpha
		{
			get
			{
                return Material.GetFloat("_Alpha");
			}
			set
			{
                Material.SetFloat("_Alpha", value);
			}
		}
	}
}
