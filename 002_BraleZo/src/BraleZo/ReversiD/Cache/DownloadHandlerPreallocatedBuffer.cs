/*
 * Streams a download's body into a temporary file while tracking progress, then moves that file
 * into the cache and records its version, unless caching is off. Call Prepare before any data
 * arrives, because ReceiveData writes to the stream it opens. Then call Commit, or CleanUpOnError
 * after a failure, and only after Commit call LoadAssetBundle. LoadAssetBundle reads whichever
 * path Commit left the file at. Every failure logs the exception, stores a message and kind
 * through SetError, and returns false.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace BraleZo.ReversiD.Cache {
    public class DownloadHandlerPreallocatedBuffer : DownloadHandlerScript {

        FileStream fileStream;
        string assetBundleName;
        string version;
        int validDays;
        bool dontCache;
        string fileName;
        /// <summary>
        /// Both feed GetProgress; contentLength stays 0 until ReceiveContentLength runs.
        /// </summary>
        int receivedLength;
        int contentLength;

        /// <summary>
        /// Holds the message of the latest failure only, because each SetError call overwrites it;
        /// its prefix repeats what errorType says.
        /// </summary>
        string error;
        CacheErrorType errorType;
        public string Error { get { return error; } }
        public CacheErrorType ErrorType { get { return errorType; } }

        /// <summary>
        /// An UnauthorizedAccessException is classed as UNAUTHORIZED_ACCESS; any other exception
        /// type is classed as NORMAL.
        /// </summary>
        void SetError (Exception e, string message) {
            if (e is UnauthorizedAccessException) {
                errorType = CacheErrorType.UNAUTHORIZED_ACCESS;
                error = "__unauth_access__:" + message;
            } else {
                errorType = CacheErrorType.NORMAL;
                error = "__normal__:" + message;
            }

        }

        public DownloadHandlerPreallocatedBuffer (byte[] preallocatedBuffer, string assetBundleName, string version, int validDays, bool dontCache)
            : base (preallocatedBuffer) {
            this.assetBundleName = assetBundleName;
            this.version = version;
            this.validDays = validDays;
            this.dontCache = dontCache;
            fileName = AssetBundleCacheManager.GetFileName (assetBundleName, 0);
        }

        /// <summary>
        /// Returns false with Error set if the temp file can't be removed or opened; the stream
        /// stays open until Commit, CleanUpOnError or a failed write disposes it.
        /// </summary>
        public bool Prepare () {
            try {
                string tempFilePath = AssetBundleCacheManager.GetTempFilePath (fileName);
                if (File.Exists (tempFilePath)) {
                    File.Delete (tempFilePath);
                }
                fileStream = new FileStream (tempFilePath, FileMode.Create, FileAccess.Write);
            } catch (Exception e) {
                Debug.LogError(e);
                if (fileStream != null) {
                    fileStream.Dispose ();
                    fileStream = null;
                }
                SetError(e, string.Format ("failed to prepare downloading: {0}.", assetBundleName));
                return false;
            }
            return true;
        }

        public void CleanUpOnError () {
            if (fileStream != null) {
                fileStream.Dispose ();
                fileStream = null;
            }
        }

        /// <summary>
        /// ファイル展開して、キャッシュ保存
        /// </summary>
        /// <returns>ファイル展開に成功したらtrue</returns>
        public bool Commit () {
            // Disposing flushes buffered bytes and releases the handle, so the temp file is
            // complete and free to be moved.
            if (fileStream != null) {
                fileStream.Dispose ();
                fileStream = null;
            }

            // With dontCache set, the file stays at the temp path, which is where LoadAssetBundle
            // then reads it.
            if (!dontCache) {
                string tempFilePath = AssetBundleCacheManager.GetTempFilePath (fileName);
                string cacheFilePath = AssetBundleCacheManager.GetCacheFilePath (fileName);

                // Steps run strictly in order: drop the old version record, delete the old file,
                // move the temp file in, store the new version. A failure returns at once, so a
                // failed move leaves this bundle with no version record.
                if (File.Exists (cacheFilePath)) {
                    try {
                        AssetBundleCacheManager.RemoveVersion (assetBundleName);
                    } catch (Exception e) {
                        Debug.LogError (e);
                        SetError (e, string.Format ("failed to save asset index file: {0}.", assetBundleName));
                        return false;
                    }
                    try {
                        File.Delete (cacheFilePath);
                    } catch (Exception e) {
                        Debug.LogError (e);
                        SetError (e, string.Format ("failed to commit cache when downloading: {0}.", assetBundleName));
                        return false;
                    }
                }
                try {
                    // File.Move throws when the destination exists, which is why an existing cache
                    // file is deleted first.
                    File.Move (tempFilePath, cacheFilePath);
                } catch (Exception e) {
                    Debug.LogError (e);
                    SetError (e, string.Format ("failed to commit cache when downloading: {0}.", assetBundleName));
                    return false;
                }

                try {
                    AssetBundleCacheManager.StoreVersion (assetBundleName, version, validDays);
                } catch (Exception e) {
                    Debug.LogError (e);
                    SetError (e, string.Format ("failed to save asset index file: {0}.", assetBundleName));
                    return false;
                }
            }
            return true;
        }

        protected override bool ReceiveData (byte[] data, int dataLength) {
            try {
                // Only dataLength bytes are written, because the reused buffer can hold stale
                // bytes past that point.
                fileStream.Write (data, 0, dataLength);
                receivedLength += dataLength;
            } catch(Exception e) {
                Debug.LogError (e);
                fileStream.Dispose ();
                fileStream = null;
                SetError (e, string.Format ("failed to write cache when downloading: {0}.", assetBundleName));
                // Returning false makes Unity stop the download.
                return false;
            }
            return true;
        }

        public AssetBundle LoadAssetBundle () {
            if (dontCache) {
                string pathTemp = AssetBundleCacheManager.GetTempFilePath (fileName);
                return AssetBundle.LoadFromFile (pathTemp);
            } else {
                string cachePath = AssetBundleCacheManager.GetCacheFilePath (fileName);
                return AssetBundle.LoadFromFile (cachePath);
            }
        }

        protected override float GetProgress () {
            if (contentLength == 0) { return 0; }
            // Example: 512 of 2048 bytes received gives 0.25; before any length is known, the
            // early return avoids dividing by zero.
            return receivedLength / (float)contentLength;
        }

        protected override void ReceiveContentLength (int contentLength) {
            this.contentLength = contentLength;
        }
    }
}
