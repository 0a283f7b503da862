/*
 * Exposes two shader floats of the raw image's material, _Position and _Alpha, as properties; each
 * get or set goes straight to the material.
 */
using UnityEngine;

using BraleZo.ReversiD.Common;
using obvato.unity.ui.uGUIProvider;
using obvato.unity.ui.uGUIProvider.Component;
public class SplashImageComponent : uGUIRawImageComponent 
{
	#region properties
	public float ImagePosition { get { return this.Material.GetFloat("_Position"); } set { this.Material.SetFloat("_Position", value); } }
	public float ImageAlpha { get { return this.Material.GetFloat("_Alpha"); } set { this.Material.SetFloat("_Alpha", value); } }
	#endregion
}
