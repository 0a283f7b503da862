/*
 * Resolves, downloads, caches, draws and unloads the game's asset bundles through two loading
 * systems. The older path resolves an AssetVersion from AssetsVersions, reuses a bundle already in
 * AssetBundleRegistory, or else returns AssetBundleLoader.DownloadAndCache, handing the bundle to
 * a callback. PreloadAll drives a bulk first-run download that spreads uncached bundles over eight
 * lanes and reports progress from the static counters totalPreload and compPreload, which
 * CheckProgress polls, BulkLoadBundles and CacheBundleAtStorageByPreset raise, and PreloadAll
 * resets. Most methods return an IEnumerator for the caller to run as a coroutine, so nothing
 * loads until it is driven. The last region builds "<directory>/<name>" bundle paths for
 * AssetBundleManager and MaterialManager and unloads them by name or directory.
 */
using System;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using pumpkin.swf;
using pumpkin.display;

using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Audio;
using System.Text.RegularExpressions;

using Sprite = pumpkin.display.Sprite;

namespace BraleZo.ReversiD.AssetBundles
{
	/// <summary>
	/// AssetBundleここから
	/// </summary>
	public static class AssetBundleUtils
	{
		/// <summary>
		/// Number of download lanes BulkLoadBundles fills round-robin and ParallelDownload polls;
		/// both lists below always hold exactly this many entries while a bulk load runs.
		/// </summary>
		private const int parallelCnt = 8;

		/// <summary>
		/// Set by BulkLoadPause and cleared by BulkLoadRestart; while true, ParallelDownload yields
		/// each frame without polling or starting any loader.
		/// </summary>
		private static bool _bulkLoadPause;

		/// <summary>
		/// Bundles the current preload expects in total; CheckProgress waits while it is 0, and
		/// PreloadAll sets it only after the hint bundle step.
		/// </summary>
		private static int totalPreload;

		/// <summary>
		/// Bundles done so far: counted up front for each one already cached, then once per
		/// completion callback; shared by PreloadAll and every CacheBundleAtStorageByPreset call.
		/// </summary>
		private static int compPreload;

		/// <summary>
		/// One queue of loaders per lane; each lane downloads one bundle at a time, in list order.
		/// </summary>
		private static List<List<AssetBundleLoaderForBulkLoad>> parallelAssetLoader;

		/// <summary>
		/// Index, per lane, of the loader now in progress; equal to that lane's count once the lane
		/// is finished.
		/// </summary>
		private static List<int> progresses;

		/// <summary>
		/// Whether a bundle name ("dir/dir/name", with ".variant" after it when bundles have
		/// variants) lies under directories holding the required names in their order, and has
		/// the variant (any when null). nameRemovedDirectory is the name without its directories.
		/// </summary>
		public static bool IsMatchingName(string assetBundleName, out string nameRemovedDirectory, string variant, string[] directoryRequirements)
		{
			// The out value must be set on every path, so it starts null and stays null whenever
			// the name does not match.
			nameRemovedDirectory = null;
			var name = assetBundleName;
			if (variant != null)
			{
				// A null variant skips this check entirely, so names with or without a variant
				// suffix can match.
				if (!name.EndsWith("." + variant))
				{
					return false;
				}
				// Strips ".variant", so "chara/piece/c01.hd" with variant "hd" leaves
				// "chara/piece/c01".
				name = name.Substring(0, name.Length - variant.Length - 1);
			}

			var parts = name.Split('/');
			var next = 0;
			foreach (var requirement in directoryRequirements)
			{
				// Searches only the directory parts, from just after the previous match, leaving
				// out the last part (the name itself); requirements must appear in order but need
				// not be adjacent. For parts [chara, piece, c01], "chara" is found at 0, then
				// "piece" at 1; with the order reversed, "piece" is at 1, the search for "chara"
				// gets a count of 0, returns -1, and the method returns false.
				var found = Array.IndexOf(parts, requirement, next, parts.Length - 1 - next);
				if (found < 0)
				{
					return false;
				}
				next = found + 1;
			}

			// With an empty requirement list the loop never runs, so any name (with the right
			// variant) matches and yields its last part.
			nameRemovedDirectory = parts[parts.Length - 1];
			return true;
		}

		/// <summary>
		/// The names of the bundles of the variant that meet any of the directory requirements (see
		/// IsMatchingName), with or without their directories.
		/// </summary>
		public static List<string> GetFilteredAssetBundleNames(bool removeDirectory, string variant, string[][] requirements)
		{
			// Names come back in the manager's own order, each one at most once.
			var names = new List<string>();
			foreach (var assetBundleName in BraleZo.ReversiD.Assets.AssetBundleManager.GetAllAssetBundleNames())
			{
				foreach (var requirement in requirements)
				{
					string nameRemovedDirectory;
					// The break after a match stops a name from being added again when it meets
					// several requirement sets.
					if (IsMatchingName(assetBundleName, out nameRemovedDirectory, variant, requirement))
					{
						// With removeDirectory, different directories can give the same short
						// name, so the list may hold duplicates.
						names.Add(removeDirectory ? nameRemovedDirectory : assetBundleName);
						break;
					}
				}
			}
			return names;
		}

		/// <summary>
		/// AssetsVersionsの初期化。
		/// </summary>
		public static IEnumerator Initialize()
		{
			return AssetsVersions.Instance.Initialize();
		}

		/// <summary>
		/// バンドル一括ロード処理の一時停止
		/// </summary>
		public static void BulkLoadPause()
		{
			_bulkLoadPause = true;
		}

		/// <summary>
		/// バンドル一括ロード処理の一時停止を解除する
		/// </summary>
		public static void BulkLoadRestart ()
		{
			_bulkLoadPause = false;
		}

		/// <summary>
		/// 大量の事前ロードバンドルをロードする
		/// </summary>
		/// <returns>The all.</returns>
		/// <param name="progress">Progress.</param>
		/// <param name="error">Error.</param>
		/// <param name="showHint">Show hint.</param>
		public static IEnumerator PreloadAll(List<AssetsVersionInfo> assets, System.Action<float> progress, System.Action<Exception> error, System.Action<AssetBundle> showHint = null)
		{
			// PreloadAll has no yield, so this reset and the progress coroutine start run as soon
			// as it is called, not when the returned routine is driven.
			totalPreload = 0;
			compPreload  = 0;

			// CheckProgress spins until totalPreload is set by the step after the hint routine,
			// then reports up to 0.8; the final step stops it and reports 1.
			var progressTask = CheckProgress(progress);
			UnityUtils.StartCoroutine(progressTask);

			// The audio branch runs only when the caller passed the very list instance
			// AssetsVersions.Instance.All (a reference comparison); any other list gets an empty
			// routine in its place.
			var routine = Routine.Serial (
				// すべてのバンドルをロードする
				Routine.Parallel (
					// キャッシュ済みでないバンドルをすべてロードする
					Routine.Lazy (() => BulkLoadBundles (assets)),
					// 音ファイルもロードする
					(AssetsVersions.Instance.All == assets) ? PreloadAudios () : Routine.Empty ()
				),

				Routine.Func (() => {
					// Undoes what BulkLoadBundles set for the download: the screen may dim again
					// and the app stops running in the background.
					Screen.sleepTimeout = (int)SleepTimeout.SystemSetting;
					Application.runInBackground = false;
					UnityUtils.StopCoroutine (progressTask);
					StorageChecker.CompleteAllDownloadAssetBundles ();
					progress (1f);
				})
			);
			// Only this download routine gets the error handler; a failure in the hint routine
			// does not reach it.
			routine.ErrorHandler = error;

			// The hint bundle is fetched first so showHint can display tips while the bulk
			// download runs; a null showHint still fetches the bundle.
			var hintRoutine = Routine.Serial (
				GetTipsBundle ((bundle) => {
					if (showHint != null) {
						showHint (bundle);
					}
				})
			);

			// The total is read inside a Func so it is taken after the hint step, summing each
			// preset's Count, including bundles that turn out to be cached.
			return Routine.Serial (
				hintRoutine, // ヒントバンドルを読み込む
				Routine.Func (() => totalPreload = assets.Sum (preset => preset.Count)),
				routine
			);
		}

		/// <summary>
		/// オーディオの事前読み込みを許可するかどうか
		/// </summary>
		public static bool EnabledPreloadAudios { get; set; }

		/// <summary>
		/// オーディオの事前読み込み
		/// </summary>
		/// <returns>The audios.</returns>
		private static IEnumerator PreloadAudios()
		{
			// Waits, one frame at a time, until something outside this class sets
			// EnabledPreloadAudios; until then the audio half of the parallel step never finishes.
			while (!EnabledPreloadAudios)
			{
				yield return null;
			}

			// The load reports completion only through its callback, so this flag turns that
			// callback into a frame-by-frame wait.
			var loading = true;
			AudioReady.LoadAudioBundles (() => {
				loading = false;
                Debug.Log("PreloadAudios");
            });

			while (loading)
			{
				yield return null;
			}
		}

		/// <summary>
		/// プログレスチェック
		/// </summary>
		private static IEnumerator CheckProgress(Action<float> callback)
		{
			// Reporting before the total is known would divide by zero; if the total sums to 0
			// this loop keeps waiting until PreloadAll's last step stops the coroutine.
			while (totalPreload == 0)
			{
				yield return null;
			}

			// Bundle downloads fill only 0 to 0.8 of the bar; PreloadAll's final step reports 1
			// itself.
			var maxPercent = 0.8f;
			while (true)
			{
				// For example 50 of 200 bundles done gives 0.25 × 0.8 = 0.2.
				var progress = ((float)compPreload / (float)totalPreload) * maxPercent;
				callback (progress);

				// Once every bundle is counted the loop ends, so later callbacks come only from
				// PreloadAll's final progress(1f).
				if (progress >= maxPercent)
				{
					break;
				}
				yield return null;
			}
		}

		/// <summary>
		/// 大量の事前ロードバンドルロード
		/// </summary>
		/// <returns>The assets.</returns>
		/// <param name="assets">Assets.</param>
		private static IEnumerator BulkLoadBundles(List<AssetsVersionInfo> assets)
		{
			// BulkLoadBundles has no yield, so this check runs when Routine.Lazy calls it, not
			// when PreloadAll builds the routine; AssetsVersions must be initialized by then.
			if (!AssetsVersions.Instance.IsReady)
			{
				throw new Exception ("require AssetsVersions.Initialize()");
			}

			// Keeps the device awake and the app running while minimized so a long download is not
			// cut off; PreloadAll's final step restores both.
			Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
			Application.runInBackground = true;

			// Bundles already cached at their version only raise compPreload; only the rest go
			// into this list to download.
			var allPresets = new List<AssetVersion> ();
			assets.ForEach(preset => {
				preset.ToList ().ForEach (assetInfo => {
					var url = AssetBundleLoader.GetBudleURLByFileName (assetInfo.Bundle, assetInfo.IsEmbed, assetInfo.Version);
					// The cache is checked against the same URL and version the loader will
					// download, so a newer version counts as uncached.
					var cached = Caching.IsVersionCached (url, assetInfo.Version);
					if (cached) {
						compPreload++;
					}
					else {
						allPresets.Add (assetInfo);
					}
				});
			});

			Debug.Log (string.Format ("[Bundle] cache:{0} load:{1}", compPreload, allPresets.Count));

			// Both lists are rebuilt on each bulk load and cleared by ParallelDownload when it
			// ends.
			parallelAssetLoader = new List<List<AssetBundleLoaderForBulkLoad>>();
			progresses = new List<int>();
			for (var i = 0; i < parallelCnt; i++)
			{
				parallelAssetLoader.Add(new List<AssetBundleLoaderForBulkLoad>());
				progresses.Add(0);
			}

			// Deals downloads round-robin: with 20 uncached bundles, lanes 0 to 3 get 3 each and
			// lanes 4 to 7 get 2 each.
			var cnt = 0;
			allPresets.ForEach (assetInfo => {
				parallelAssetLoader[cnt % parallelCnt].Add(new AssetBundleLoaderForBulkLoad(
					assetInfo, true, bundle => compPreload++ ));
				cnt++;
			});

			// Only the head of each lane starts here; ParallelDownload starts each later loader
			// when the one before it finishes. Empty lanes start nothing.
			parallelAssetLoader.ForEach(loaders => 
			{
				if (loaders.Count > 0) 
				{
					loaders[0].LoadingBundleStart ();
				}
			});

			// The IEnumerator is returned rather than yielded, so the setup above has already run
			// by the time the download loop is driven.
			return ParallelDownload();
		}

		/// <summary>
		/// 並列ダウンロード
		/// </summary>
		/// <returns></returns>
		private static IEnumerator ParallelDownload()
		{
			// Cached-version checks and downloads go through Unity's cache, so polling waits until
			// it is ready.
			while (!Caching.ready)
			{
				yield return null;
			}

			while (true)
			{
				// While paused, no lane is polled and no next loader starts.
				if (_bulkLoadPause)
				{
					yield return null;
					continue;
				}

				// Starts true and is ANDed with each lane's state, so the loop ends only in a
				// frame where every lane has run out of loaders.
				var isEnd = true;
				for (var i = 0; i < parallelCnt; i++)
				{
					var loader = parallelAssetLoader[i];

					// A lane whose index has reached its count is finished and skipped, though it
					// still counts as ended.
					var progress = progresses[i];
					if (progress >= loader.Count)
					{
						continue;
					}

					try
					{
						// A loader reporting true is done; the lane advances and its next loader
						// starts in the same frame.
						if (loader[progress].CheckLoadProgress ())
						{
							progresses[i]++;

							if (progresses[i] != loader.Count)
							{
								loader[progresses[i]].LoadingBundleStart ();
							}
						}
					}
					catch (Exception e)
					{
						// A throwing loader is logged and skipped like a finished one, so one bad
						// bundle does not stall its lane; it is not counted in compPreload.
						Debug.LogWarning (e.Message);
						progresses[i]++;

						if (progresses[i] != loader.Count)
						{
							loader[progresses[i]].LoadingBundleStart ();
						}
					}

					// Checked after any advance made this frame, so a lane that finished just now
					// counts as ended.
					isEnd = isEnd && progresses[i] >= loader.Count;
				}

				if (isEnd)
				{
					break;
				}
				// Any value other than a YieldInstruction makes Unity resume on the next frame,
				// the same as null.
				yield return 1;
			}

			// Every loader is destroyed once all lanes end, and the shared lists are dropped until
			// the next bulk load.
			parallelAssetLoader.ForEach(loaders => loaders.ForEach(ablfb => ablfb.Destroy()));
			parallelAssetLoader = null;
			progresses = null;

			yield return null;
		}

		/// <summary>
		/// 任意のpresetに含まれているキャッシュされていないバンドルを全てキャッシュにダウンロードする
		/// </summary>
		public static IEnumerator CacheBundleAtStorageByPreset (AssetsVersionInfo preset)
		{
			// Where and Select are deferred, so cached bundles raise compPreload only when
			// Routine.Serial enumerates the sequence, and each uncached bundle's download is
			// created only at that point.
			return Routine.Serial(
				preset
					.Where (assetInfo => {
						// Same cache test as BulkLoadBundles, so this path and the bulk load agree
						// on what is already stored.
						var url = AssetBundleLoader.GetBudleURLByFileName (assetInfo.Bundle, assetInfo.IsEmbed, assetInfo.Version);
						var cached = Caching.IsVersionCached (url, assetInfo.Version);
						if (cached) {
							compPreload++;
						}
						return !cached;
					})
					.Select (assetInfo => AssetBundleLoader.DownloadAndCache(
						assetInfo, true, bundle => compPreload++, null, error => Debug.LogError(error) ))
			);
		}


		/// <summary>
		/// ステージに必要とされるバンドルをキャッシュにダウンロードする
		/// </summary>
		public static IEnumerator PreloadStage ()
		{
			return Routine.Lazy (() => CacheBundleAtStorageByPreset (AssetsVersions.Instance.PRESET_STAGE));
		}

		/// <summary>
		/// ステージに必要とされるバンドルを返却する
		/// </summary>
		/// <param name="callback">Callback.</param>
		public static IEnumerator GetStageBundle (string stageID, Action<AssetBundle> callback)
		{
			// GetStageBundle is an iterator, so this lookup and everything below run only when the
			// coroutine is driven.
			var assetInfo = AssetsVersions.Instance.STAGE_BUNDLE (stageID);

			// Repeats until a load succeeds, with no attempt limit; a failure waits 3 seconds and
			// tries again.
			while (true)
			{
				var waiting = true;
				var isError = false;

				// A bundle already in the registry goes straight to the callback; otherwise it
				// downloads without auto-unload so it stays for later lookups.
				var task = 
					AssetBundleRegistory.HasBundle(assetInfo) ?
						Routine.Func(() => 
						{
							if (callback != null) 
							{
								callback(AssetBundleRegistory.GetBundle(assetInfo));
							}
							waiting = false;
						})
							:
						AssetBundleLoader.DownloadAndCache(
						assetInfo, 
						false, 
						bundle => {
							if (callback != null) {
								callback(bundle);
							}
							waiting = false;
						},
						null, 
						error => {
							Debug.LogError(error);
							waiting = false;
							isError = true;
						});
				// The task runs as its own coroutine; this one only watches the flags its
				// callbacks set.
				UnityUtils.StartCoroutine(task);

				while (waiting)
				{
					yield return null;
				}

				// Only an error callback sets isError; success, and the registry path, leave it
				// false and end the loop.
				if (isError)
				{
					// The retry delay uses wall-clock time, so it is 3 real seconds whatever the
					// frame rate or time scale.
					var startTime = DateTime.Now;
					var next = startTime.AddSeconds (3);
					while (next > DateTime.Now)
					{
						yield return null;						
					}
				}
				else
				{
					break;
				}
			}
		}

		/// <summary>
		/// ステージに必要とされるバンドルを破棄する
		/// </summary>
		public static void DisposeStageBundle ()
		{
			foreach (var assetInfo in AssetsVersions.Instance.PRESET_STAGE)
			{
				AssetBundleRegistory.DisposeBundle(assetInfo, true);
			}
		}

		/// <summary>
		/// ゲームボードに必要とされるバンドルをキャッシュにダウンロードする
		/// </summary>
		public static IEnumerator PreloadGameBoard ()
		{
			return Routine.Lazy (() => CacheBundleAtStorageByPreset (AssetsVersions.Instance.PRESET_BOARD));
		}

		/// <summary>
		/// ゲームボードのバンドルを返却する
		/// </summary>
		/// <returns>The gameboard bundle.</returns>
		/// <param name="callback">Callback.</param>
		public static IEnumerator GetGameBoardBundle (Action<AssetBundle> callback)
		{
			var assetInfo = AssetsVersions.Instance.BundleInfo_GameBoard;
			// Unlike most loaders here, a board bundle downloaded on this path is loaded with
			// auto-unload on.
			return 
				AssetBundleRegistory.HasBundle(assetInfo) ?
					Routine.Func(() => callback(AssetBundleRegistory.GetBundle(assetInfo)))
						:
					AssetBundleLoader.DownloadAndCache(assetInfo, true, callback, null, error => Debug.LogError(error));
		}

		/// <summary>
		/// Tipsバンドルをキャッシュにダウンロードする
		/// </summary>
		/// <returns>The tips.</returns>
		public static IEnumerator PreloadTips ()
		{			
			return Routine.Lazy (() => CacheBundleAtStorageByPreset (AssetsVersions.Instance.PRESET_TIPS));
		}

		/// <summary>
		/// Tipsのバンドルを返却する
		/// </summary>
		/// <param name="callback">Callback.</param>
		public static IEnumerator GetTipsBundle (Action<AssetBundle> callback)
		{
			// The tips preset must exist before BundleInfo_Tips is read, so the lookup is wrapped
			// in Lazy and runs after WaitTipsVersion ends.
			return Routine2.Serial (
				WaitTipsVersion (),
				Routine2.Lazy (() => {
					// A registry hit calls back at once and returns an empty routine; otherwise
					// the bundle downloads without auto-unload.
					var assetInfo = AssetsVersions.Instance.BundleInfo_Tips;
					if (AssetBundleRegistory.HasBundle(assetInfo))
					{
						callback (AssetBundleRegistory.GetBundle (assetInfo));
						return Routine2.Empty ();
					}
					else
					{
						return AssetBundleLoader.DownloadAndCache (assetInfo, false, callback, null, error => Debug.LogError(error));
					}
				})
			);
		}

		/// <summary>
		/// Tipsのバンドル情報を取得できるのを待つ
		/// </summary>
		/// <returns>The tips version.</returns>
		private static IEnumerator WaitTipsVersion ()
		{
			// Polls each frame with no timeout until AssetsVersions has filled in the tips preset.
			while (AssetsVersions.Instance.PRESET_TIPS == null)
			{
				yield return null;
			}
		}

		#region エリアマップ上のタイタンバトル

		/// <summary>
		/// エリアマップ上のタイタンバトルエリアバンドルを取得する
		/// </summary>
		public static IEnumerator GetTitanEventAreaBundle (string areaIndex, Action<AssetBundle> callback)
		{
			var assetInfo = AssetsVersions.Instance.TITAN_AREA_BUNDLE(areaIndex);
			return 
				AssetBundleRegistory.HasBundle(assetInfo) ?
					Routine.Func(() => callback(AssetBundleRegistory.GetBundle(assetInfo)))
						:
					AssetBundleLoader.DownloadAndCache(assetInfo, false, callback, null, error => Debug.LogError(error));
		}
			
		/// <summary>
		/// エリアマップ上のタイタンバトルキャラバンドルを取得する
		/// </summary>
		public static IEnumerator GetTitanEventCharaBundle (string charaID, Action<AssetBundle> callback)
		{
			var assetInfo = AssetsVersions.Instance.TITAN_CHARA_BUNDLE(charaID);
			return 
				AssetBundleRegistory.HasBundle(assetInfo) ?
					Routine.Func(() => callback(AssetBundleRegistory.GetBundle(assetInfo)))
						:
					AssetBundleLoader.DownloadAndCache(assetInfo, false, callback, null, error => Debug.LogError(error));
		}
		
		#endregion


		#region イベント広告バナー

		/// <summary>
		/// 確率アップ広告バナーバンドルを取得する
		/// </summary>
		public static IEnumerator GetEventBannerBundle (string eventID, Action<AssetBundle> callback)
		{
			var assetInfo = AssetsVersions.Instance.EVENT_BANNER_BUNDLE(eventID);
			return 
				AssetBundleRegistory.HasBundle(assetInfo) ?
					Routine.Func(() => callback(AssetBundleRegistory.GetBundle(assetInfo)))
						:
					AssetBundleLoader.DownloadAndCache(assetInfo, false, callback, null, error => Debug.LogError(error));
		}
		
		#endregion

		/// <summary>
		/// SEのバンドルを破棄する
		/// </summary>
		public static void DisposeSEBundle (AssetVersion assetInfo)
		{
			AssetBundleRegistory.DisposeBundle(assetInfo, true);
		}

		/// <summary>
		/// バトル・パーティクルバンドルを一括で取得する
		/// </summary>
		/// <returns>The battle particles preload.</returns>
		public static IEnumerator PreloadBattleParticles ()
		{			
			return Routine.Lazy(() => CacheBundleAtStorageByPreset (AssetsVersions.Instance.PRESET_BATTLE_PARTICLES));
		}

		/// <summary>
		/// バトル・スキルパーティクルバンドルを返す
		/// </summary>
		/// <param name="particleName">Particle name.</param>
		/// <param name="callback">Callback.</param>
		public static IEnumerator GetBattleSkillParticlesBundle (string particleName, Action<AssetBundle> callback)
		{
			return GetBattleParticlesBundle (particleName, true, callback);
		}

		/// <summary>
		/// バトル・一般パーティクルバンドルを返す
		/// </summary>
		/// <param name="particleName">Particle name.</param>
		/// <param name="callback">Callback.</param>
		private static IEnumerator GetBattleMiscParticlesBundle (string particleName, Action<AssetBundle> callback)
		{
			return GetBattleParticlesBundle (particleName, false, callback);
		}

		/// <summary>
		/// バトル・一般パーティクルバンドルを返す
		/// </summary>
		/// <param name="particleName">Particle name.</param>
		/// <param name="callback">Callback.</param>
		private static IEnumerator GetBattleParticlesBundle (string particleName, bool autoUnload, Action<AssetBundle> callback)
		{
			// A particle name that AssetsVersions cannot map yields an empty routine after
			// logging, so the callback is never called.
			var assetInfo = AssetsVersions.Instance.PRESET_BATTLE_PARTICLES_BUNDLE (particleName);
			if (!assetInfo.HasValue) {
				Debug.LogError (string.Format("[Bundle] the particle named <<{0}>> has no bundle id.", particleName));
				return Routine.Empty ();
			}

			return 
				AssetBundleRegistory.HasBundle(assetInfo) ?
					Routine.Func(() => callback(AssetBundleRegistory.GetBundle(assetInfo)))
						:
					AssetBundleLoader.DownloadAndCache(assetInfo, autoUnload, callback, null, error => Debug.LogError(error));
		}

		/// <summary>
		/// スキル・パーティクルバンドルからバトル中エフェクトを生成する
		/// </summary>
		/// <returns>The battle main effect.</returns>
		/// <param name="fxID">Eff identifier.</param>
		/// <param name="callback">Callback.</param>
		/// <param name="lifeTime">Life time.</param>
		public static IEnumerator CreateBattleMiscParticle(string fxID, float lifeTime, Action<GameObject> callback, 
			Action<string> error = null)
		{
			// Effects come from the "misc" particle bundle, which GetBattleMiscParticlesBundle
			// loads without auto-unload.
			return GetBattleMiscParticlesBundle ("misc", bundle => {
				// A missing asset goes to the error callback with a message and callback is not
				// called; with a null error callback the failure is silent.
				if (bundle.Contains(fxID)) {
					try
					{
						// Load gives the prefab asset; Instantiate makes the scene copy handed to
						// callback, and the cast yields null if the asset is not a GameObject.
						var effObj = UnityEngine.Object.Instantiate(bundle.Load(fxID, typeof(GameObject))) as GameObject;
						// A lifeTime of 0 or less adds no LifeTime component, leaving the object
						// alive until someone else destroys it.
						if (lifeTime > 0f)
						{
							var lifeTimeCom = effObj.AddComponent<LifeTime>();
							lifeTimeCom.Time = lifeTime;
						}
						UnityUtils.SetLayer(effObj, 16);
						callback(effObj);
					}
					catch (Exception e) {
						if (error != null) {
							error(e.ToString ());
						}
					}
				}
				else {
					if (error != null) {
						error(string.Format("バンドルからのインスタンス生成に失敗しました。バンドルに{0}が含まれていません.", fxID));
					}
				}
			});
		}

		/// <summary>
		/// バトル・パーティクルバンドルを破棄する
		/// </summary>
		public static void DisposeBattleParticle ()
		{			
			AssetBundleRegistory.DisposeBattleParticle ();
		}
		
		/// <summary>
		/// SWFバンドルを一括で取得する
		/// </summary>
		public static IEnumerator PreloadSWF()
		{			
			return Routine.Lazy(() => CacheBundleAtStorageByPreset (AssetsVersions.Instance.PRESET_SWF));
		}

		/// <summary>
		/// Registerで名前を登録しているSWFリソースをBuiltinResourceLoaderに登録する
		/// </summary>
		/// <param name="word">Word.</param>
		public static IEnumerator InitializaSWFByName(string word)
		{
			// Substring match on the full bundle path (case-sensitive); the regex is greedy, so it
			// strips everything up to the last slash, as "swf/menu/top" becomes "top".
			return Routine.Lazy (() => Routine.Parallel (AssetsVersions.Instance.PRESET_SWF
				.Where (version => version.Bundle.Contains (word))
					.Select (version => InitializaSWF(Regex.Replace(version.Bundle, ".*/", string.Empty)))));
		}

		public static IEnumerator InitializaSWF(params string[] swfName)
		{
			// Each name is resolved inside Lazy, so its lookup and registry check happen when that
			// branch runs, not when InitializaSWF is called.
			return Routine.Parallel (
				swfName.Select (name =>
					Routine.Lazy(() => {
						Action<AssetBundle> callback = (bundle) =>
						{
							var resLoader = MovieClipPlayer.rootResourceLoader as BuiltinResourceLoader;
							resLoader.addAssetBundle(bundle);
							// The '@' in a bundle name stands for a path separator in the SWF
							// path: "menu@top" preloads "swf/menu/top".
							MovieClipPlayer.preloadSWFTextures ("swf/" + name.Replace ('@', '/'));
						};
			
						// A name missing from the version file is logged and skipped; the other
						// names still load.
						var assetInfo = AssetsVersions.Instance.GetAssetVersion (AssetType.SWF, name);
						if (!assetInfo.HasValue) {
							Debug.LogError (string.Format ("\t>> [Bundle] {0} はバージョン定義ファイルでバージョンが定義されてません。assets.jsonを確認してください.", name));
							return Routine.Empty ();
						}

						if (AssetBundleRegistory.HasBundle (assetInfo)) {
							return Routine.Func (() => callback (AssetBundleRegistory.GetBundle (assetInfo)));
						}

						// No error handler is passed, so a failed SWF download logs nothing here.
						var task = AssetBundleLoader.DownloadAndCache (assetInfo, false, callback, null, null);
						return Routine.Serial (task);
					}
				)
			));
		}

		//========ページに遷移した際に、必要となる常時展開したいSwf展開処理============


		/// <summary>
		/// ゲーム起動直後からゲーム終了までの間で常駐させておきたいSWFを事前に一括取得しておく
		/// </summary>
		/// <returns></returns>
		public static IEnumerator InitializeEssentialSwf()
		{
			return Routine2.Lazy (() => 
				InitializaSWF(
					AssetsVersions.Instance.PRESET_SWF_ESSENTIAL.Select(assetInfo=>assetInfo.Name).ToArray()
				)
			);
		}

		/// <summary>
		/// SWFを一次破棄する
		/// </summary>
		/// <param name="word">Word.</param>
		public static void DisposeSwfBundleByName(string word)
		{
			// Returns quietly when the SWF preset has not been loaded yet, so it is callable
			// before AssetsVersions is ready.
			if (AssetsVersions.Instance.PRESET_SWF == null) {
				return;
			}

			// Uses the same substring match and directory stripping as InitializaSWFByName, so the
			// same word disposes what that method loaded.
			AssetsVersions.Instance.PRESET_SWF
				.Where (version => version.Bundle.Contains (word))
				.ToList ().ForEach(version => DisposeSwfBundle (Regex.Replace(version.Bundle, ".*/", string.Empty)));
		}

		/// <summary>
		/// SWFを破棄する
		/// </summary>
		public static void DisposeSwfBundleAll()
		{
			// Disposes both the SWF preset and the primary SWF preset, resolving each by its short
			// name.
			AssetsVersions.Instance.PRESET_SWF.ToList().ForEach(version => DisposeSwfBundle (Regex.Replace(version.Bundle, ".*/", string.Empty)));
			AssetsVersions.Instance.PRESET_SWF_PRIMARY.ToList().ForEach(version => DisposeSwfBundle (Regex.Replace(version.Bundle, ".*/", string.Empty)));
			// Frees the assets the disposed bundles left with no remaining references.
			Resources.UnloadUnusedAssets ();	
		}

		/// <summary>
		/// SWFを破棄する
		/// </summary>
		/// <param name="swfName">Swf name.</param>
		public static void DisposeSwfBundle(params string[] swfName)
		{
			swfName.ToList ().ForEach (name => {
				var assetInfo = AssetsVersions.Instance.GetAssetVersion (AssetType.SWF, name);
				AssetBundleRegistory.DisposeBundle (assetInfo, true);
			});
		}

		/// <summary>
		/// エリアマップに必要とされるバンドルをキャッシュにダウンロードする
		/// </summary>
		public static IEnumerator PreloadAreaMap ()
		{
			return Routine.Lazy(() => CacheBundleAtStorageByPreset (AssetsVersions.Instance.PRESET_AREAMAP));
		}

		/// <summary>
		/// エリアマップのバンドル（タイタン以外）を破棄する
		/// </summary>
		public static void DisposeAreaMapBundle ()
		{
			AssetBundleRegistory.DisposeBundle(AssetsVersions.Instance.BundleInfo_AreaMap_Misc, true);
			MovieClipPlayer.unloadSwf ("swf/areamap.swf");

			// FindObjectsOfTypeAll also returns materials not used in any scene; every one whose
			// name contains "areamap" is destroyed along with the bundle.
			var materials = Resources.FindObjectsOfTypeAll (typeof(Material));
			foreach (var asset in materials)
			{
				if (asset.name.Contains ("areamap"))
				{
					UnityEngine.Object.Destroy (asset);
				}
			}
		}
		
		/// <summary>
		/// タイタンバトル用エリアマップテクスチャを読み込む
		/// </summary>
		/// <returns>The titan texture.</returns>
		/// <param name="callback">Callback.</param>
		public static IEnumerator LoadTitanTexture (Action<AssetBundle> callback)
		{
			return Routine2.Empty ();
		}

		/// <summary>
		/// テクスチャを読み込む（エリアマップ用探索バトル）
		/// </summary>
		public static IEnumerator GetAreaMapMisc (Action<AssetBundle> callback)
		{
			var assetInfo = AssetsVersions.Instance.BundleInfo_AreaMap_Misc;
			return 
				AssetBundleRegistory.HasBundle(assetInfo) ?
					Routine.Func(() => callback(AssetBundleRegistory.GetBundle(assetInfo)))
						:
					AssetBundleLoader.DownloadAndCache(assetInfo, false, callback, null, error => Debug.LogError(error));
		}
		
		/// <summary>
		/// AreaMapのテクスチャを読み込む
		/// </summary>
		public static IEnumerator LoadAreaMapTexture (string layer, int index, Action<AssetBundle> callback)
		{
			// The index is turned into a string for the AREAMAP_BUNDLE lookup;
			// UnloadAreaMapTexture builds the same key to release it.
			var assetInfo = AssetsVersions.Instance.AREAMAP_BUNDLE(layer, index.ToString());
			return 
				AssetBundleRegistory.HasBundle(assetInfo) ? 
					Routine.Func(() => callback(AssetBundleRegistory.GetBundle(assetInfo)))
						:
					AssetBundleLoader.DownloadAndCache(assetInfo, false, callback, null, error => Debug.LogError(error));
		}
		
		/// <summary>
		/// AreaMapのテクスチャを解放する
		/// </summary>
		public static void UnloadAreaMapTexture (string layer, int index)
		{
			var assetInfo = AssetsVersions.Instance.AREAMAP_BUNDLE(layer, index.ToString());
			// Removes this one texture's bundle with false passed for the second argument, unlike
			// DisposeBundle's true elsewhere.
			AssetBundleRegistory.RemoveAndUnload(assetInfo, false);
		}

		/// <summary>
		/// イベントアイテムバンドルを一括で取得する
		/// </summary>
		public static IEnumerator PreloadEvItems()
		{
			return Routine.Lazy(() => CacheBundleAtStorageByPreset (AssetsVersions.Instance.PRESET_EVITEM));
		}

		/// <summary>
		/// イベントアイテム名前バンドルを一括で取得する
		/// </summary>
		public static IEnumerator PreloadEvItemNames()
		{
			return Routine.Lazy(() => CacheBundleAtStorageByPreset (AssetsVersions.Instance.PRESET_EVITEM_NAME));
		}

		/// <summary>
		/// リザルトのアイテム画像を取得して描画
		/// </summary>
		public static IEnumerator LoadItemTextureAndDraw (string itemID, Sprite canvas)
		{
			// With no callback argument, overload resolution picks the LoadTextureAndDraw that
			// takes textureName and an Action, so the texture is named after the bundle.
			return LoadTextureAndDraw (
				AssetsVersions.Instance.EV_ITEMS_BUNDLE (itemID),
				autoUnload: false,
				canvas: canvas);
		}

		/// <summary>
		/// 使用しているアイテムテクスチャを開放する
		/// </summary>
		/// <param name="itemID">Item identifier.</param>
		public static IEnumerator UnloadItemTexture(string itemID)
		{
			return Routine.Func (() => {
				UniSWFUtils.RemoveMaterial (AssetsVersions.Instance.EV_ITEMS_BUNDLE (itemID).Bundle);
			});
		}

		/// <summary>
		/// イベントアイテム名前バンドルを取得
		/// </summary>
		public static IEnumerator GetEvItemNameBundle(string itemID, Action<AssetBundle> callback)
		{
			var assetInfo = AssetsVersions.Instance.EV_ITEM_NAME_BUNDLE(itemID);
			return 
				AssetBundleRegistory.HasBundle(assetInfo) ? 
					Routine.Func(() => callback(AssetBundleRegistory.GetBundle(assetInfo)))
						:
					AssetBundleLoader.DownloadAndCache(assetInfo, false, callback, null, error => Debug.LogError(error));
		}

		/// <summary>
		/// アイテムバンドルを破棄する
		/// </summary>
		public static void DisposeItemBundle(string itemID)
		{
			AssetBundleRegistory.DisposeBundle (AssetsVersions.Instance.EV_ITEMS_BUNDLE (itemID), true);
			AssetBundleRegistory.DisposeBundle (AssetsVersions.Instance.EV_ITEM_NAME_BUNDLE (itemID), true);
		}

		/// <summary>
		/// コマ素材バンドルを一括で取得する
		/// </summary>
		public static IEnumerator PreloadPieces()
		{
			return Routine.Lazy(() => CacheBundleAtStorageByPreset (AssetsVersions.Instance.PRESET_PIECE));
		}
		
		/// <summary>
		/// コマダイアログのコマ画像を取得して描画
		/// </summary>
		public static IEnumerator LoadPieceTextureAndDraw(
			string charaID, 
            Sprite canvas, 
            bool autoUnload = false,
            string textureName = null)
		{
			// textureName, when given, renames the drawn texture instead of the bundle name.
			return LoadTextureAndDraw (
				AssetsVersions.Instance.PIECE_BUNDLE(charaID),
				autoUnload: autoUnload,
				canvas: canvas,
                textureName: textureName
                        );
		}

		/// <summary>
		/// コマ画像を取得
		/// </summary>
		public static IEnumerator LoadPieceTexture(
			string charaID, 
			Action<AssetBundle> callback,
			bool autoUnload = false)
		{
			var assetInfo = AssetsVersions.Instance.PIECE_BUNDLE (charaID);
			// A character with no piece bundle returns an empty routine, so callback is never
			// called for it.
			if (string.IsNullOrEmpty (assetInfo.Bundle)) {
				// 該当データなしは、有りえるので素通り
				return Routine.Empty ();
			}
			return LoadTexture(assetInfo, autoUnload, callback);
		}
		
		/// <summary>
		/// コマバンドルを破棄する
		/// </summary>
		public static void DisposePieceBundle(string charaID, bool alsoDestroyInstance)
		{
			AssetBundleRegistory.DisposeBundle (AssetsVersions.Instance.PIECE_BUNDLE (charaID), alsoDestroyInstance);
		}
		
		/// <summary>
		/// 使用しているキャラクターテクスチャを開放する
		/// </summary>
		/// <param name="charaID">char identifier.</param>
		public static IEnumerator UnloadPieceTexture(string charaID)
		{
			return Routine.Func (() => {
				UniSWFUtils.RemoveMaterial (AssetsVersions.Instance.PIECE_BUNDLE (charaID).Bundle);
			});
		}




		/// <summary>
		/// キャラ素材バンドルを一括で取得する
		/// </summary>
		public static IEnumerator PreloadCharas()
		{			
			return Routine.Lazy (() => CacheBundleAtStorageByPreset (AssetsVersions.Instance.PRESET_CHARA));
		}
		
		/// <summary>
		/// リザルト・キャラダイアログ画像を取得して描画
		/// </summary>
		public static IEnumerator LoadCharaTextureAndDraw (string charaID, Sprite canvas, Action<AssetBundle> callback, Action<string> errorCallback)
		{
			// Passing an Action<AssetBundle> callback selects the LoadTextureAndDraw overload that
			// hands the bundle to the caller and draws with auto-unload on.
			return LoadTextureAndDraw (
				AssetsVersions.Instance.CHARA_BUNDLE(charaID),
				autoUnload: true,
				canvas: canvas,
				callback: callback,
				errorCallback: errorCallback);
		}
		
		/// <summary>
		/// 使用しているキャラクターテクスチャを開放する
		/// </summary>
		/// <param name="charaID">char identifier.</param>
		public static IEnumerator UnloadCharaTexture(string charaID)
		{
			return Routine.Func (() => {
				UniSWFUtils.RemoveMaterial (AssetsVersions.Instance.CHARA_BUNDLE (charaID).Bundle);
			});
		}

		/// <summary>
		/// キャラ画像を取得
		/// </summary>
		public static IEnumerator LoadCharaTexture(string charaID, Action<AssetBundle> callback)
		{
			return LoadTexture (AssetsVersions.Instance.CHARA_BUNDLE (charaID), autoUnload: true, callback: callback);
		}
		
		/// <summary>
		/// リザルト・キャラダイアログ1024画像を取得して描画
		/// </summary>
		public static IEnumerator LoadChara1024TextureAndDraw (string charaID, Sprite canvas, Action<AssetBundle> callback, Action<string> errorCallback)
		{
			return LoadTextureAndDraw (
				AssetsVersions.Instance.CHARA1024_BUNDLE(charaID),
				autoUnload: true,
				canvas: canvas,
				callback: callback,
				errorCallback: errorCallback);
		}
		
		/// <summary>
		/// 使用しているリザルトキャラクターテクスチャ1024を開放する
		/// </summary>
		/// <param name="charaID">char identifier.</param>
		public static IEnumerator UnloadChara1024Texture(string charaID)
		{
			return Routine.Func (() => {
				UniSWFUtils.RemoveMaterial (AssetsVersions.Instance.CHARA1024_BUNDLE (charaID).Bundle);
			});
		}


		#region ボス素材バンドル

		/// <summary>
		/// ボス素材バンドルを一括で取得する
		/// </summary>
		public static IEnumerator PreloadBoss()
		{
			return Routine.Lazy(() => CacheBundleAtStorageByPreset (AssetsVersions.Instance.PRESET_BOSS));
		}
		
		/// <summary>
		/// ボスキャラ画像を取得して描画
		/// </summary>
		public static IEnumerator LoadBossTextureAndDraw(string charaID, Sprite canvas)
		{
			// Counts failed attempts: the first and second failures retry, the third stops, so at
			// most three loads are tried.
			var tryCount = 0;
			while (true)
			{
				var waiting = true;
				var isError = false;
				// The parameterless callback lambda selects the LoadTextureAndDraw overload with
				// an Action callback, which runs after drawing.
				var task = LoadTextureAndDraw (
					AssetsVersions.Instance.BOSS_BUNDLE(charaID),
					autoUnload: false,
					canvas: canvas, 
					callback:() => waiting = false,
					errorCallback: (error) => {
						Debug.LogError (string.Format ("ボス画像のロードに失敗\n{0}", error));
						waiting = false;
						isError = true;
					});
				UnityUtils.StartCoroutine(task);

				while (waiting)
				{
					yield return null;
				}
				// Each failure, the last included, is followed by a 3-second wall-clock wait
				// before the retry decision.
				if (isError)
				{
					var startTime = DateTime.Now;
					var next = startTime.AddSeconds (3);
					while (next > DateTime.Now)
					{
						yield return null;						
					}
					// Pre-increment: after the third failure tryCount becomes 3 and falls through
					// to break with no image drawn.
					if (++tryCount < 3)
					{
						continue;
					}
				}
				break;
			}
		}

		/// <summary>
		/// ボス画像を取得
		/// </summary>
		public static IEnumerator LoadBossTexture(string charaID, Action<AssetBundle> callback)
		{
			return LoadTexture (AssetsVersions.Instance.BOSS_BUNDLE (charaID), autoUnload: false, callback: callback);
		}
		
		/// <summary>
		/// ボスバンドルを破棄する
		/// </summary>
		public static void DisposeBossBundle(string charaID, bool alsoDestroyInstance)
		{
			// An empty ID or an unmapped or unregistered bundle is a no-op, so this is safe to
			// call for a boss that never loaded.
			if (string.IsNullOrEmpty (charaID)) {
				return;
			}

			var assetInfo = AssetsVersions.Instance.BOSS_BUNDLE (charaID);
			if (!assetInfo.HasValue) {
				return;
			}
			
			if (AssetBundleRegistory.HasBundle (assetInfo)) {
				AssetBundleRegistory.DisposeBundle (assetInfo, alsoDestroyInstance);
			}
		}

		#endregion
		
		/// <summary>
		/// 声優の名前部品のバンドルをロードする
		/// </summary>
		/// <param name="voiceID">Voice identifier.</param>
		/// <param name="assetBundle">Asset bundle.</param>
		/// <param name="canvas">Canvas.</param>
		public static void DrawVoiceActorTexture(string voiceID, AssetBundle assetBundle, Sprite canvas)
		{
			// Any exception from the load or instantiate is logged and leaves asset null, which
			// ends the method without drawing.
			UnityEngine.Object asset = null;
			try
			{
				asset = UnityEngine.Object.Instantiate(assetBundle.Load(voiceID + "_actorBtn"));
			}
			catch (Exception e)
			{
				Debug.LogError(e.Message);
			}

			if (asset == null) 
			{
				return;
			}
			// A non-texture asset casts to null here, and DrawTex then logs "tex is null" and
			// draws nothing.
			var tex = asset as Texture2D;

			DrawTex(tex, canvas, prohibitSharedTexture: false);
		}
	
		/// <summary>
		/// キャラType5で使うテクスチャを取得して描画
		/// </summary>
		/// <returns>The char1 texture and draw.</returns>
		/// <param name="kvp">Asset version.</param>
		/// <param name="canvas">Canvas.</param>
		private static IEnumerator LoadTextureAndDraw (AssetVersion kvp, bool autoUnload, Sprite canvas, string textureName = null, System.Action callback = null, Action<string> errorCallback = null)
		{
			// The bundle name is read before the HasValue check, and becomes the texture's name
			// unless textureName is given.
			var name = kvp.Bundle;
			var texId = string.IsNullOrEmpty (textureName) ? name : textureName;
			// An unmapped asset still returns a routine, so the error callback fires when it runs
			// and not during this call.
			if (!kvp.HasValue) {
				// エラー処理
				return Routine.Func (() => {
					if (errorCallback != null)
					{
						errorCallback ("アセットバージョン取得に失敗.");
					}
				});
			}

			// A registered bundle is drawn right away without downloading.
			if (AssetBundleRegistory.HasBundle(kvp))
			{
				// already = build and add material and draw & callback
				return Routine.Func (() => {
					DrawTex (AssetBundleRegistory.GetBundle (kvp), canvas, texId, autoUnload);
					if (callback != null) {
						callback ();
					}
				});
			}
			
			// download - builds automatic - add to material - draw -  callback
			return LoadTexture (kvp, autoUnload, bundle => {
				// LoadTexture first renames the main asset to the bundle name; DrawTex then
				// renames the same texture to texId, so texId is the final name.
				DrawTex(bundle, canvas, texId, autoUnload);
				if (callback != null) 
				{
					callback();
				}
			}, errorCallback);
		}
		
		/// <summary>
		/// キャラType5で使うテクスチャを取得して描画
		/// </summary>
		/// <returns>The char1 texture and draw.</returns>
		/// <param name="kvp">Asset version.</param>
		/// <param name="canvas">Canvas.</param>
		private static IEnumerator LoadTextureAndDraw (
			AssetVersion kvp, 
			bool autoUnload, 
			Sprite canvas, 
			Action<AssetBundle> callback, Action<string> errorCallback = null)
		{
			// Unlike the other overload, the texture always takes the bundle name, and callback
			// gets the bundle itself.
			var bundleID = kvp.Bundle;
            // An unmapped asset is logged and reported with a fixed message; callback is not
            // called.
            if (!kvp.HasValue)
            {
                return Routine.Func (() => {
					Debug.LogError ("未登録のアセット。" + kvp.Bundle);
					if (errorCallback != null) {
						errorCallback ("Unregister assets");
					}
				});
            }
            else if (AssetBundleRegistory.HasBundle(kvp))
			{
				// already = draw and callback
				return Routine.Func (() => {
					var abundle = AssetBundleRegistory.GetBundle (kvp);
					DrawTex(abundle, canvas, bundleID, autoUnload);
					callback (abundle);
				});
			}
			
			// download - draw - callback
			return AssetBundleLoader.DownloadAndCache (kvp, autoUnload, abundle => {
				// DrawTex runs before callback, so the canvas already shows the texture when the
				// caller gets the bundle.
				DrawTex (abundle, canvas, bundleID, autoUnload);
				callback (abundle);
			}, null, message => {
				Debug.LogError (message);
				if (errorCallback != null) {
					errorCallback (message);
				}
			});
		}
		
		/// <summary>
		/// 対象のテクスチャをロードする
		/// </summary>
		/// <returns>The texture.</returns>
		/// <param name="assetInfo">Asset version.</param>
		/// <param name="autoUnload">If set to <c>true</c> auto unload.</param>
		/// <param name="callback">Callback.</param>
		private static IEnumerator LoadTexture (AssetVersion assetInfo, bool autoUnload, Action<AssetBundle> callback, Action<string> errorCallback = null)
		{
			// An unmapped asset returns an empty routine with no log and no error callback.
			var bundleID = assetInfo.Bundle;
			if (!assetInfo.HasValue) {
				return Routine.Empty ();
			}
			
			if (AssetBundleRegistory.HasBundle (assetInfo)) {
				// already
				return Routine.Func (() => {
					var bundle = AssetBundleRegistory.GetBundle (assetInfo);
					// The registry can still hold a destroyed bundle; Unity's overloaded ==
					// reports it as null, so it is logged and callback is skipped.
					if (bundle == null) {
						Debug.LogError (string.Format("バンドル<<{0}>>はレジストリが保持していたが破棄されていた", bundleID));
					}
					else {
						// The main asset is named after the bundle so later lookups and material
						// removal by bundle name find it.
						bundle.mainAsset.name = bundleID;
				 		callback (bundle);
					}
				});
			}
			
			// download
			return AssetBundleLoader.DownloadAndCache (assetInfo, autoUnload, bundle => {
				// Same renaming on the download path, so both paths hand callback a bundle whose
				// main asset has the bundle name.
				bundle.mainAsset.name = bundleID;
				callback (bundle);
			}, null, message => {
				Debug.LogError (message);
				if (errorCallback != null) {
					errorCallback (message);
				}
			});
		}


		/// <summary>
		/// 描画する
		/// </summary>
		/// <returns>Material which can use for fast UI draw.</returns>
		/// <param name="bundle">Bundle.</param>
		/// <param name="canvas">Canvas.</param>
		/// <param name="textureName">Texture name.</param>
		/// <param name="prohibitSharedTexture">If texture would be cashed.</param>
		private static Material DrawTex(AssetBundle bundle, Sprite canvas, string textureName, bool prohibitSharedTexture)
		{
			// A bundle whose main asset is not a Texture2D returns null without logging.
			var tex = bundle.mainAsset as Texture2D;
			if (tex == null)
			{
				return null;
			}
			// Renames the shared texture object itself, so the new name holds for every later user
			// of this asset.
			tex.name = textureName;

			return DrawTex (tex, canvas, prohibitSharedTexture);
		}

		/// <summary>
		/// 描画する
		/// </summary>
		/// <returns>Material which can use for fast UI draw.</returns>
		/// <param name="tex">Tex.</param>
		/// <param name="canvas">Canvas.</param>
		/// <param name="prohibitSharedTexture">If texture would be cashed.</param>
		private static Material DrawTex(Texture2D tex, Sprite canvas, bool prohibitSharedTexture)
		{
			// Null texture or canvas is logged and returns null without touching the canvas.
			if (tex == null)
			{
				Debug.LogError ("[Bundle] tex is null");
				return null;
			}
			
			if (canvas == null)
			{
				Debug.LogError ("[Bundle] canvas is null");
				return null;
			}
			
			// prohibitSharedTexture is passed straight to UniSWFUtils.LoadMaterial, which builds
			// the material.
			var material = UniSWFUtils.LoadMaterial(tex, prohibitSharedTexture);
			// Clears earlier drawing so the canvas shows only this texture.
			canvas.graphics.clear();
			// Maps the whole texture (UV 0 to 1) onto a rectangle of its pixel size: a 512×256
			// texture fills (0, 0, 512, 256).
			canvas.graphics.drawRectUV(
				material, new Rect(0, 0, 1, 1), new Rect(0, 0, tex.width, tex.height));

			return material;
		}


		/// <summary>
		/// ガチャ表示UIのバンドルを返却する
		/// </summary>
		/// <param name="callback">Callback.</param>
		public static IEnumerator GetGachaBundle (Action<AssetBundle> callback)
		{	
			// Without a bundle ID the callback is never called; the error is only logged.
			var assetInfo = AssetsVersions.Instance.BundleInfo_Gacha;
			if (!assetInfo.HasValue) {
				Debug.LogError ("[Bundle] Gacha bundle has no bundle id.");
				return Routine.Empty ();
			}
			
			return 
				AssetBundleRegistory.HasBundle(assetInfo) ?
					Routine.Func(() => callback(AssetBundleRegistory.GetBundle(assetInfo)))
						:
				AssetBundleLoader.DownloadAndCache(assetInfo, false, callback, null, error => Debug.LogError(error));
		}

		#region AssetBundleManager のバンドル

		// The loaders below read bundles through AssetBundleManager. A bundle is named
		// "<directory>/<name>" (lowercased by the manager) and holds the asset <name>, as
		// AssetDisplayAlert loads "trialdeck/<name>". The directories are those the preloader names
		// (AssetBundlePreloader: "chara/<type>/<id>", "battleparticle/battleparticle",
		// "battlegameboard/atlases", and battletop, ugui, evitem, tips, gacha, stage) and
		// TopBannerModel's "eventbanner/<name>". Where the code gives no name, the name follows
		// that pattern and the comment says so.

		/// <summary>
		/// Starts loading the asset from its bundle through AssetBundleManager.
		/// </summary>
		private static AssetBundleLoadAssetOperation LoadAsset(string assetBundleName, string assetName, Type type, bool autoUnload = false, LoadAssetType loadType = LoadAssetType.Asset)
		{
			// Forwards to AssetBundleManager in its own order: loadType goes before autoUnload.
			return AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, type, loadType, autoUnload);
		}

		/// <summary>
		/// Unloads every loaded bundle under the directory (for example "battleparticle").
		/// </summary>
		private static void UnloadDirectory(string directory, bool forced = false)
		{
			// Loaded bundle keys are compared with a lowercase prefix plus slash, so
			// "battleparticle" matches "battleparticle/x" but not "battleparticlex/x".
			var prefix = directory.ToLower() + "/";
			// The matching keys are copied to a list first because unloading changes the
			// loaded-bundle dictionary, and changing a Dictionary while enumerating it throws.
			foreach (var name in AssetBundleManager.m_LoadedAssetBundles.Keys.Where(name => name.StartsWith(prefix)).ToList())
			{
				AssetBundleManager.UnloadAssetBundle(name, forced);
			}
		}

		/// <summary>
		/// Unloads a texture's material and then its bundle.
		/// </summary>
		private static void UnloadMaterial(string assetBundleName, string assetName)
		{
			// The material goes first, then the bundle it was built from; only the bundle name is
			// lowercased for AssetBundleManager.
			MaterialManager.UnloadMaterial(assetBundleName, assetName);
			AssetBundleManager.UnloadAssetBundle(assetBundleName.ToLower());
		}

		/// <summary>
		/// The CRC-32 of a file, read through the buffer (AssetBundleCaching compares it with crc.json).
		/// </summary>
		public static uint CRC32(string path, ref byte[] buffer)
		{
			// Standard CRC-32 from System.IO.Hashing, fed in chunks so the file is never read
			// whole into memory.
			var crc = new System.IO.Hashing.Crc32();
			using (var stream = System.IO.File.OpenRead(path))
			{
				int read;
				// Reads at most buffer.Length bytes each time and hashes only the bytes read; a
				// zero-length buffer reads nothing and returns the CRC of empty data.
				while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					crc.Append(new ReadOnlySpan<byte>(buffer, 0, read));
				}
			}
			// The hash covers every byte read up to end of file.
			return crc.GetCurrentHashAsUInt32();
		}

		/// <summary>
		/// In the editor, bundles built for a device carry shaders the editor can't draw: each
		/// renderer's materials take the editor's shader of the same name again.
		/// </summary>
		public static void ResetShaderInEditor(GameObject gameObject, bool includeInactive = false)
		{
			// Outside the editor, and for a null object, nothing changes.
			if (!Application.isEditor || gameObject == null)
			{
				return;
			}
			// includeInactive decides whether renderers on inactive children are fixed too.
			foreach (var renderer in gameObject.GetComponentsInChildren<Renderer>(includeInactive))
			{
				// The shared material is changed, so every renderer using it gets the new shader.
				var material = renderer.sharedMaterial;
				if (material != null && material.shader != null)
				{
					// Looks up the shader by the bundle shader's name, so the editor uses its own
					// build of the same shader.
					material.shader = Shader.Find(material.shader.name);
				}
			}
		}

		// 音: each sound file is the bundle "<directory>/<name>" holding the text asset
		// "<name>.<extension>"; the resource settings are the bundle "audiosettings" (named as
		// AssetBundleManager's "embedsettings" and "expirationsettings": the code gives no name).

		public static AssetBundleLoadAssetOperation LoadAudioResourceSettings()
		{
			// A null asset name with LoadAssetType.AllAssets asks for the bundle's assets of this
			// type rather than one asset by name; the bundle is loaded with auto-unload on.
			return LoadAsset("audiosettings", null, typeof(AudioResourceSetting), true, LoadAssetType.AllAssets);
		}

		/// <summary>
		/// The version of a sound file's bundle: its hash in the manifest.
		/// </summary>
		public static string GetAudioVersion(string directory, string name)
		{
			Hash128 version;
			// The bool result is ignored; the returned string is whatever hash the call wrote to
			// version.
			AssetBundleManager.IsVersionCached((directory + "/" + name).ToLower(), out version);
			return version.ToString();
		}

		public static AssetBundleLoadAssetOperation LoadAudioTextAsset(string directory, string name, string extension)
		{
			// The asset inside carries the extension, as "bgm01.ogg" in the bundle
			// "<directory>/bgm01".
			return LoadAsset(directory + "/" + name, name + "." + extension, typeof(TextAsset), true);
		}

		// キャラ: type is "Piece", "512", "Main" (1024) or "Boss", as AssetBundlePreloader names "chara/piece/<id>".

		public static AssetBundleLoadAssetOperation LoadChara(string charaID, string type)
		{
			// The path is passed as built; the asset has the same name as the character ID.
			return LoadAsset("chara/" + type + "/" + charaID, charaID, typeof(Texture2D));
		}

		public static LoadMaterialOperation LoadCharaMaterial(string charaID, string type)
		{
			// The type is lowercased here, as in UnloadCharaMaterial, so loading and unloading
			// name the same bundle.
			return MaterialManager.LoadMaterialAsync("chara/" + type.ToLower() + "/" + charaID, charaID);
		}

		public static void UnloadCharaMaterial(string charaID, string type)
		{
			// A character view that never loaded (CharacterView.Show not run yet) has no type and nothing to unload.
			if (type == null) {
				return;
			}
			UnloadMaterial("chara/" + type.ToLower() + "/" + charaID, charaID);
		}

		/// <summary>
		/// Downloads the characters' bundles to the cache; with autoUnload false they stay loaded
		/// for LoadChara until UnloadCharas.
		/// </summary>
		public static AssetBundlePreloadOperation PreloadCharas(IEnumerable<string> charaIDs, string type, bool autoUnload = true)
		{
			var settings = new Dictionary<string, bool>();
			foreach (var charaID in charaIDs)
			{
				// Keys are lowercased to match the manager's names; a repeated ID only overwrites
				// its own entry, so each bundle appears once.
				settings[("chara/" + type + "/" + charaID).ToLower()] = autoUnload;
			}
			// The first dictionary is passed empty; only these character bundles go to the preload
			// operation.
			return new AssetBundlePreloadOperation(new Dictionary<string, bool>(), settings);
		}

		public static void UnloadCharas(IEnumerable<string> charaIDs, string type, bool forced)
		{
			foreach (var charaID in charaIDs)
			{
				// forced is passed to the manager for each character; the path is lowercased as in
				// PreloadCharas.
				AssetBundleManager.UnloadAssetBundle(("chara/" + type + "/" + charaID).ToLower(), forced);
			}
		}

		/// <summary>
		/// 声優の名前ボタン: the texture "<id>_actorBtn" (DrawVoiceActorTexture's name) in "chara/actorbtn/<id>" (the directory follows the pattern).
		/// </summary>
		public static LoadMaterialOperation LoadCharaActorButtonMaterial(string charaID)
		{
			// For ID "c01" this loads the material for "c01_actorBtn" from "chara/actorbtn/c01".
			return MaterialManager.LoadMaterialAsync("chara/actorbtn/" + charaID, charaID + "_actorBtn");
		}

		// バトル・パーティクル: the effects every battle shares (isGlobal) are in
		// "battleparticle/battleparticle", the preloader's "エフェクト用小物の画像セット"; any other
		// effect, as a skill's effect ID, names its own bundle "battleparticle/<name>" (SkillPresentation:
		// "バンドル特定"); the skill-to-effect map is "battleparticle/skillparticlemapper" (the name
		// follows the pattern).

		/// <summary>
		/// One effect, or with no name every shared effect (BattleWarmup loads them ahead of battle).
		/// </summary>
		public static AssetBundleLoadAssetOperation LoadBattleParticle(string particleName = null, bool isGlobal = false)
		{
			// With no name, every GameObject in the shared bundle is loaded, and the bundle stays
			// loaded.
			if (particleName == null)
			{
				return LoadAsset("battleparticle/battleparticle", null, typeof(GameObject), false, LoadAssetType.AllAssets);
			}
			// isGlobal loads the named effect from the shared bundle; otherwise it comes from its
			// own bundle, so "fx01" reads "battleparticle/fx01".
			return LoadAsset(isGlobal ? "battleparticle/battleparticle" : "battleparticle/" + particleName, particleName, typeof(GameObject));
		}

		public static AssetBundleLoadAssetOperation LoadBattleSkillParticle(string fxID)
		{
			// Skill effects always use their own bundle, never the shared one.
			return LoadBattleParticle(fxID);
		}

		public static AssetBundleLoadAssetOperation LoadBattleParticleMapper()
		{
			// The mapper is a text asset loaded with auto-unload on.
			return LoadAsset("battleparticle/skillparticlemapper", "SkillParticleMapper", typeof(TextAsset), true);
		}

		public static void UnloadBattleParticle()
		{
			// Forced unload of every bundle under "battleparticle", the shared one included.
			UnloadDirectory("battleparticle", true);
		}

		// ゲームボード: the piece atlases in "battlegameboard/atlases"; the special cells'
		// prefabs in "battlegameboard/specialcell" (the name follows the pattern).

		public static AssetBundleLoadAssetOperation LoadBattleBoardAtlas(string atlasName)
		{
			// Every atlas comes from the one shared bundle, picked by asset name.
			return LoadAsset("battlegameboard/atlases", atlasName, typeof(Texture2D));
		}

		public static AssetBundleLoadAssetOperation LoadSpecialCell(string name)
		{
			return LoadAsset("battlegameboard/specialcell", name, typeof(GameObject));
		}

		public static void UnloadSpecialCell()
		{
			// Forced unload of the special-cell bundle only; the atlases stay loaded.
			AssetBundleManager.UnloadAssetBundle("battlegameboard/specialcell", true);
		}

		// バトルトップ: "battletop/battletop" (the name follows the pattern).

		public static AssetBundleLoadAssetOperation LoadBattleTopAsset<T>(string assetName) where T : UnityEngine.Object
		{
			// T fixes the asset type, so the same name can load a different kind of asset.
			return LoadAsset("battletop/battletop", assetName, typeof(T));
		}

		public static void UnloadBattleTop()
		{
			// Forced unload of everything under "battletop".
			UnloadDirectory("battletop", true);
		}

		// ステージ: "stage/<id>" holds what Resources holds for the default stage under
		// "Stages/default_merged", "Stages/default_cubes" and "Stages/defaultSetting".

		public static AssetBundleLoadAssetOperation LoadStageCylinder(string stageID)
		{
			// For stage "s01" this loads the texture "s01_merged" from "stage/s01".
			return LoadAsset("stage/" + stageID, stageID + "_merged", typeof(Texture2D));
		}

		public static AssetBundleLoadAssetOperation LoadStageCube(string stageID)
		{
			return LoadAsset("stage/" + stageID, stageID + "_cubes", typeof(Texture2D));
		}

		public static AssetBundleLoadAssetOperation LoadStageSetting(string stageID)
		{
			// For stage "s01" this loads "s01Setting", a text asset loaded with auto-unload on.
			return LoadAsset("stage/" + stageID, stageID + "Setting", typeof(TextAsset), true);
		}

		// Tips: "tips/tips".

		public static AssetBundleLoadAssetOperation LoadTips()
		{
			// The tips text asset is loaded with auto-unload on.
			return LoadAsset("tips/tips", "tips", typeof(TextAsset), true);
		}

		// UGUI: a screen's views are "ugui/<directory>" (BattleTopViewController: "battle_top").

		public static AssetBundleSearchAssetsOperation LoadUGUIBundles(string[] directories)
		{
			// Directories are lowercased before they go to the search operation, as "Battle_Top"
			// becomes "ugui/battle_top".
			return new AssetBundleSearchAssetsOperation(directories.Select(directory => "ugui/" + directory.ToLower()).ToList());
		}

		public static void UnloadUGUIBundles(string[] directories)
		{
			foreach (var directory in directories)
			{
				// Unloads only the named directories' bundles, lowercasing each name to match
				// LoadUGUIBundles.
				AssetBundleManager.UnloadAssetBundle(("ugui/" + directory).ToLower());
			}
		}

		public static AssetBundleLoadAssetOperation LoadUGUIAsset(string directory, string assetName)
		{
			return LoadAsset("ugui/" + directory, assetName, typeof(GameObject));
		}

		// 進化アイテム: "evitem/ev_item_<id>" and its name plate "evitem/ev_item_name_<id>" (AssetsVersions' names).

		private static string EvItemName(string itemID, bool isName)
		{
			// For item "12": "ev_item_12", or with isName "ev_item_name_12"; the bundle and the
			// asset share this name.
			return (isName ? "ev_item_name_" : "ev_item_") + itemID;
		}

		public static LoadMaterialOperation LoadEvItemMaterial(string itemID, bool isName = false)
		{
			// The bundle is "evitem/" plus the same name, so "evitem/ev_item_12" holds
			// "ev_item_12".
			return MaterialManager.LoadMaterialAsync("evitem/" + EvItemName(itemID, isName), EvItemName(itemID, isName));
		}

		public static void UnloadEvItemMaterial(string itemID, bool isName = false)
		{
			UnloadMaterial("evitem/" + EvItemName(itemID, isName), EvItemName(itemID, isName));
		}

		// バナー: "eventbanner/<name>" (TopBannerModel) and "packbanner/<name>" (the name follows the pattern).

		public static AssetBundleLoadAssetOperation LoadEventBanner(string bannerName)
		{
			// Loads the banner texture with auto-unload on; LoadEventBannerMaterial gives a
			// material for the same banner instead.
			return LoadAsset("eventbanner/" + bannerName, bannerName, typeof(Texture2D), true);
		}

		public static LoadMaterialOperation LoadEventBannerMaterial(string bannerName)
		{
			return MaterialManager.LoadMaterialAsync("eventbanner/" + bannerName, bannerName);
		}

		public static void UnloadEventBannerMaterial(string bannerName)
		{
			UnloadMaterial("eventbanner/" + bannerName, bannerName);
		}

		public static LoadMaterialOperation LoadPackBannerMaterial(string bannerName)
		{
			return MaterialManager.LoadMaterialAsync("packbanner/" + bannerName, bannerName);
		}

		public static void UnloadPackBannerMaterial(string bannerName)
		{
			UnloadMaterial("packbanner/" + bannerName, bannerName);
		}

		// エリアマップ: an area's layout "areamap/area<id>" and a layer sprite's set, one sprite
		// per environment, "areamap/<sprite name>" (the names follow the pattern).

		public static AssetBundleLoadAssetOperation LoadAreaMapAreaLayout(int areaID)
		{
			// For area 3 this loads "area3" from "areamap/area3".
			return LoadAsset("areamap/area" + areaID, "area" + areaID, typeof(BraleZo.ReversiD.AreaMap.AreaMapAreaLayout));
		}

		public static AssetBundleLoadAssetOperation LoadAreaMapSprites(string spriteName)
		{
			// A null name with AllAssets loads every Sprite in the bundle, one per environment.
			return LoadAsset("areamap/" + spriteName, null, typeof(UnityEngine.Sprite), false, LoadAssetType.AllAssets);
		}

		public static void UnloadAreaMap()
		{
			// Unlike the battle unloads, this one does not pass forced.
			UnloadDirectory("areamap");
		}

		// ガチャ: the machine, levers, coin and pieces in "gacha/gacha_machine" (AssetsVersions'
		// name), the stones and their textures in "gacha/gacha_stone" (the name follows the pattern).

		public static AssetBundleLoadAssetOperation LoadGachaMachine()
		{
			// The machine, levers, coin and pieces all come from this one bundle, picked by asset
			// name.
			return LoadAsset("gacha/gacha_machine", "GachaMachine", typeof(GameObject));
		}

		public static AssetBundleLoadAssetOperation LoadGachaLever(string leverName)
		{
			// The lever name is a suffix: "A" loads "LeverA".
			return LoadAsset("gacha/gacha_machine", "Lever" + leverName, typeof(GameObject));
		}

		public static AssetBundleLoadAssetOperation LoadGachaCoin()
		{
			return LoadAsset("gacha/gacha_machine", "Coin", typeof(GameObject));
		}

		public static AssetBundleLoadAssetOperation LoadGachaPiece(string pieceName)
		{
			return LoadAsset("gacha/gacha_machine", pieceName, typeof(GameObject));
		}

		public static AssetBundleLoadAssetOperation LoadGachaStone(string stoneName)
		{
			return LoadAsset("gacha/gacha_stone", stoneName, typeof(GameObject));
		}

		public static AssetBundleLoadAssetOperation LoadGachaStoneTexture(string textureName)
		{
			return LoadAsset("gacha/gacha_stone", textureName, typeof(Texture2D));
		}

		public static void UnloadGacha()
		{
			// Forced unload of the machine bundle only; the stone bundle has its own unload.
			AssetBundleManager.UnloadAssetBundle("gacha/gacha_machine", true);
		}

		public static void UnloadGachaStone()
		{
			AssetBundleManager.UnloadAssetBundle("gacha/gacha_stone", true);
		}

		#endregion
	} // class
} // namespace
