/*
 * Picks the start view implementation for the current device: the three-layer view when the device
 * model matches an entry in static data, otherwise the regular view. Either choice falls back to
 * an EmptyPvPStartView when creation returns null.
 */
using System;
using System.Linq;
using UnityEngine;

namespace BraleZo.ReversiD.Presentations
{
	public class PvPStartFactory : MonoBehaviour
	{
	    static public IPvPStartView CreatePvPStartView()
	    {
	        var view = Is3LayersEnable
	                       ? (IPvPStartView)PvPStartView3Layers.Create() 
	                       : PvPStartView.Create(); 

	        // Callers therefore always get a usable view, even when the chosen Create returns
	        // null.
	        return view ?? new EmptyPvPStartView();
	    }

	    private static bool Is3LayersEnable
	    {
	        get
	        {
	            // Lowercases the device model and strips hyphens before a substring search, so a
	            // listed model "ab12" matches a device reporting "AB-12X".
	            return Models.StaticData.Instance.PvPCutin3Layer.SystemInfoModelList
                    .Any(x => SystemInfo.deviceModel.ToLower().Replace("-", string.Empty).IndexOf(x.DeviceModel.ToLower()) >= 0);
	        }
	    }
	}
}
