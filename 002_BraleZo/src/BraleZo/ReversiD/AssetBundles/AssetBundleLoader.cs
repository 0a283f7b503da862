/*
 * Loads asset bundles through Unity's WWW cache, or from the registry when it already holds the
 * bundle. Each bundle name in flight gets one LoadCompQueue entry in loadingBundles. A second
 * request for the same name only adds its completion callback to that entry and ends at once. Its
 * start and error callbacks are never used. When the load succeeds, the first requester's callback
 * runs through Complete, then the queued listeners run through Broadcast, and then the entry is
 * removed. When the load fails, the entry is cleared and removed, and no listener is called, so a
 * later request starts a fresh load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Models;
using UniLinq;

namespace BraleZo.ReversiD.AssetBundles {
	public static class AssetBundleLoader {
		public static readonly string EXTENTION = ".unity3d";

		/// <summary>
		/// Holds one entry per bundle name still loading. The duplicate check and the removals on
		/// success and failure keep this list to at most one entry per name.
		/// </summary>
		static List<LoadCompQueue> loadingBundles = new List<LoadCompQueue>();

		/// <summary>
		/// Set only when a WWW load actually starts. A registry hit leaves it unchanged, and
		/// nothing ever resets it.
		/// </summary>
		public static string Current{private set; get;}

		public static IEnumerator DownloadAndCache(AssetVersion assetVersion, bool autoUnload = true, Action<AssetBundle> complete_callback = null, Action<WWW> start_callback = null, Action<string> error_callback = null){
			return _DownloadAndCache(assetVersion, autoUnload, complete_callback, start_callback, error_callback);
		}
		static IEnumerator _DownloadAndCache(AssetVersion assetVersion, bool autoUnload = true, Action<AssetBundle> complete_callback = null, Action<WWW> start_callback = null, Action<string> error_callback = null){
			var useCachingSystem	= !assetVersion.IsEmbed;
			var bundleName			= assetVersion.Bundle;
			var bundleURL 			= GetBudleURLByFileName(assetVersion.Bundle, assetVersion.IsEmbed, assetVersion.Version);

			//既に同じバンドルがダウンロード待ちのキューにあれば、ダウンロードはしない。
			var loadCompQueue		= loadingBundles.FirstOrDefault(lcq=>lcq.Id == bundleName);
			if( loadCompQueue != null ){
				loadCompQueue.AddListener(complete_callback);
				yield break;
			}
			loadCompQueue = new LoadCompQueue(bundleName);
			loadingBundles.Add( loadCompQueue );

			while( useCachingSystem && !Caching.ready )yield return null;
			AssetBundle bundle = null;

			if( AssetBundleRegistory.HasBundle (assetVersion) ) {
				bundle = AssetBundleRegistory.GetBundle(assetVersion);
			} else {
				// The version is passed as the cache version, so raising it makes Unity fetch the
				// bundle again instead of reusing the cached copy.
				using (var www = WWW.LoadFromCacheOrDownload(bundleURL, assetVersion.Version)) {
					Current = bundleName;
					if( start_callback != null )start_callback (www);
					while (!www.isDone) yield return null;

					string error = www.error;

					if (String.IsNullOrEmpty(error)) {
						bundle = www.assetBundle;
					} else {
						string errorStr = string.Format("WWWダウンロードにエラーがありました: url:{0} {1}", bundleURL, error);
						if (error_callback != null) {
							error_callback (errorStr);
						} else {
							// Without an error callback, a failed download throws. The queue entry
							// is freed first so a later request can try again.
							loadCompQueue.Clear();
							loadingBundles.Remove(loadCompQueue);
							throw new Exception(errorStr);
						}
					}
				}
			}
			// Reached with a null bundle when error_callback handled a WWW error, or when the
			// registry or WWW returned nothing. The queue is cleared first, so waiting listeners
			// are dropped rather than called with null.
			if( bundle == null ){
				loadCompQueue.Clear();
				loadingBundles.Remove(loadCompQueue);
				Debug.LogError("[Bundle] bundle retrieving was failed!\n"+bundleURL);
				yield break;
			}

			// Both callback paths run before the optional unload below, so they must take what
			// they need from the bundle synchronously.
			Complete(assetVersion, complete_callback, bundle, autoUnload);

			loadCompQueue.Broadcast(bundle, bundleName);
			loadingBundles.Remove(loadCompQueue);

			if ( autoUnload ) {
				// Unload(false) releases the bundle but keeps objects already loaded from it.
				// Since Complete registers only when autoUnload is false, RemoveAndUnload here
				// mostly matters for a bundle that came from the registry.
				bundle.Unload(false);
				AssetBundleRegistory.RemoveAndUnload(assetVersion, false);
			}
		}

		static void Complete(AssetVersion assetVersion, Action<AssetBundle> complete_callback, AssetBundle bundle, bool autoUnload){
			if (!autoUnload) {
				AssetBundleRegistory.Add(assetVersion, bundle);
			}
			if (complete_callback != null) {
				complete_callback (bundle);
			}
		}


		/// <summary>
		/// For example, "chara/a1" gets "_" plus OSTypeStringForChara, while "bg/a1" gets "_" plus
		/// OSTypeString. The prefix must be at index 0 to count.
		/// </summary>
		static string getPostFix( string fileName ) {
			string result = string.Empty;
			if( fileName.IndexOf("chara/") == 0 ) {
				result = "_"+UnityUtils.OSTypeStringForChara;
			}else{
				result = "_"+UnityUtils.OSTypeString;
			}
			return result;
		}

		//// WWW.LoadFromCacheOrDownload 専用 Bundlename
		public static string GetBudleURLByFileName(string fileName, bool embed, int version) {
			if (!embed) {
				return string.Format ("{0}{1}{2}{3}?v={4}", 
					StaticData.Instance.AssetBundlePath, 
					fileName, 
					getPostFix(fileName),
					EXTENTION,
					version);
			}
			return string.Format ("{0}{1}/{2}{3}{4}", 
				                      (UnityUtils.OSTypeString == "ios" || UnityEngine.Application.isEditor) ? "file://" : string.Empty, 
				                      UnityEngine.Application.streamingAssetsPath,
				                      fileName,
				                      getPostFix (fileName),
				                      EXTENTION);
		}
	}

	/// <summary>
	/// Collects completion callbacks from duplicate requests while the first request for the same
	/// bundle is still loading.
	/// </summary>
	class LoadCompQueue
	{
		List<Action<AssetBundle>> callbacks = new List<Action<AssetBundle>>();

		internal LoadCompQueue(string id)
		{
			Id = id;
		}
		public string Id{private set;get;}

		internal void AddListener(Action<AssetBundle> callback)
		{
			callbacks.Add(callback);
		}
		internal void Broadcast(AssetBundle bundle, string bundleName)
		{
			// After Clear, callbacks is null, so a second Broadcast does nothing. Null entries are
			// skipped because callers may pass a null completion callback.
			if( callbacks == null )return;
			callbacks.ForEach(callback=>{
				if( callback != null ) callback(bundle);
			});
			Clear();
		}
		internal void Clear()
		{
			callbacks = null;
		}
	}

}
