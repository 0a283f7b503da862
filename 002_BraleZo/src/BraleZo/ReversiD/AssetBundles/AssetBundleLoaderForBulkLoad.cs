/*
 * Downloads one asset bundle through Unity's WWW cache, or reuses a registered copy, and passes it
 * to an optional callback. A caller runs LoadingBundleStart once, polls CheckLoadProgress until it
 * returns true, then calls Destroy. A static list shared by every instance records the versions
 * being fetched. A finished bundle is either unloaded at once or kept in AssetBundleRegistory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BraleZo.ReversiD.AssetBundles
{
	/// <summary>
	/// アセットバンドルローダ
	/// </summary>
	public class AssetBundleLoaderForBulkLoad
	{
		private AssetVersion _assetVersion;

		private bool autoUnload;
		private Action<AssetBundle> complete_callback;
		private bool isDoLoad;
		private WWW www;

		public AssetBundleLoaderForBulkLoad(AssetVersion assetVersion, bool autoUnload = true, Action<AssetBundle> complete_callback = null)
		{
			this._assetVersion = assetVersion;
			this.autoUnload = autoUnload;
			this.complete_callback = complete_callback;
		}

		/// <summary>
		/// Shared by all loaders. An entry is removed only when CheckLoadProgress finishes a
		/// download.
		/// </summary>
		private static List<AssetVersion> loadingBundles = new List<AssetVersion>();

		/// <summary>
		/// ロード開始
		/// </summary>
		public bool LoadingBundleStart()
		{
			if (loadingBundles.Contains(_assetVersion))
			{
				// Only reached when another loader already listed this version. A registered copy
				// goes to the callback without any download.
				if (AssetBundleRegistory.HasBundle(_assetVersion))
				{
					//待機中に読み込みが完了してた場合分
					Complete(_assetVersion, complete_callback, AssetBundleRegistory.GetBundle(_assetVersion), autoUnload);
					this.isDoLoad = false;
					return this.isDoLoad;
				}
			}
			else
			{
				loadingBundles.Add(_assetVersion);
			}

			if (AssetBundleRegistory.HasBundle(_assetVersion))
			{
				this.isDoLoad = false;
				return this.isDoLoad;
			}

			var path = AssetBundleLoader.GetBudleURLByFileName(_assetVersion.Bundle, _assetVersion.IsEmbed, _assetVersion.Version);
			// The version number is the cache key, so a changed version forces a new download.
			this.www = WWW.LoadFromCacheOrDownload(path, _assetVersion.Version);
			this.isDoLoad = true;
			return this.isDoLoad;
		}

		/// <summary>
		/// ロード待機
		/// </summary>
		public bool CheckLoadProgress()
		{
			// True when LoadingBundleStart found the bundle already registered, so there is no WWW
			// to poll.
			if (!isDoLoad) return true;

			if (this.www.isDone && this.www.error == null)
			{
				AssetBundle bundle = this.www.assetBundle;

				Complete(_assetVersion, complete_callback, bundle, autoUnload);
				loadingBundles.Remove(_assetVersion);
				return true;
			}
			else if (this.www.error != null)
			{
				// A failed download throws instead of returning false, and the version stays in
				// the shared list.
				throw new Exception(string.Format("WWW ダウンロードエラー: {0} \n{1}", this.www.error, this.www.url));
			}
			return false;
		}

		private static void Complete(AssetVersion version, Action<AssetBundle> complete_callback, AssetBundle bundle, bool autoUnload)
		{
			if (complete_callback != null)
				complete_callback(bundle);

			complete_callback = null;

			// With autoUnload the bundle is released right after the callback and keeps its loaded
			// assets, so it is never registered.
			if (autoUnload)
			{
				bundle.Unload(false);
			}
			else
			{
				AssetBundleRegistory.Add(version, bundle);
			}
		}

		/// <summary>
		/// 破棄 
		/// </summary>
		public void Destroy()
		{
			// www stays null if no download was started.
			if (this.www != null)
				this.www.Dispose();
			this.www = null;
		}
	}
}
