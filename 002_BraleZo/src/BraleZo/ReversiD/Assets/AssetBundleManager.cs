/*
 * Keeps static registries of AssetBundles: finished bundles, bundles still downloading, download
 * errors, reference counts, embedded-bundle hashes, a bundle-to-variant map and per-bundle
 * expiration days. Call the setup steps in this order. InitializeForEmbedAssets sets the
 * StreamingAssets base URL and the resource loader, subscribes the download-finished handler and
 * registers embedded bundles. Initialize then reloads the platform-named bundle, and the handler
 * takes the AssetBundleManifest from it. InitializeExpirationSettings needs that manifest.
 * LoadAssetAsync and SearchAssetAsync lowercase and variant-remap a name, start or reference-count
 * its download and wrap it in an operation. UnloadAssetBundle decrements the count and unloads the
 * bundle at zero.
 */
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Cache;
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.swf;
using UnityEngine;
using UnityEngine.Events;

namespace BraleZo.ReversiD.Assets
{
	/// <summary>
	/// AssetBundle を利用したアセット管理クラスです。
	/// </summary>
	public class AssetBundleManager : MonoBehaviour
	{
		#region Variable

		/// <summary>
		/// リソースローダー
		/// </summary>
		internal static BuiltinResourceLoader m_ResourceLoader;

		/// <summary>
		/// バンドルの配布サーバのベースURL。
        /// 外部配信のAssetBundle用。
		/// </summary>
		private static string m_BaseDownloadingURL = string.Empty;

        /// <summary>
        /// バンドルの配布サーバのベースURL。
        /// 埋め込みのAssetBundle用。
        /// </summary>
        private static string m_EmbedBaseDownloadingURL = string.Empty;

        /// <summary>
        /// 埋め込みAssetBundleのハッシュ値
        /// </summary>
        internal static Dictionary<string, Hash128> m_EmbedAssetBundleHashs = new Dictionary<string, Hash128>();

		/// <summary>
		/// すべてのアセットバンドルの現在の状態を含んでいる、 AssetBundleManifest への参照。
		/// </summary>
		private static AssetBundleManifest m_AssetBundleManifest = null;

		/// <summary>
		/// AssetBundleManifest のバージョン定義。
		/// </summary>
		private static string m_AssetBundleManifestVersion = null;

		/// <summary>
		/// すべてのアセットバンドルの参照数。
		/// </summary>
		internal static Dictionary<string, int> m_ReferencedCounts = new Dictionary<string, int>();

		/// <summary>
		/// バリアント一覧
		/// </summary>
		private static string[] m_ActiveVariants = new string[0];

		/// <summary>
		/// バンドル名とバリアントのマップ
		/// </summary>
		internal static Dictionary<string, string> m_VariantMap = new Dictionary<string, string>();

		/// <summary>
		/// ロードが完了したアセットバンドル
		/// </summary>
		internal static Dictionary<string, AssetBundle> m_LoadedAssetBundles = new Dictionary<string, AssetBundle>();

		/// <summary>
		/// ダウンロード中のアセットバンドル
		/// </summary>
		internal static List<string> m_DownloadingBundles = new List<string>();

		/// <summary>
		/// ダウンロード失敗したアセットバンドル
		/// </summary>
		internal static Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();

        /// <summary>
        /// AssetBundle 有効期限 キャッシュ
        /// </summary>
        internal static Dictionary<string, int> m_ExpirationDates = new Dictionary<string, int>();

        #endregion Variable

        #region Property

		/// <summary>
		/// バリアント一覧
		/// </summary>
		public static string[] ActiveVariants
		{
			get
			{
				// Read by UpdateVariantMap when it filters variants, so assign this before any
				// embed settings or manifest are processed.
				return m_ActiveVariants;
			}
			set
			{
				// Only bundles registered after this assignment see the new list; entries already
				// in m_VariantMap are not rebuilt.
				m_ActiveVariants = value;
			}
		}

		#endregion Property

        #region Method
        #region base

        /// <summary>
        /// 埋め込みAssetBundle用の配布サーバのベースURLを設定します
        /// </summary>
        private static void SetupEmbedAssetBundleBaseDownloadingURL()
        {
            // Path.Combine inserts the separator between the StreamingAssets path and the platform
            // name, and the trailing "/" lets LoadAssetBundle append the bundle name directly. For
            // platform name P the result is streamingAssetsPath/P/.
            m_EmbedBaseDownloadingURL = System.IO.Path.Combine(Application.streamingAssetsPath, Utility.GetPlatformName()) + "/";
        }

        /// <summary>
        /// 外部配信AssetBundle用の配布サーバのベースURLを設定します
        /// </summary>
        public static void SetAssetBundleBaseDownloadingURL(string absolutePath)
        {
            m_BaseDownloadingURL = absolutePath + Utility.GetPlatformName() + "/";
        }

        /// <summary>
        /// AssetBundleの配布サーバのベースURLを取得します。
        /// </summary>
        /// <returns>AssetBundleの配布サーバのURL</returns>
        /// <param name="assetBundleName">AssetBundle名</param>
        public static string GetAssetBundleBaseDownloadingURL(string assetBundleName)
        {
            // リソースの埋め込みのバンドルの場合は、StreamingAssets フォルダを参照させ、
            // サーバーからの配信バンドルでは配布サーバのURL参照とする。
            string baseDownloadingURL = m_EmbedAssetBundleHashs.ContainsKey(assetBundleName) ?
                m_EmbedBaseDownloadingURL : m_BaseDownloadingURL;

            // A bundle counts as embedded only after SetEmbedAssetBundle has registered it, so
            // registration must happen before its first LoadAssetBundle.
            return baseDownloadingURL;
        }

        /// <summary>
        /// 埋め込みAssetBundleのハッシュ値を設定
        /// </summary>
        private static void SetEmbedAssetBundle(string assetBundleName, int versionNumber)
        {
            // 引数の数値を32桁の16進数表記（Hash128）に変換
            Hash128 version = Hash128.Parse(versionNumber.ToString("D32"));
            // "D32" left-pads the decimal digits to 32 characters, which Hash128.Parse then reads
            // as hex; for example, 12 becomes thirty 0s followed by "12", which is the hash 0x12.
            // A later call for the same name overwrites the earlier hash.
            m_EmbedAssetBundleHashs[assetBundleName] = version;
        }

        /// <summary>
        /// AssetBundle を初期化する
        /// </summary>
        /// <param name="manifestVersion">manifestVersion</param>
        public static AssetBundleLoadAssetOperation Initialize(string manifestVersion = null)
        {
            // Kept as the fallback hash that IsVersionCached uses while no manifest is loaded.
            m_AssetBundleManifestVersion = manifestVersion;

            // AssetBundleManifest バージョン定義が無い場合は、
            //語尾のリクエストクエリは付加しない。
            if (m_AssetBundleManifestVersion == null) {
                // A non-null version leaves enableQuery as it already was; this line never turns
                // it back on.
                AssetBundleDownloadFromWebOperation.enableQuery = false;
            }

            // プラットフォーム名の AssetBundle をロード。AssetBundleManifest を取得。
            string assetBundleName_Platform = Utility.GetPlatformName();
            // Cleared so that GetAllAssetBundleNames and IsVersionCached stop using the old
            // manifest until OnDownloadOperationFinished stores the new one.
            m_AssetBundleManifest = null;
            // This drops one reference and unloads the bundle only if the count reaches zero. If
            // other references remain, the LoadAssetBundle call that follows just increments the
            // count and starts no download.
            AssetBundleManager.UnloadAssetBundle(assetBundleName_Platform);
            // forceDownload true bypasses the cache for an embedded platform bundle and is passed
            // on to the web operation for a served one.
            AssetBundleManager.LoadAssetBundle(assetBundleName_Platform, true);
            // The operation waits for the platform bundle and loads its asset named
            // "AssetBundleManifest". autoUnload is false, so the bundle stays loaded for later
            // manifest queries.
            AssetBundleLoadAssetOperation operation = new AssetBundleLoadAssetOperation(
                                                          assetBundleName_Platform,
                                                          "AssetBundleManifest", // ID固定
                                                          typeof(AssetBundleManifest),
                                                          LoadAssetType.Asset,
                                                          false // Unload しない
                                                      );

            // The caller must run this operation to completion before relying on the manifest,
            // because OnDownloadOperationFinished sets it only after the download ends.
            return operation;
        }

        /// <summary>
        /// 埋め込みAssetBundle用の初期化を行います
        /// </summary>
        public static IEnumerator InitializeForEmbedAssets()
        {
            // The embed URL must be set before any embedded bundle is loaded, since
            // GetAssetBundleBaseDownloadingURL returns it as stored.
            SetupEmbedAssetBundleBaseDownloadingURL();
            // This loader is the one that GetLoadedAssetBundle adds bundles to and
            // UnloadAssetBundle removes them from.
            m_ResourceLoader = MovieClipPlayer.rootResourceLoader as BuiltinResourceLoader;
            // This is the only place the private handler is subscribed, so downloads started
            // before this line are never moved into m_LoadedAssetBundles or m_DownloadingErrors.
            AssetOperationManager.AddFinishedEventListener<AssetBundleDownloadOperation>(OnDownloadOperationFinished);
            // AssetBundleキャッシュの初期化完了まで待つ
            yield return new WaitUntil(() => Caching.ready);

            // 埋め込み用配信設定ファイルのロード
            string embedSettingsAssetBundleName = "embedsettings";
            // Registering version 0 first makes embedsettings resolve to StreamingAssets and skips
            // the manifest lookup in IsVersionCached.
            SetEmbedAssetBundle(embedSettingsAssetBundleName, 0); // アセットバンドルファイル本体の埋め込み
            AssetBundleManager.LoadAssetBundle(embedSettingsAssetBundleName, true);
            // All EmbedSetting assets are loaded from the bundle, and autoUnload true lets the
            // bundle be released once they are read.
            AssetBundleLoadAssetOperation operation = new AssetBundleLoadAssetOperation(embedSettingsAssetBundleName, null, typeof(EmbedSetting), LoadAssetType.AllAssets, true);
            yield return operation;

            // 配信設定ファイルを基に埋め込み用AssetBundleのハッシュを積む
            foreach (EmbedSetting embedSetting in operation.GetAssets<EmbedSetting>() ) {
                // Each setting's bundle and its variant names share one embedVersion, so they all
                // get the same padded hash.
                SetEmbedAssetBundle(embedSetting.assetBundleName, embedSetting.embedVersion);
                // バリアント付きのAssetBundleも作る
                foreach (string assetBundleWithVariant in embedSetting.GetAssetBundlesWithVariant() ) {
                    SetEmbedAssetBundle(assetBundleWithVariant, embedSetting.embedVersion);
                    // アクティブバリアントとのマップを保持
                    UpdateVariantMap(assetBundleWithVariant);
                }
            }
        }

        /// <summary>
        /// アセットバンドル有効期限設定の初期化
        /// </summary>
        public static IEnumerator InitializeExpirationSettings()
        {
            // Bundle names and hashes come from the manifest, so this must run after Initialize's
            // operation has finished.
            if (m_AssetBundleManifest == null) {
                Debug.LogWarning("AssetBundleManifestObject が無いため有効期限の設定ができません");
                yield break;
            }

            // アセットバンドルの有効期限設定ファイルを取得
            string expirationSettingAssetBundleName = "expirationsettings";
            // forceDownload false lets a cached copy be used. Whether the web or the
            // StreamingAssets path is taken depends on whether "expirationsettings" was registered
            // as embedded.
            LoadAssetBundle(expirationSettingAssetBundleName, false);
            AssetBundleLoadAssetOperation operation = new AssetBundleLoadAssetOperation(
                    expirationSettingAssetBundleName,
                    null,
                    typeof(ExpirationSetting),
                    LoadAssetType.AllAssets,
                    true
                );
            yield return operation;
            // On failure m_ExpirationDates stays empty, and LoadAssetBundle then passes 0 days for
            // every served bundle.
            if (operation.error != null) {
                Debug.LogWarning("有効期限設定ファイルのロードに失敗");
                yield break;
            }

            // アセットバンドル名の検索用ディレクトリ名と期限日数を
            // キャッシュする Dictionary<string[], int> を作成。
            Dictionary<string[], int> expirationDates = new Dictionary<string[], int>();
            foreach (ExpirationSetting expirationSetting in operation.GetAssets<ExpirationSetting>() ) {
                expirationDates[expirationSetting.directoryRequirements] = expirationSetting.dates;
            }

            // AssetBundle名一覧を取得して、アセットバンドル検索用のディレクトリ名を
            // キャッシュから検索し、検索値が含まれていれば、期限日数を記録する。
            foreach (string assetBundleName in GetAllAssetBundleNames() ) {
                // The first requirement that matches in the dictionary's enumeration decides the
                // bundle's days, and the break stops further checks.
                foreach (string[] directoryRequirements in expirationDates.Keys) {
                    string nameRemovedDirectory;
                    // The stripped name written to nameRemovedDirectory is not used here; only the
                    // match result matters.
                    if (AssetBundleUtils.IsMatchingName(assetBundleName, out nameRemovedDirectory, null, directoryRequirements)) {
                        // 検索対象のディレクトリが見つかったのでキャッシュに保存
                        m_ExpirationDates[assetBundleName] = expirationDates[directoryRequirements];
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 指定された名前の AssetBundle ファイルのロードを開始する。
        /// 指定の AssetBundle ファイルのロードに失敗した場合は
        /// m_DownloadingErrors に記録される。
        /// </summary>
        /// <param name="assetBundleName">assetBundleName</param>
        /// <param name="forceDownload">強制ダウンロード</param>
        protected static AssetBundleDownloadOperation LoadAssetBundle(string assetBundleName, bool forceDownload)
        {
            // ロード済み もしくは ダウンロード中ならフォールスルー。
            AssetBundle _assetBundle;
            // A bundle that is already loaded or in flight gets one more reference and a null
            // return, so callers must not depend on the returned operation.
            if (m_LoadedAssetBundles.TryGetValue(assetBundleName, out _assetBundle) || m_DownloadingBundles.Contains(assetBundleName)) {
                m_ReferencedCounts[assetBundleName]++;
                return null;
            }

            // 新規にロードを開始するので記録
            m_DownloadingBundles.Add(assetBundleName);
            // Clearing the old failure keeps GetLoadedAssetBundle from reporting it while the new
            // attempt runs.
            if (m_DownloadingErrors.ContainsKey(assetBundleName)) {
                m_DownloadingErrors.Remove(assetBundleName);
            }
            // Each new download starts at one reference; an entry left at 0 by UnloadAssetBundle
            // is reset here.
            m_ReferencedCounts[assetBundleName] = 1;

            // アセットバンドルの配信先ベースURL にアセットバンドル名を追加し、
            // ロード先URLを生成
            string assetBundleLoadingUrl = GetAssetBundleBaseDownloadingURL( assetBundleName) + assetBundleName;

            // アセットバンドルの埋め込みを参照して、ロード用のハッシュを取得。
            bool isAssetBundleEmbed = m_EmbedAssetBundleHashs.ContainsKey(assetBundleName);
            Hash128 version;
            // Only the out hash is used. It comes from the embed table, then the manifest, then
            // the default version, and the cache result is discarded.
            IsVersionCached(assetBundleName, out version);
            if (isAssetBundleEmbed) {
                // 埋め込みアセットバンドルのロード
                WWW www;
                // With forceDownload the bundle is read directly with new WWW, ignoring the cache,
                // so a rebuilt bundle is picked up.
                if (forceDownload) {
                    // エディタ再生中、再生中にビルドした場合に再生を継続した場合、
                    // ビルドしたアセットバンドルが反映されないため、キャッシュを優先せずに
                    // アセットを読み込む機能を追加しました。
                    www = new WWW(assetBundleLoadingUrl);
                }
                else{
                    // The cached copy is reused only when its stored hash equals the embed hash;
                    // otherwise the file is read again.
                    www = WWW.LoadFromCacheOrDownload(assetBundleLoadingUrl, version);
                }
                return new AssetBundleDowloadFromStreamingAssetsOperation(assetBundleName, www);
            }
            else {
                // 外部配信アセットバンドルのロード
                int expirationDate = 0;
                // A bundle with no expiration entry keeps the value 0.
                m_ExpirationDates.TryGetValue(assetBundleName, out expirationDate);
                // The hash is passed as a string together with the expiration days and the force
                // flag.
                return new AssetBundleDownloadFromWebOperation(assetBundleName, assetBundleLoadingUrl, version.ToString(), expirationDate, forceDownload);
            }
        }

        /// <summary>
        /// 指定されたアセットバンドル展開名のファイルのアンロードを行って、メモリから削除します。
        /// </summary>
        /// <param name="assetBundleName">assetBundleName</param>
        public static void UnloadAssetBundle(string assetBundleName, bool forced = false)
        {
            // Callers pass the base name; the remap turns it into the same variant name that was
            // used at load time.
            assetBundleName = RemapVariantName(assetBundleName);

            // ロード済みかどうか
            string error;
            // A recorded error, an unknown name or a bundle still downloading all return null, and
            // the counts stay unchanged.
            AssetBundle assetBundle = GetLoadedAssetBundle(assetBundleName, out error);
            if (assetBundle == null) {
                return;
            }

            // ロード参照カウンタをマイナスにさせない
            m_ReferencedCounts[assetBundleName] = forced ? 0 : Mathf.Max(0, --m_ReferencedCounts[assetBundleName]);

            // 誰も使っていない場合は AssetBundle を削除して、AssetBundleManager 上からも削除
            if (m_ReferencedCounts[assetBundleName] == 0) {
                // The bundle is detached from the resource loader before being unloaded, so the
                // loader does not keep it.
                if (m_ResourceLoader.bundles.Contains(assetBundle)) {
					m_ResourceLoader.removeAssetBundle(assetBundle);
				}
                // Unload(false) releases the bundle data but leaves objects already loaded from it
                // alive; Resources.UnloadUnusedAssets can free them later.
                assetBundle.Unload(false);
                // The count entry stays at 0, and a later LoadAssetBundle resets it to 1.
                m_LoadedAssetBundles.Remove(assetBundleName);
            }
        }

        /// <summary>
        /// アセットバンドルのロード終了時に呼ばれます。
        /// </summary>
        /// <param name="operation">operation</param>
        private static void OnDownloadOperationFinished(AssetAsyncOperation operation)
        {
            // The subscription in InitializeForEmbedAssets is for AssetBundleDownloadOperation
            // only, so this cast receives that type.
            AssetBundleDownloadOperation downloadOperation = operation as AssetBundleDownloadOperation;
            // AssetBundle のダウンロード操作に成功すると、AssetBundle ファイルがロードされていて、
            // ロード済みアセットバンドルの Dictionary に挿入されます。
            if (downloadOperation.error == null) {
                // プラットフォーム名の AssetBundle がダウンロードできたときは
                // AssetBundleManifest も取得しています。
                if (downloadOperation.assetBundleName == Utility.GetPlatformName()) {
                    // Only the platform-named bundle carries the manifest, and its variant names
                    // are fed into the map right away.
                    m_AssetBundleManifest = downloadOperation.assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
                    foreach (string assetBundleWithVariant in m_AssetBundleManifest.GetAllAssetBundlesWithVariant() ) {
                        UpdateVariantMap(assetBundleWithVariant);
                    }
                }

                // 挿入はロードが終わっていなくても行う。
                // 途中での参照ができてしまうが、アセット取得側ですでにロードが終わるまで待つ対応は取られている。
                m_LoadedAssetBundles[downloadOperation.assetBundleName] = downloadOperation.assetBundle;
            }
            else {
                string message = string.Format("Failed downloading bundle {0} from {1}: {2}",
                        downloadOperation.assetBundleName, downloadOperation.sourceURL, downloadOperation.error);
                // The message stays until the next LoadAssetBundle for that name, and
                // GetLoadedAssetBundle returns it meanwhile.
                m_DownloadingErrors[downloadOperation.assetBundleName] = message;
            }

            // ロードが終わったアセットバンドルをダウンロード中リストから削除
            m_DownloadingBundles.Remove(downloadOperation.assetBundleName);
        }

        /// <summary>
        /// バンドル名とバリアントのマップを保持しておく
        /// </summary>
        /// <param name="assetBundleWithVariant"></param>
        private static void UpdateVariantMap(string assetBundleWithVariant)
        {
            // バンドル名とバリアント名に分割
            int index = assetBundleWithVariant.LastIndexOf('.');
            // A name with no dot has no variant and is not mapped.
            if (index == -1) {
                return;
            }
            string assetBundleName = assetBundleWithVariant.Substring(0, index);
            // The name is split at the last dot, so "ugui/panel.hd" gives "ugui/panel" and "hd".
            string variant = assetBundleWithVariant.Substring(index + 1, assetBundleWithVariant.Length - (index + 1));
            
            // バリアント名が使用するリストに含まれているかをチェック。
            // 含まれていなければ、マップには登録しない
            if (Array.IndexOf(m_ActiveVariants, variant) != -1) {
                // If several active variants exist for one bundle, the last one processed wins.
                m_VariantMap[assetBundleName] = variant;
            }
        }
        #endregion base

        #region load
        /// <summary>
        /// バンドル一覧を返す。
        /// </summary>
        public static IEnumerable<string> GetAllAssetBundleNames()
        {
            // Without a manifest this yields no names, so callers such as
            // InitializeExpirationSettings simply find nothing.
            if (m_AssetBundleManifest == null) {
                Debug.LogWarning("AssetBundleManifestObject が無いためAssetBundle一覧を取得できません");
                yield break;
            }

            foreach (string assetBunelName in m_AssetBundleManifest.GetAllAssetBundles() ) {
                yield return assetBunelName;
            }
        }

        /// <summary>
        /// アセットをロードします。
        /// </summary>
        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type, LoadAssetType loadType = LoadAssetType.Asset, bool autoUnload = false, bool forceDownload = false)
        {
            // Lowercasing comes before the remap, so map keys and the manifest names they come
            // from must be lowercase to match.
            assetBundleName = assetBundleName.ToLower();

            assetBundleName = RemapVariantName(assetBundleName);
            // The download result is ignored; the asset operation locates the bundle by name. The
            // reference taken here is the one that autoUnload or UnloadAssetBundle later releases.
            LoadAssetBundle(assetBundleName, forceDownload);
            AssetBundleLoadAssetOperation operation = new AssetBundleLoadAssetOperation(assetBundleName, assetName, type, loadType, autoUnload);
            return operation;
        }

        /// <summary>
        /// アセットを検索する。
        /// </summary>
        public static AssetBundleSearchAssetOperation SearchAssetAsync(string assetBundleName, string assetName, bool autoUnload = false, bool forceDownload = false)
        {
            assetBundleName = assetBundleName.ToLower();

            assetBundleName = RemapVariantName(assetBundleName);
            // Same sequence as LoadAssetAsync, but the bundle is wrapped in a search operation.
            LoadAssetBundle(assetBundleName, forceDownload);
            AssetBundleSearchAssetOperation operation = new AssetBundleSearchAssetOperation(assetBundleName, assetName, autoUnload);
            return operation;
        }

        /// <summary>
        /// 指定されたアセットバンドル名がバリアントのマップに登録されていた場合、"." とバリアント名を付加した名前を返す
        /// </summary>
        /// <param name="assetBundleName"></param>
        /// <returns></returns>
        internal static string RemapVariantName(string assetBundleName)
        {
            string variant;
            if (m_VariantMap.TryGetValue(assetBundleName, out variant)) {
                // For example, "ugui/panel" mapped to "hd" returns "ugui/panel.hd"; unmapped names
                // come back unchanged.
                return assetBundleName + "." + variant;
            }
            return assetBundleName;
        }

        /// <summary>
        /// ロード済みのAssetBundleでassetBundleNameに一致したバンドルを返す。
        /// </summary>
        public static AssetBundle GetLoadedAssetBundle(string assetBundleName, out string error, bool addResource = false)
        {
            // A recorded failure takes precedence over any loaded entry; otherwise error comes
            // back null.
            if (m_DownloadingErrors.TryGetValue(assetBundleName, out error)) {
                return null;
            }

            AssetBundle bundle = null;
            if (m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle) ) {
                // With addResource the bundle is added to the resource loader once; the Contains
                // check prevents a second add.
                if (addResource && !m_ResourceLoader.bundles.Contains(bundle)) {
                    m_ResourceLoader.addAssetBundle(bundle);
                }
            }
            // This is null while the bundle is still downloading or was never requested.
            return bundle;
        }

        /// <summary>
        /// 指定されたアセットバンドルが、キャッシュ済みだった場合trueを返し、 version にアセットバンドルの Hash128 を返す。
        /// </summary>
        /// <param name="assetBundleName"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public static bool IsVersionCached(string assetBundleName, out Hash128 version)
        {
            // The default hash is returned when neither the embed table nor the manifest version
            // supplies one.
            version = default(Hash128);
            bool isCached = false;

            // 埋め込み AssetBundle > 配信サーバーの AssetBundleManifest > デフォルトバージョン の順で
            // 参照先を確認していく。

            // 埋め込み済みのアセットバンドルかを先にチェックする
            if (m_EmbedAssetBundleHashs.TryGetValue(assetBundleName, out version) ) {
                // 埋め込みセットのアセットバンドルである場合は、キャッシュファイルと比較した結果を返す
                isCached = Caching.IsVersionCached(assetBundleName, version);
            }
            else if (m_AssetBundleManifest != null) {
                // 埋め込みセットのアセットバンドルでない場合は、
                // 同じセットが展開されているだろう配信サーバーのデータと比較した結果を返す
                version = m_AssetBundleManifest.GetAssetBundleHash(assetBundleName);
                // Served bundles are checked against AssetBundleCacheManager with the hash's
                // string form, the same string LoadAssetBundle passes to the web operation.
                isCached = AssetBundleCacheManager.IsVersionCached(assetBundleName, version.ToString());
            }
            else {
                // バンドルマネージャーのバージョンが取得できなかった場合はデフォルドバージョン
                if( string.IsNullOrEmpty(m_AssetBundleManifestVersion) == false ) {
                    // A null or empty version leaves the all-default hash, and isCached stays
                    // false in this branch.
                    version = Hash128.Parse(m_AssetBundleManifestVersion);
                }

                Debug.LogWarning("AssetBundleManifestObject が無いため「" + assetBundleName +
                        "」のバージョンが取得できません。\nデフォルトバージョン値「" + version + "」を使用します。");
            }

            return isCached;
        }
        #endregion load
        #endregion Method
    }

    /// <summary>
    /// A concrete subclass so that a float progress event can be declared and serialized, which the
    /// generic UnityEvent&lt;float&gt; cannot be.
    /// </summary>
    public class PreloadProgressEvent : UnityEvent<float>
    {
    }
}
