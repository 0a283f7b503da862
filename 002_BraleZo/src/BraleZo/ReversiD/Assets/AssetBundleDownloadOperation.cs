/*
 * Obtains an AssetBundle either from StreamingAssets through a WWW request or from the web through
 * UnityWebRequest with a local cache, exposing the result through assetBundle and any failure
 * through the inherited m_Error string. The StreamingAssets variant waits on its WWW, then reads
 * the bundle from it and disposes it. The web variant either reuses a cached copy, so no request
 * is created at all, or streams the response into a DownloadHandlerPreallocatedBuffer that is
 * committed and then loaded from. In the web variant a null m_WebRequest is the shared signal,
 * read by IsDone, OnUpdateEnd, name and progress, that the cached path was taken.
 */
using BraleZo.ReversiD.Cache;
using UnityEngine;
using UnityEngine.Networking;

namespace BraleZo.ReversiD.Assets
{
    // Base class for AssetBundle operations.
    public abstract class AssetBundleDownloadOperation : AssetAsyncOperation
    {
        /// <summary>
        /// Set by each subclass constructor and read back through sourceURL.
        /// </summary>
        protected string m_Url;

        public string assetBundleName { get; protected set; }

        /// <summary>
        /// Stays null until a load succeeds; on failure m_Error is set instead.
        /// </summary>
        public AssetBundle assetBundle { get; protected set; }

        public AssetBundleDownloadOperation(string assetBundleName)
        {
            this.assetBundleName = assetBundleName;
        }

        public string sourceURL
        {
            get { return m_Url; }
        }
    }

    // Operation class for downloading asset bundle from StreamingAssets.
    public class AssetBundleDowloadFromStreamingAssetsOperation : AssetBundleDownloadOperation
    {
        private WWW m_WWW;

        public AssetBundleDowloadFromStreamingAssetsOperation(string assetBundleName, WWW www)
            : base(assetBundleName)
        {
            m_Url = www.url;
            m_WWW = www;
        }

        protected override bool IsDone()
        {
            return m_WWW != null && m_WWW.isDone;
        }

        protected override void OnUpdateEnd()
        {
            m_Error = m_WWW.error;
            if (!string.IsNullOrEmpty(m_Error))
                return;

            // A request that finishes without an error can still yield no bundle when the bytes
            // are not a valid bundle, so that case becomes an error naming the bundle.
            AssetBundle bundle = m_WWW.assetBundle;
            if (bundle == null)
                m_Error = string.Format("{0} is not a valid asset bundle.", assetBundleName);
            else
                assetBundle = bundle;

            // Clearing the field makes progress fall back to base.progress from here on.
            m_WWW.Dispose();
            m_WWW = null;
        }

        public override string name
        {
            get { return "WWW経由で「" + assetBundleName + "」をダウンロード中"; }
        }

        public override float progress
        {
            get { return m_WWW != null ? m_WWW.progress : base.progress; }
        }
    }

    // Operation class for downloading AssetBundle with UnityWebRequest class.
    public class AssetBundleDownloadFromWebOperation : AssetBundleDownloadOperation
    {
        /// <summary>
        /// Static, so turning it off drops the version query for every operation created
        /// afterwards.
        /// </summary>
        public static bool enableQuery = true;
        /// <summary>
        /// 1024 * 512 = 524288 bytes, allocated fresh for each download that is not served from the
        /// cache.
        /// </summary>
        const int BUFFER_SIZE = 1024 * 512; // 512 KB

        private UnityWebRequest m_WebRequest;
        private DownloadHandlerPreallocatedBuffer m_DownloadHandler;

        public AssetBundleDownloadFromWebOperation(string assetBundleName, string url, string version, int validDays, bool forceDownload)
            : base(assetBundleName)
        {
            // Computed before the cache check so sourceURL is filled on both the cached and the
            // downloading path.
            m_Url = GetUrl(url, version);

            bool alreadyCached = AssetBundleCacheManager.IsVersionCached(assetBundleName, version);
            // forceDownload wins over an existing cache entry: with it set, a cached version is
            // downloaded again.
            bool cache = !forceDownload && alreadyCached;

            if(cache)
            {
                // Cache hit: only the cache timestamp is refreshed and no request is created,
                // which leaves m_WebRequest null.
                AssetBundleCacheManager.UpdateCacheTime(assetBundleName);
                return;
            }

            m_WebRequest = UnityWebRequest.Get(m_Url);

            byte[] buffer = new byte[BUFFER_SIZE];
            m_DownloadHandler = new DownloadHandlerPreallocatedBuffer(buffer, assetBundleName, version, validDays, forceDownload);
            bool prepared = m_DownloadHandler.Prepare();

            m_WebRequest.downloadHandler = m_DownloadHandler;

            // When preparation fails the request is never sent; IsDone then reports done because
            // m_Error is set, and OnUpdateEnd takes its error branch.
            if(!prepared)
            {
                m_Error = string.Format("failed to prepare downloading: {0}.", assetBundleName);
                return;
            }

            m_WebRequest.Send();
        }

        private static string GetUrl(string url, string query)
        {
            // For url "x/b" and version "12" this gives "x/b?v=12"; an empty version or
            // enableQuery set to false returns url unchanged.
            return string.IsNullOrEmpty(query) || !enableQuery ? url : url + "?v=" + query;
        }

        protected override bool IsDone()
        {
            // No request means the cached path, which needs no waiting.
            if(m_WebRequest == null)
                return true;

            if(!string.IsNullOrEmpty(m_Error))
                return true;

            return m_WebRequest.isDone;
        }

        protected override void OnUpdate()
        {
            // A transport error is checked first, then an HTTP status of 400 or more, e.g. 404
            // becomes "http error: <url> response=404"; the handler's own error is only looked at
            // when neither applies.
            if(m_WebRequest != null)
            {
                if(m_WebRequest.isError)
                {
                    m_Error = m_WebRequest.error;
                    return;
                }
                else if(m_WebRequest.responseCode >= 400)
                {
                    m_Error = "http error: " + m_Url + " response=" + m_WebRequest.responseCode;
                    return;
                }
            }

            if(m_DownloadHandler != null && m_DownloadHandler.Error != null)
            {
                m_Error = m_DownloadHandler.Error;
            }
        }

        /// <summary>DownloadHandler側でエラーが上書きされて呼ばれていないことがあるため手動でチェック</summary>
        private void CheckOverrideWithHandlerError()
        {
            // Only replaces an error that is already set, so the handler's message takes
            // precedence over the generic one.
            if(!string.IsNullOrEmpty(m_Error) && m_DownloadHandler != null && !string.IsNullOrEmpty(m_DownloadHandler.Error))
            {
                m_Error = m_DownloadHandler.Error;
            }
        }

        protected override void OnUpdateEnd()
        {
            if(m_WebRequest == null)
            {
                // キャッシュチェック部分
                var name = AssetBundleCacheManager.GetFileName(assetBundleName, 0);
                var path = AssetBundleCacheManager.GetCacheFilePath(name);
                assetBundle = AssetBundle.LoadFromFile(path);
                if(assetBundle == null)
                    m_Error = string.Format("{0} is not a valid asset bundle.", assetBundleName);
            }
            else
            {
                // Web経由でキャッシュ判定している場合
                if(m_WebRequest.downloadedBytes == 0 && string.IsNullOrEmpty(m_Error))
                {
                    m_Error = "Downloaded Bytes is Zero: " + m_Url;
                }

                // The request is disposed before the handler is committed; the handler keeps the
                // downloaded data for Commit and LoadAssetBundle.
                m_WebRequest.Dispose();

                if(!string.IsNullOrEmpty(m_Error))
                {
                    // The handler cleans up after a failed download, then any more specific
                    // handler message replaces m_Error.
                    m_DownloadHandler.CleanUpOnError();
                    CheckOverrideWithHandlerError();
                    return;
                }

                // Commit must succeed before LoadAssetBundle is called; on failure the handler's
                // error becomes the operation's error.
                bool committed = m_DownloadHandler.Commit();
                if(!committed)
                {
                    m_Error = m_DownloadHandler.Error;
                    CheckOverrideWithHandlerError(); // 手動チェック
                    return;
                }

                AssetBundle bundle = m_DownloadHandler.LoadAssetBundle();
                if(bundle == null)
                {
                    m_Error = string.Format("{0} is not a valid asset bundle.", assetBundleName);
                    CheckOverrideWithHandlerError(); // 手動チェック
                }
                else
                {
                    assetBundle = bundle;
                }
            }
        }

        public override string name
        {
            get { return m_WebRequest == null ? "キャッシュから「" + assetBundleName + "」をダウンロード中" : "UnityWebRequest経由で「" + assetBundleName + "」をダウンロード中"; }
        }

        public override float progress
        {
            get
            {
                if(m_WebRequest == null)
                {
                    // Reports complete because the cached path has no download step.
                    return 1.0f; // キャッシュからロードではダウンロード過程がスキップされるので100%
                }

                return m_WebRequest.downloadProgress;
            }
        }
    }
}
