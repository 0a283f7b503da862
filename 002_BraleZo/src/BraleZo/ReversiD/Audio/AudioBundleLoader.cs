/*
 * Downloads audio asset bundles and copies their contents to local files. LoadAssetsJSONFile must
 * run first: it fills mVersions from the "deal_audio" category of a JSON list, and VersionAt reads
 * that table for every later bundle. LoadProjectBundle then saves the project JSON to a persistent
 * path and sets ProjectCompleted, which PreloadPrimaryAudioBundles requires before it loads SE,
 * BGM and jingle bundles one after another. Voice bundles are loaded on demand and kept loaded for
 * the caller. Every download goes through AssetBundleLoader, and the public flags report
 * completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using SimpleJSON;
using BraleZo.ReversiD.Utils;
using System.Linq;

namespace BraleZo.ReversiD.Audio {

	public static class AudioBundleLoader {
		/// <summary>
		/// Each flag is reset to false when its load begins and becomes true only on success, so a
		/// failure leaves it false.
		/// </summary>
		public static bool AssetsJSONCompleted { get; private set; }
		public static bool ProjectCompleted { get; private set; }
		public static bool PreloadPrimaryAudioCompleted { get; private set; }
		
		/// <summary>
		/// Serial routine for the primary preload, kept so StopLoad can stop it.
		/// </summary>
		private static Routine mAudioTask;
		/// <summary>
		/// Bundle file name to version; null until an assets JSON has been parsed, and VersionAt
		/// dereferences it.
		/// </summary>
		private static Dictionary<string, int> mVersions;
		/// <summary>
		/// errorCallback is called after the download coroutine finishes if the version table was
		/// not filled.
		/// </summary>
		public static void LoadAssetsJSONFile(string url, Action errorCallback) {
			Debug.Log("<color=lime>assets.jsonのロード - 開始.</color>\n" + url);
			UnityUtils.StartCoroutine(Routine.Serial(
				LoadAssetsJSONFile(url)
				, Routine.Func(() => {
					Debug.Log("<color=lime>assets.jsonのロード - 完了.</color>\n" + AssetsJSONCompleted);
					if (!AssetsJSONCompleted) {
						errorCallback();
					}
				})));
		}
		
		public static void LoadProjectBundle(Action<string> errorCallback) {
			ProjectCompleted = false;
			// VersionAt strips the path, so this bundle's version is looked up under
			// "deal_json_b".
			string projectBundleName = "deal/android/deal_json_b";
			Debug.Log("<color=lime>DeALのjsonのアセットバンドルのロード - 開始.</color>\n" + projectBundleName);
			int version = VersionAt(projectBundleName);
			// autoUnload is true, so the main asset is read inside this callback, before
			// AssetBundleLoader unloads the bundle.
			Load(projectBundleName, version, true, delegate(bool newVersion, AssetBundle bundle) {
				string currentJSONDir = Path.GetDirectoryName(AudioReady.PERSISTANT_PROJECT_JSON_PATH);
				string savePath = AudioReady.PERSISTANT_PROJECT_JSON_PATH;
				if (!Directory.Exists(currentJSONDir)) {
					Directory.CreateDirectory(currentJSONDir);
				}
				// The file is rewritten when the bundle was freshly downloaded or the saved copy
				// is missing; a cache hit with an existing file leaves it as is.
				if (newVersion || !File.Exists(savePath)) {
					Debug.Log(string.Format("<color=lime>取得したDeALのjson - 保存.\n{0}</color>", savePath));
					File.WriteAllText(savePath, bundle.mainAsset.ToString());
				}
				// Set only on success; on error ProjectCompleted stays false and
				// PreloadPrimaryAudioBundles refuses to run.
				ProjectCompleted = true;
			}, delegate(string error) {
				if (errorCallback != null) {
					errorCallback(error);
				}
			});
		}
		
		public static void PreloadPrimaryAudioBundles() {
			PreloadPrimaryAudioCompleted = false;
			if (!ProjectCompleted) {
				Debug.LogError("DeALのjsonがロードされていません.\n");
				return;
			}
			// SE, BGMs and jingles load in sequence, and the flag is set after all three finish,
			// failed bundles included, since their loaders just stop waiting on error.
			mAudioTask = Routine.Serial(
				LoadSE()
				, LoadBGMs()
				, LoadJINGLEs()
				, Routine.Func(() => {
					PreloadPrimaryAudioCompleted = true;
				})
			);
			UnityUtils.StartCoroutine(mAudioTask);
		}
		
		
		public static IEnumerator LoadTitleCallBundle() {
			var audio = AudioConfig.Data(JINGLE.TITLECALL);
			return LoadJingle(audio);
		} 
		
		public static void LoadVoiceBundle(string bundleName, string cardId, Action<AssetBundle> completeCallback, Action<string> errorCallback) {
			var bundleNamePath = "deal/android/";
			var voiceVersion = CardVersions.VoiceAt(cardId);
			// autoUnload is false, so the bundle stays loaded after this callback and is handed to
			// completeCallback for the caller to unload.
			Load(bundleNamePath + bundleName, voiceVersion, false, delegate(bool newVersion, AssetBundle bundle) {
				bundle.LoadAll().ToList().ForEach(delegate(UnityEngine.Object asset) {
					// Every asset whose name lacks "actorBtn" is treated as a TextAsset and
					// written to bundleName/assetName.
					if (!asset.name.Contains("actorBtn")) {
						TextAsset a = asset as TextAsset;
						string str = bundleName + "/" + asset.name;
						CopyFileIfRequired(newVersion, str, a.bytes);
					}
				});
				completeCallback(bundle);
			}, delegate(string error) {
				if (errorCallback != null) {
					errorCallback(error);
				}
			});
		}
		
		/// <summary>
		/// Downloads already started by Load run as separate coroutines; stopping here leaves
		/// PreloadPrimaryAudioCompleted false.
		/// </summary>
		public static void StopLoad() {
			UnityUtils.StopCoroutine(mAudioTask);
		}
		
		private static IEnumerator LoadSE() {
			Debug.Log("<color=lime>SEのアセットバンドルロード - 開始.</color>\n");
			bool loading = true;
			string bundleName = "deal/android/SE_b";
			int version = VersionAt(bundleName);
			bool isNewVersion = false;
			AssetBundle seBundle = null;
			Load(bundleName, version, false, delegate(bool newVersion, AssetBundle bundle) {
				isNewVersion = newVersion;
				seBundle = bundle;
				loading = false;
			}, delegate(string error) {
				loading = false;
			});
			while (loading) yield return null;
			if (seBundle != null) {
				// Drives the inner iterator by hand, one frame per step, inside this coroutine
				// instead of starting another one.
				var it = CopySEs(isNewVersion, seBundle);
				while (it.MoveNext()) yield return null;
				// Unload(true) runs after all SE files are copied, since the TextAssets come from
				// this bundle.
				seBundle.Unload(true);
			}
		}
		
		private static IEnumerator CopySEs(bool isNewVersion, AssetBundle seBundle) {
			if (seBundle == null) {
				yield break;
			}
			var data = seBundle.LoadAll();
			int total = data.Length;
			int current = 0;
			while (current < total) {
				var o = data[current];
				current++;
				TextAsset text = o as TextAsset;
				string res = "SE/" + o.name;
				// Yields a frame only after an actual write, so unchanged files are checked
				// without pausing; each asset goes to SE/name.
				bool required = CopyFileIfRequired(isNewVersion, res, text.bytes);
				if (required) {
					yield return null;
				}
			}
		}
		
		private static IEnumerator LoadBGMs() {
			// Bundles load one at a time in the BGM bank's order, each awaited before the next
			// starts.
			var bgms = AudioConfig.Banks[AUDIO_BANK.BGM];
			int total = bgms.Count;
			Debug.Log("<color=lime>" + total + "個のBGMのアセットバンドルロード - 開始.</color>\n");
			int i = 0;
			while (i < total) {
				var audio = bgms[i];
				var it = LoadBGM(audio);
				while (it.MoveNext()) yield return null;
				i++;
			}
		}
		
		private static IEnumerator LoadBGM(AudioData audio) {
			if (audio == null) {
				yield break;
			}
			bool loading = true;
			string bundleNamePath = "deal/android/";
			string resName = audio.ResourceName;
			// Slashes become underscores, so a resource "a/b" maps to bundle "deal/android/a_b"
			// and version key "a_b".
			string bundleName = bundleNamePath + resName.Replace('/', '_');
			int version = VersionAt(bundleName);
			// The bundle is auto-unloaded after this callback, so its main asset bytes are copied
			// here.
			Load(bundleName, version, true, delegate(bool newVersion, AssetBundle bundle) {
				if(bundle != null) {
					TextAsset text = bundle.mainAsset as TextAsset;
					if(text != null) {
						CopyFileIfRequired(newVersion, audio.ResourceNameWithExtension, text.bytes);
					}
				}
				loading = false;
			}, delegate(string error) {
				loading = false;
			});
			while (loading) {
				yield return null;
			}
		}
		private static IEnumerator LoadJINGLEs() {
			var jingles = AudioConfig.BundleJingles;
			int total = jingles.Count;
			Debug.Log("<color=lime>" + total + "個のJINGLEのアセットバンドルロード - 開始.</color>\n");
			int i = 0;
			while (i < total) {
				var audio = jingles[i];
				var it = LoadJingle(audio);
				while (it.MoveNext()) yield return null;
				i++;
			}
		}
		/// <summary>
		/// Same steps as LoadBGM for jingle data; LoadTitleCallBundle reuses it for the title call.
		/// </summary>
		private static IEnumerator LoadJingle(AudioData audio) {
			if (audio == null) {
				yield break;
			}
			bool loading = true;
			string bundleNamePath = "deal/android/";
			string resName = audio.ResourceName;
			string bundleName = bundleNamePath + resName.Replace('/', '_');
			int version = VersionAt(bundleName);
			Load(bundleName, version, true, delegate(bool newVersion, AssetBundle bundle) {
				if(bundle != null) {
					TextAsset text = bundle.mainAsset as TextAsset;
					if(text != null) {
						CopyFileIfRequired(newVersion, audio.ResourceNameWithExtension, text.bytes);
					}
				}
				loading = false;
			}, delegate(string error) {
				loading = false;
			});
			while (loading) {
				yield return null;
			}
		}
		/// <summary>
		/// Only the first node whose Category is "deal_audio" is read; its Assets fill mVersions by
		/// Name, a later duplicate Name overwriting an earlier one.
		/// </summary>
		private static IEnumerator LoadAssetsJSONFile(string url) {
			AssetsJSONCompleted = false;
			Debug.Log(string.Format("[Bundle] {0}からバージョンファイルを読み込み", url));
			WWW www = new WWW(url);
			yield return www;
			if (www.error != null) {
				Debug.LogError(url + " ダウンロード失敗");
				AssetsJSONCompleted = false;
				yield break;
			}
			string versionText = www.text;
			// The table is replaced only after a successful download, so a failed reload keeps the
			// previous table.
			mVersions = new Dictionary<string, int>();
			SimpleJSON.JSONArray versions = JSONNode.Parse(versionText).AsArray;
			foreach (JSONNode node in versions) {
				string category = node["Category"].Value;
				if (category == "deal_audio") {
					JSONArray assets = node ["Assets"].AsArray;
					foreach (JSONNode asset in assets) {
						string key = asset ["Name"].Value;
						int version = asset ["Version"].AsInt;
						mVersions [key] = version;
					}
					break;
				}
			}
			AssetsJSONCompleted = true;
		}
		/// <summary>
		/// Example: "deal/android/SE_b" is looked up as "SE_b"; a missing name logs an error and
		/// gives version 1.
		/// </summary>
		private static int VersionAt(string bundleName) {
			string bundleFileName = Path.GetFileName(bundleName);
			if (!mVersions.ContainsKey(bundleFileName)) {
				Debug.LogError("Not found asset bundle version.\n" + bundleFileName);
				return 1;
			}
			int version = mVersions[Path.GetFileName(bundleName)];
			return version;
		}
		/// <summary>
		/// DownloadAndCache's ignoreOS default applies, so URLs carry no OS postfix; an error
		/// callback is always passed, so download errors are reported instead of thrown.
		/// </summary>
		private static void Load(string bundleName, int version, bool unload, Action<bool, AssetBundle> completeCallback, Action<string> errorCallback) {
			UnityUtils.StartCoroutine(AssetBundleLoader.DownloadAndCache(bundleName, version, unload, delegate(bool newVersion, AssetBundle bundle) {
				Debug.Log("<color=lime>" + bundleName + "のバンドルロード - 完了.</color>\n");
				if (completeCallback != null) {
					completeCallback(newVersion, bundle);
				}
			}, delegate(WWW www) {
			}, delegate(string error) {
				string errorStr = bundleName + "のバンドルロード - 失敗.\n" + error;
				Debug.LogError(errorStr);
				if (errorCallback != null) {
					errorCallback(errorStr);
				}
			}));
		}
		
		/// <summary>
		/// Returns true only when bytes were written, which happens for a freshly downloaded bundle
		/// or a missing destination file; null bytes are logged and skipped.
		/// </summary>
		private static bool CopyFileIfRequired(bool newVersion, string resourceName, byte[] bytes) {
			if (bytes == null) {
				Debug.LogError(resourceName + "\nbytesがnullなのでコピーできません.");
				return false;
			}
			bool isExistDosFile = AudioFileCopy.IsExistDestinationFile(resourceName, false);
			if (newVersion || !isExistDosFile) {
				AudioFileCopy.CopyBundleResource(resourceName, bytes);
				return true;
			}
			return false;
		}
	}
}
