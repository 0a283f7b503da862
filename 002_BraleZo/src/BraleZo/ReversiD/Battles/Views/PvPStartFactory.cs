/*
 * Picks the three-layer PvP start view when the device model matches an entry in static data, and
 * otherwise picks the standard view. If the chosen Create call returns null, it hands back an
 * EmptyPvPStartView instead, so callers never get null.
 */
using System;
using BraleZo.ReversiD.Models;
using UnityEngine;
using Linq = UniLinq;

namespace BraleZo.ReversiD.Battles.Views
{
    /// <summary>
    /// PVPオープニング文字演出を、端末によって切り替えるファクトリクラス
    /// </summary>
    public class PvPStartFactory : MonoBehaviour
    {
        public static IPvPStartView CreatePvPStartView()
        {
            var pvpStart = Is3LayersEnable
                                        ? (IPvPStartView)PvPStartView3Layers.Create()
                                        : PvPStartView.Create();

            if (pvpStart == null)
                pvpStart = new EmptyPvPStartView();

            return pvpStart;
        }

        /// <summary>
        /// 3Layerの演出を使う場合はtrueを返すように
        /// </summary>
        private static bool Is3LayersEnable
        {
            get
            {
                // The device model is lowercased and stripped of hyphens, then searched for each
                // entry's lowercased model. For example, "SM-G930F" becomes "smg930f", which
                // contains "smg930". An empty list gives false.
                return
                    Linq.Enumerable.Any(
                        ReversiD.Models.StaticData.Instance.PvPCutin3Layer.SystemInfoModelList,
                        x => SystemInfo.deviceModel.ToLower().Replace("-", string.Empty).IndexOf(x.DeviceModel.ToLower()) >= 0
                    );
            }
        }
    }
}
