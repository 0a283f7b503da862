/*
 * Holds an embed version and a base asset bundle name, and expands that name into variant bundle
 * names: ".atc8" and then ".dxt5" for each flag that is set, or an empty array when neither is
 * set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Assets
{
	public class EmbedSetting : ScriptableObject
	{
		public int embedVersion = 0;
		[HideInInspector]
		public string assetBundleName;
		public bool hasAtc8;
		public bool hasDxt5;

		public string[] GetAssetBundlesWithVariant()
		{
			List<string> assetBundleList = new List<string>();
			if (hasAtc8)
			{
				assetBundleList.Add(assetBundleName + ".atc8");
			}
			if (hasDxt5)
			{
				assetBundleList.Add(assetBundleName + ".dxt5");
			}
			return assetBundleList.ToArray();
		}
	}
}
