/*
 * Loads one special-cell asset per BattleExternalResource value into a static cache and hands out
 * instantiated copies of them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Battles.Views
{
    public static class SpecialCellLoader
    {
        /// <summary>
        /// Null until InitializeExternalResources runs, and null again after ClearAll. Instantiate
        /// with any id other than NONE needs it filled.
        /// </summary>
        private static Dictionary<BattleExternalResource, Object> externalCache;

        public static IEnumerator InitializeExternalResources()
        {
            externalCache = new Dictionary<BattleExternalResource, Object>();
            foreach (BattleExternalResource id in System.Enum.GetValues(typeof(BattleExternalResource)))
            {
                // NONE has no asset; it is skipped here and yields null in Instantiate.
                if (id == BattleExternalResource.NONE) continue;
                var ao = AssetBundleUtils.LoadSpecialCell(id.ToString());
                // Assets load one after another, each awaited before the next starts.
                yield return ao;
                externalCache[id] = ao.GetAsset<Object>();
            }
        }

        public static T Instantiate<T>(BattleExternalResource id) where T : Object
        {
            return id == BattleExternalResource.NONE ? null : (T)Object.Instantiate(externalCache[id]);
        }

        public static void ClearAll()
        {
            externalCache = null;
            AssetBundleUtils.UnloadSpecialCell();
        }
    }
}
