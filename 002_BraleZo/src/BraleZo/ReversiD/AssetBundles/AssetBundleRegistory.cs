/*
 * Keeps loaded asset bundles in a static dictionary keyed by AssetVersion and releases them
 * together with the SWF data built from them. Loaders add bundles through Add. DisposeBundle and
 * its batch callers detach a bundle from the MovieClipPlayer root resource loader, unload its SWF,
 * then unload and forget the bundle. DisposeBundle never releases versions in the essential SWF
 * preset. The battle cleanup methods pick bundles by substrings of their names, log what was freed
 * and what remains, and finish with Resources.UnloadUnusedAssets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BraleZo.ReversiD.Utils;
using UnityEngine;
using Object = UnityEngine.Object;
using pumpkin.swf;

namespace BraleZo.ReversiD.AssetBundles
{
	public static class AssetBundleRegistory
	{
		private static readonly Dictionary<AssetVersion, AssetBundle> Bundles =
						 new Dictionary<AssetVersion, AssetBundle>();

		public static bool HasBundle(AssetVersion assetVersion)
		{
			// A key without a value counts as absent, so GetBundle and DisposeBundle ignore it
			// even when it is in the dictionary.
			return Bundles != null
				&& Bundles.ContainsKey(assetVersion)
				&& assetVersion.HasValue;
		}

		internal static AssetBundle GetBundle(AssetVersion assetVersion)
		{
			return HasBundle(assetVersion) ? Bundles[assetVersion] : null;
		}

		public static void DisposeBundleAll(bool alsoDestroyInstance = true)
		{
			if (Bundles == null) return;
			Debug.Log(string.Format("[Bundle] DisposeBundleAll : インスタンスも破棄:{0}", alsoDestroyInstance));
			Bundles.Keys.ToList().ForEach(assetVersion =>
			{
				//ToList()でコレクション変更後の列挙ができないのを回避
				DisposeBundle(assetVersion, alsoDestroyInstance);
			});
		}

		public static void DisposeBundle(AssetVersion assetVersion, bool alsoDestroyInstance = true)
		{

			if (!assetVersion.HasValue)
			{
				return;
			}

			if (!HasBundle(assetVersion))
			{
				return;
			}

			// Essential SWF bundles are never released here, so batch disposal leaves them in
			// place.
			if (AssetsVersions.Instance.PRESET_SWF_ESSENTIAL.Contains(assetVersion))
			{
				return;
			}

			AssetBundle bundle = GetBundle(assetVersion);
			// A registered null entry is dropped from the dictionary without any unload.
			if (bundle == null)
			{
				Debug.LogError(string.Format("X [Bundle] <<{0}>>はリストに存在するがnull", assetVersion));
				Bundles.Remove(assetVersion);
				return;
			}

			BuiltinResourceLoader resourceLoader = MovieClipPlayer.rootResourceLoader as BuiltinResourceLoader;

			// Loops rather than removing once, so the bundle is detached even if the root loader
			// holds it more than once.
			while (resourceLoader != null && resourceLoader.bundles != null
				&& resourceLoader.bundles.Contains(bundle))
			{
                resourceLoader.removeAssetBundle(bundle);
            }

			string resultSWFURI_for_BundlePath = ToSwfURI(assetVersion.Bundle);
			if (resourceLoader != null) resourceLoader.unloadSWF(resultSWFURI_for_BundlePath);

			// Only paths of the form swf/.../name.swf also get their SWF disposed through
			// UniSWFUtils.
			Match extion = new Regex(@"swf/(.*/)?(?<nm>.*?)\.swf").Match(resultSWFURI_for_BundlePath);
			if (extion.Success)
			{
				var removed_swfURI = UniSWFUtils.DisposeSWF(assetVersion);
			}
			RemoveAndUnload(assetVersion, alsoDestroyInstance);
		}

		private static string ToSwfURI(string bundleName)
		{
			string resultSWFURI = bundleName.Replace('@', '/');
            resultSWFURI = resultSWFURI.Replace("editor/", string.Empty);
			resultSWFURI = resultSWFURI.Replace("ios/", string.Empty);

            // Android の texture フォルダは、texture を dxt5 ETC2 のどちらで圧縮したかによって異なるため
            // バンドル名から該当箇所を除去する。
			resultSWFURI = resultSWFURI.Replace("android" + UnityUtils.TextureTypeSuffixByGPU + "/", string.Empty);

            return resultSWFURI;
		}

		internal static void Add(AssetVersion assetVersion, AssetBundle assetBundle)
		{
			if (Bundles == null) return;

			// A duplicate add only logs a warning, and the first bundle stays registered.
			if (Bundles.ContainsKey(assetVersion))
			{
				Debug.LogWarning(string.Format("{0}はすでにキャッシュされている" ,assetVersion.Bundle));
			}
			else
			{
				Bundles.Add(assetVersion, assetBundle);
			}
		}

		public static void RemoveAndUnload(AssetVersion assetVersion, bool alsoDestroyInstance)
		{
			AssetBundle bundle = GetBundle(assetVersion);
			if (bundle != null)
			{
				// With alsoDestroyInstance true, Unity also destroys objects already loaded from
				// the bundle.
				bundle.Unload(alsoDestroyInstance);
			}

			if (Bundles.ContainsKey(assetVersion))
			{
				Bundles.Remove(assetVersion);
			}

		}

		public static void DisposeBattleParticle()
		{
			if (Bundles == null) return;
			string log = "[Bundle] --------------- バトルパーティクルのバンドルを破棄する -------------";

			// Keys are copied first because DisposeBundle removes entries during the loop.
			List<AssetVersion> keys = new List<AssetVersion>(Bundles.Keys);

			keys.Where(info => info.Bundle.Contains("battle_particle"))
				.ToList()
				.ForEach(
					bname =>
						{
							log += string.Format("\n{0}", bname);
							DisposeBundle(bname);
						});

			log += "\n----------------- 保持しているバンドル ------------------";
			Bundles.Keys.ToList()
				.ForEach(
					bname =>
						{
							log += string.Format("\n{0}", bname);
						});
			log += "\n------------------------------";
			Debug.Log(log);
			// Runs after the bundles are unloaded so that assets no longer referenced by them can
			// be freed.
			UnityEngine.Resources.UnloadUnusedAssets();
		}

		public static void UnLoadAllBattleBundle()
		{
			string log = "[Bundle] --------------- 以下のバンドルを破棄する -------------";

			List<AssetVersion> keys = new List<AssetVersion>(Bundles.Keys);

			// These are substring matches, so battle_particle bundles are included too, while
			// essential SWF bundles are still kept by DisposeBundle.
			keys.Where(
				info =>
					info.Bundle.Contains("battle_")
					|| info.Bundle.Contains("common_")
					|| info.Bundle.Contains("sfx_btl")
					|| info.Bundle.Contains("voice_")
					|| info.Bundle.Contains("piece_")
					|| info.Bundle.Contains("boss_")
				)
				.ToList()
				.ForEach(
					info =>
					{
						DisposeBundle(info);
						log += string.Format("\n{0}", info.Bundle);
					});

			List<AssetVersion> needUnLoadBundles = new List<AssetVersion>();
			// These names contain common@ rather than common_, so the filter above does not select
			// them, and their SWF data is freed directly.
			needUnLoadBundles.Add(AssetsVersions.Instance.GetAssetVersion(AssetType.SWF, "common@skillIcon.swf"));
			needUnLoadBundles.Add(AssetsVersions.Instance.GetAssetVersion(AssetType.SWF, "common@numbers.swf"));
			needUnLoadBundles.Add(AssetsVersions.Instance.GetAssetVersion(AssetType.SWF, "common@piece.swf"));

			needUnLoadBundles.ForEach(av => UniSWFUtils.DisposeSWF(av));

			log += "\n----------------- 保持しているバンドル ------------------";
			Bundles.Keys.ToList()
				.ForEach(
					bname =>
					{
						log += string.Format("\n{0}", bname);
					});
			log += "\n------------------------------";
			Debug.Log(log);
			UnityEngine.Resources.UnloadUnusedAssets();
		}
	}
}
