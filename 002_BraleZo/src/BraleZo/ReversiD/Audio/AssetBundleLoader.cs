/*
 * Downloads asset bundles through Unity's WWW cache and merges concurrent requests for the same
 * bundle name. DownloadAndCache builds the URL and hands off to the private coroutine, which
 * registers a LoadCompQueue in loadingBundles. A request for a name already in that list only adds
 * its callbacks to the queue and ends at once. The first request waits for the cache, downloads,
 * calls its own completion callback, broadcasts to the queued listeners, removes the entry and may
 * unload the bundle. Failures go to error callbacks, to the queue's error listeners, or are
 * thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
namespace BraleZo.ReversiD.Audio {
	static class AssetBundleLoader {
		/// <summary>
		/// URL prefix read once in the static constructor from StaticData; every URL built by
		/// GetBudleURLByFileName starts with it.
		/// </summary>
		public static readonly string BUNDLE_PATH;
		public static readonly string EXTENTION = ".unity3d";
		static AssetBundleLoader() {
			BUNDLE_PATH = Models.StaticData.Instance.AssetBundlePath;
		}
		/// <summary>
		/// Name of the bundle whose download most recently started; it is set when the WWW request
		/// is created and is not reset when the request ends.
		/// </summary>
		public static string Current {
			get;
			private set;
		}
		/// <summary>
		/// ignoreOS defaults to true here, so callers that omit it get a URL without the OS
		/// postfix.
		/// </summary>
		public static IEnumerator DownloadAndCache(string bundleName, int assetVersion = 0, bool autoUnload = true, Action<bool, AssetBundle> complete_callback = null, Action<WWW> start_callback = null, Action<string> error_callback = null, bool ignoreOS = true) {
			string bundleURL = GetBudleURLByFileName(bundleName, assetVersion, ignoreOS);
			return _DownloadAndCache(bundleName, bundleURL, assetVersion, true, autoUnload, complete_callback, start_callback, error_callback);
		}
		
		/// <summary>
		/// Pending downloads; an entry lives from the first request until success, failure or the
		/// throw path removes it.
		/// </summary>
		private static List<LoadCompQueue> loadingBundles = new List<LoadCompQueue>();
		
		private static IEnumerator _DownloadAndCache(string bundleName, string bundleURL, int assetVersion = 0, bool useCachingSystem = true, bool autoUnload = true, Action<bool, AssetBundle> complete_callback = null, Action<WWW> start_callback = null, Action<string> error_callback = null) {
			// True when this URL and version are not in Unity's cache yet, which lets callbacks
			// tell a fresh download from a cache hit.
			bool newVersion = !Caching.IsVersionCached(bundleURL, assetVersion);
			// A request that joins a pending entry gets its complete and error callbacks queued;
			// its start callback is never called.
			var queue = loadingBundles.FirstOrDefault(lcq => lcq.Id == bundleName);
			// Matching is by bundle name only, so a second request with a different version or
			// autoUnload joins the first download and gets its bundle.
			if (queue != null) {
				queue.AddListener(complete_callback);
				queue.AddErrorListener(error_callback);
				yield break;
			}
			queue = new LoadCompQueue(bundleName);
			loadingBundles.Add(queue);
			
			// The entry is already registered, so requests arriving during this wait join it.
			while (useCachingSystem && !Caching.ready) {
				yield return null;
			}
			AssetBundle bundle = null;
			using (WWW www = WWW.LoadFromCacheOrDownload(bundleURL, assetVersion)) {
				Current = bundleName;
				if (start_callback != null) {
					start_callback(www);
				}
				while (!www.isDone) {
					yield return null;
				}
				string error = www.error;
				if (string.IsNullOrEmpty(error)) {
					bundle = www.assetBundle;
				} else {
					string errorStr = string.Format("WWWダウンロードにエラーがありました: url:{0} {1}", bundleURL, error);
					if (error_callback != null) {
						error_callback(errorStr);
					} else {
						// With no error callback the download error is thrown from inside the
						// coroutine, after joined callers are told and the queue entry is removed.
						queue.BroadcastError(errorStr);
						queue.Clear();
						loadingBundles.Remove(queue);
						throw new Exception(errorStr);
					}
				}
			}
			// Reached after a reported download error with an error callback, and when the WWW
			// yields no bundle.
			if (bundle == null) {
				// On failure the joined complete listeners are dropped without being called; their
				// error callbacks are called instead.
				queue.BroadcastError("[Bundle] bundle retrieving was failed!\n" + bundleURL);
				queue.Clear();
				loadingBundles.Remove(queue);
				Debug.LogWarning("[Bundle] bundle retrieving was failed!\n" + bundleURL);
				yield break;
			}
			// The requester's own callback runs before any joined listener.
			Complete(bundleName, complete_callback, bundle, autoUnload, newVersion);
			queue.Broadcast(newVersion, bundle, bundleName);
			loadingBundles.Remove(queue);
			// Unload(false) runs after every callback, so callbacks must take what they need from
			// the bundle synchronously.
			if (autoUnload) {
				bundle.Unload(false);
			}
		}
		private static void Complete(string bundleName, Action<bool, AssetBundle> complete_callback, AssetBundle bundle, bool autoUnload, bool newVersion) {
			if (complete_callback != null) {
				complete_callback(newVersion, bundle);
			}
		}
		private static string getPostFix(string fileName) {
			string postFix = string.Empty;
			if (fileName.IndexOf("chara/") == 0) {
				postFix = "_" + UnityUtils.OSTypeStringForChara;
			} else {
				postFix = "_" + UnityUtils.OSTypeString;
			}
			return postFix;
		}
		/// <summary>
		/// Example with ignoreOS false and version 3: "SE_b" becomes BUNDLE_PATH + "SE_b_" +
		/// OSTypeString + ".unity3d?v=3"; names starting with "chara/" use OSTypeStringForChara
		/// instead, and with ignoreOS true the postfix is omitted.
		/// </summary>
		public static string GetBudleURLByFileName(string fileName, int version, bool ignoreOS = false) {
			if (ignoreOS) {
				return string.Format("{0}{1}{2}?v={3}", BUNDLE_PATH, fileName, EXTENTION, version);
			}
			return string.Format("{0}{1}{2}{3}?v={4}", BUNDLE_PATH, fileName, getPostFix(fileName), EXTENTION, version);
		}
		
	}
	/// <summary>
	/// Broadcast nulls the completion list and BroadcastError nulls the error list; the coroutine
	/// removes the entry from loadingBundles right after either, with no yield between, so no
	/// request adds to a nulled list.
	/// </summary>
	class LoadCompQueue {
		private List<Action<bool, AssetBundle>> callbacks = new List<Action<bool, AssetBundle>> ();
		private List<Action<string>> errorCallbacks = new List<Action<string>> ();
		
		internal void AddErrorListener(Action<string> callback) {
			errorCallbacks.Add(callback);
		}
		
		/// <summary>
		/// Nulling the list before invoking makes a second BroadcastError a no-op; null callbacks
		/// from callers without an error handler are skipped.
		/// </summary>
		internal void BroadcastError(string error) {
			if (errorCallbacks == null) {
				return;
			}
			var list = errorCallbacks;
			errorCallbacks = null;
			list.ForEach((callback) => {
				if (callback != null)
					callback(error);
			});
		}
		
		internal LoadCompQueue(string id) {
			Id = id;
		}
		
		public string Id { get; private set; }
		
		internal void AddListener(Action<bool, AssetBundle> callback) {
			callbacks.Add(callback);
		}
		
		internal void Broadcast(bool newVersion, AssetBundle bundle, string bundleName) {
			if (callbacks == null) {
				return;
			}
			callbacks.ForEach((callback) => {
				if (callback != null)
					callback(newVersion, bundle);
			});
			Clear();
		}
		
		/// <summary>
		/// Only the completion list is cleared; the error list stays until BroadcastError.
		/// </summary>
		internal void Clear() {
			callbacks = null;
		}
		
	}
}
