/*
 * Keeps an on-disk cache of asset bundles and a persisted index that maps each bundle name to the
 * version hash and expiry of its cached file. Cached files sit under the persistent data path,
 * each named by the MD5 hex of its bundle name plus ".dat". The index is saved as hand-built JSON
 * to a "versions" file one folder above the cache folder. Initialize runs first: it creates the
 * MD5 instances and folders, loads the index (rebuilding it from a downloaded CRC list and the
 * temporary manifest when it is absent or unparsable), empties the temp folder and purges expired
 * entries. Callers then query and change the index through static wrappers that mark it dirty, and
 * a save writes it only while it is dirty, including on pause and quit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using System.Security.Cryptography;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Cache
{
    using Assets;
    using Models;

    /// <summary>
    /// One bundle's index record holds its version hash, the local time string of its last store or
    /// refresh, and how many days it stays valid, where 0 means it never expires.
    /// </summary>
    [Serializable]
    public class AssetBundleCacheEntry
    {
        public string version = null;
        public string time;
        public int validDays;
        /// <summary>
        /// Cached JSON returned by ToJsonFast. Unity's serializer skips this private field, so
        /// every mutator and OnAfterDeserialize rebuild it.
        /// </summary>
        private string jsonString;

        public AssetBundleCacheEntry(string version, int validDays)
        {
            this.version = version;
            this.validDays = validDays;
            this.time = DateTime.Now.ToString();
            this.UpdateJsonString();
        }

        public void UpdateCacheTime()
        {
            this.time = DateTime.Now.ToString();
            this.UpdateJsonString();
        }

        /// <summary>
        /// Builds {"version":"…","time":"…","validDays":"…"}, writing validDays inside quotes.
        /// </summary>
        private void UpdateJsonString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{\"version\":\"");
            sb.Append(this.version);
            sb.Append("\",\"time\":\"");
            sb.Append(this.time);
            sb.Append("\",\"validDays\":\"");
            sb.Append(this.validDays);
            sb.Append("\"}");
            this.jsonString = sb.ToString();
        }

        /// <summary>
        /// An entry with 0 valid days never expires. Otherwise the stored time is parsed back, and
        /// the entry expires only once now is strictly later than that time plus validDays. For
        /// example, stored at 10:00 with validDays 3, it is still valid at 10:00 three days later
        /// and expired a moment after.
        /// </summary>
        public bool IsExpred()
        {
            if (this.validDays == 0)
            {
                return false;
            }
            DateTime dtOpen = DateTime.Parse(this.time);
            DateTime dtNow = DateTime.Now;
            DateTime dtExpired = dtOpen.AddDays(this.validDays);
            bool result = DateTime.Compare(dtNow, dtExpired) > 0;
            return result;
        }

        /// <summary>
        /// This method is not a Unity callback. AssetBundleCacheVersions calls it after a load so
        /// that the unserialized jsonString matches the loaded fields.
        /// </summary>
        public void OnAfterDeserialize()
        {
            this.UpdateJsonString();
        }

        /// <summary>
        /// ジェネレートする
        /// ライブラリを使うとコールドスタートで5秒ほどの遅延が発生する。別途運営に再ビルドしてもらうのは時間がかかる（１週間かかった）（（2018/02/03時点）
        /// </summary>
        public string ToJsonFast()
        {
            return jsonString;
        }
    }

    /// <summary>
    /// The whole index. entryMap is the live lookup, while names and entries are parallel lists
    /// that exist only because Unity's JSON serializer cannot store a Dictionary.
    /// </summary>
    [Serializable]
    public class AssetBundleCacheVersions : ISerializationCallbackReceiver
    {
        internal Dictionary<string, AssetBundleCacheEntry> entryMap = new Dictionary<string, AssetBundleCacheEntry>();
        [UnityEngine.SerializeField]
        List<string> names = new List<string>();
        [UnityEngine.SerializeField]
        List<AssetBundleCacheEntry> entries = new List<AssetBundleCacheEntry>();

        /// <summary>
        /// Flattens entryMap into the two lists. ToJsonFast reads only the lists, so this must run
        /// before it or stale pairs are written.
        /// </summary>
        public void OnBeforeSerialize()
        {
            names.Clear();
            entries.Clear();

            foreach (KeyValuePair<string, AssetBundleCacheEntry> kvp in this.entryMap)
            {
                this.names.Add(kvp.Key);
                this.entries.Add(kvp.Value);
            }
        }

        /// <summary>
        /// Rebuilds the map by pairing the lists by index and ignoring extra items in the longer
        /// list; for example, 5 names with 4 entries give 4 pairs. A repeated name makes
        /// Dictionary.Add throw. The step then refreshes the JSON of every loaded entry.
        /// </summary>
        public void OnAfterDeserialize()
        {
            this.entryMap.Clear();

            int pairCount = Mathf.Min(this.names.Count, this.entries.Count);

            for (int i = 0; i < pairCount; i++)
            {
                this.entryMap.Add(this.names[i], this.entries[i]);
            }

            foreach (AssetBundleCacheEntry entry in this.entries)
            {
                entry.OnAfterDeserialize();
            }
        }

        /// <summary>
        /// Returns true only when the name is present and its stored version is exactly equal to
        /// the given one.
        /// </summary>
        public bool IsVersionCached(string name, string version)
        {
            AssetBundleCacheEntry entry = null;

            bool hit = entryMap.TryGetValue(name, out entry);

            return hit && version == entry.version;
        }

        public void StoreVersion(string name, string version, int validDays)
        {
            this.entryMap[name] = new AssetBundleCacheEntry(version, validDays);
        }

        public void RemoveVersion(string name)
        {
            if (this.entryMap.ContainsKey(name))
            {
                this.entryMap.Remove(name);
            }
        }

        /// <summary>
        /// Refreshes the time of an existing entry that can expire and returns true. A missing
        /// name, or an entry with 0 valid days, returns false, since such entries ignore their
        /// time.
        /// </summary>
        public bool UpdateCacheTime(string name)
        {
            bool result = false;
            AssetBundleCacheEntry entry = null;

            bool hit = entryMap.TryGetValue(name, out entry);

            if (hit)
            {
                if (entry.validDays != 0)
                {
                    entry.UpdateCacheTime();
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Expired names are collected first and removed in a second pass, because a Dictionary
        /// cannot change while it is being enumerated. The removed names are returned so the caller
        /// can delete their files.
        /// </summary>
        public List<string> RemoveExpiredVersions()
        {
            List<string> removeList = new List<string>();

            foreach (var item in this.entryMap)
            {
                string name = item.Key;
                AssetBundleCacheEntry entry = item.Value;

                if (entry.IsExpred())
                {
                    removeList.Add(name);
                }
            }

            foreach (var item in removeList)
            {
                this.entryMap.Remove(item);
            }

            return removeList;
        }

        /// <summary>
        /// ジェネレートする
        /// ライブラリを使うとコールドスタートで5秒ほどの遅延が発生する。別途運営に再ビルドしてもらうのは時間がかかる（１週間かかった）（（2018/02/03時点）
        /// </summary>
        public string ToJsonFast()
        {
            // Writes {"names":[…],"entries":[…]} with commas only between items, so an empty index
            // gives two empty arrays. Each entry contributes its cached JSON.
            var sb = new StringBuilder();

            sb.Append("{\"names\":[");
            for (int i = 0; i < names.Count; ++i)
            {
                sb.Append("\"");
                sb.Append(names[i]);
                sb.Append("\"");

                if (i != names.Count - 1)
                {
                    sb.Append(",");
                }
            }
            sb.Append("],\"entries\":[");
            for (int i = 0; i < entries.Count; ++i)
            {
                sb.Append(entries[i].ToJsonFast());
                if (i != entries.Count - 1)
                {
                    sb.Append(",");
                }
            }
            sb.Append("]}");
            return sb.ToString();
        }

        public AssetBundleCacheEntry DebugGetEntry(string name)
        {
            return this.entryMap[name];
        }
    }

    /// <summary>
    /// All the caching state is static; the component instance only hooks application pause and
    /// quit so it can flush the index.
    /// </summary>
    public class AssetBundleCacheManager : MonoBehaviour
    {
        private const string VERSIONS_FILE_NAME = "versions";
        private const string CACHE_DIR_NAME = "asset_bundle_cache";
        private const string TEMP_DIR_NAME = "asset_bundle_temp";
        /// <summary>
        /// The loaded index. It stays null until a load, rebuild or reset sets it, and the static
        /// wrappers do nothing while it is null.
        /// </summary>
        private static AssetBundleCacheVersions m_AssetBundleCacheVersions = null;
        private static bool m_AssetBundleCacheVersionsDirty = false;
        private const int THREAD_COUNT = 4;
        /// <summary>
        /// Holds one MD5 per worker thread, since a HashAlgorithm instance cannot be shared across
        /// threads. Callers choose an instance by pos modulo THREAD_COUNT. A non-null md5[0] marks
        /// Initialize as done.
        /// </summary>
        private static MD5[] md5 = new MD5[THREAD_COUNT];

        public static bool debugging = false;

        private static string cachePath = null;
        public static string CacheFileBasePath
        {
            get
            {
                string name = CACHE_DIR_NAME;
                if (debugging)
                {
                    name += "_test";
                }
                // The cache path is computed once and then kept, so toggling debugging after the
                // first access no longer moves it. TempFileBasePath, by contrast, is rebuilt on
                // each call.
                return cachePath ?? (cachePath = Path.Combine(ApplicationMain.PersistentDataPath, name));
            }
        }

        public static string TempFileBasePath
        {
            get
            {
                string name = TEMP_DIR_NAME;
                if (debugging)
                {
                    name += "_test";
                }
                return Path.Combine(ApplicationMain.PersistentDataPath, name);
            }
        }

        public static System.Collections.IEnumerator Initialize()
        {
            yield return Initialize((result) => { });
        }

        public static System.Collections.IEnumerator Initialize(Action<CacheErrorType> callback)
        {
            CacheErrorType error = CacheErrorType.NONE;

            // A repeated call skips all work and reports NONE.
            if (md5[0] != null)
            {
                callback(error);
                yield break;
            }

            for (int i = 0; i < THREAD_COUNT; i++)
            {
                md5[i] = MD5.Create();
            }

            // A failure to create the folders is recorded but does not stop loading. Any later
            // failure overwrites this error code.
            try
            {
                SetBasePath();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("faile: AssetBundleCacheManager # Initialize:" + e.ToString());
                if (e is UnauthorizedAccessException)
                {
                    error = CacheErrorType.UNAUTHORIZED_ACCESS;
                }
                else
                {
                    error = CacheErrorType.NORMAL;
                }
            }

            // Progress steps through 47, then 49 only when the index must be rebuilt, then 51 and
            // 56.
            ApplicationUtils.SetProgressOnLockStage(47);
            // load version index of asset bundle cache from disk
            yield return LoadAssetBundleCacheVersions();

            #region Effective Cache by Hash Add Start

            try
            {
                ApplicationUtils.SetProgressOnLockStage(51);
                // Clean Temporary asset bundle cache if exists
                CleanTemporaryCacheIfExists();

                ApplicationUtils.SetProgressOnLockStage(56);
                // Delete Expired asset bundle caches
                DeleteExpiredCache();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("faile: AssetBundleCacheManager # Initialize:" + e.ToString());
                if (e is UnauthorizedAccessException)
                {
                    error = CacheErrorType.UNAUTHORIZED_ACCESS;
                }
                else
                {
                    error = CacheErrorType.NORMAL;
                }
            }

            #endregion Effective Cache by Hash Add End

            // The callback receives NONE or the last error recorded.
            callback(error);

            yield break;
        }

        private static void SetBasePath()
        {
            string assetBundleCachePath = CacheFileBasePath;
            if (Directory.Exists(assetBundleCachePath) == false)
            {
                Directory.CreateDirectory(assetBundleCachePath);
            }

            string assetBundleTempPath = TempFileBasePath;
            if (Directory.Exists(assetBundleTempPath) == false)
            {
                Directory.CreateDirectory(assetBundleTempPath);
            }
        }

        /// <summary>
        /// Replaces the index with an empty one and marks it dirty, so the next save writes an
        /// empty index while the cached files stay on disk.
        /// </summary>
        public static void ClearOnMemoryAssetBundleCacheVersions()
        {
            m_AssetBundleCacheVersions = new AssetBundleCacheVersions();
            m_AssetBundleCacheVersionsDirty = true;
        }

        #region Effective Cache by Hash Add Start

        /// <summary>
        /// The temporary manifest is the bundle named after the platform, stored under its MD5 file
        /// name in the temp folder. The method returns null when that file is absent.
        /// </summary>
        private static AssetBundle GetTemporaryManifestAssetBundle()
        {
            string tempPath = GetTempFilePath(GetFileName(Utility.GetPlatformName(), 0));
            if (!File.Exists(tempPath))
                return null;

            return AssetBundle.LoadFromFile(tempPath);
        }

        /// <summary>
        /// Holds the expected CRC for each bundle name parsed from crc.json. It is set only while
        /// ReconstructCacheIndex runs, and the workers only read it.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, double> crcChecker = null;

        private static string[] tempAssetNames = null;
        /// <summary>
        /// Each worker increments this to get a distinct id counting up from 1.
        /// ReconstructCacheIndex resets it to 0 before it starts its four workers.
        /// </summary>
        private static volatile int threadId = 0;
        /// <summary>
        /// Every CRC worker enqueues one list here, even after an exception, so the main loop can
        /// count four lists to know that all of them have finished.
        /// </summary>
        private static Queue<List<string>> reconstructTargets = null;
        private static HashSet<string> cachedFileList = null;
        /// <summary>
        /// Worker id N checks every fourth manifest name starting at index N−1; for example, id 2
        /// checks 1, 5, 9 and so on. It builds file names with md5[id % 4]. A bundle whose file is
        /// on disk and whose CRC matches crc.json is kept. A file on disk with no CRC entry, or
        /// with a different CRC, is deleted. A name with no file on disk is skipped.
        /// </summary>
        private static void CheckCrcWorker(object obj)
        {
            int id = Interlocked.Increment(ref threadId);
            var cachedAssetList = new List<string>();
            // A 512 KB buffer allocated once per worker and reused by every CRC read.
            var workingBuffer = new byte[1024 * 512];
            try
            {
                for (int i = id - 1; i < tempAssetNames.Length; i += THREAD_COUNT)
                {
                    if (string.IsNullOrEmpty(tempAssetNames[i]))
                        continue;

                    string cachePath = GetCacheFilePath(GetFileName(tempAssetNames[i], id));
                    if (cachedFileList.Contains(cachePath))
                    {
                        if (crcChecker.ContainsKey(tempAssetNames[i]))
                        {
                            if (crcChecker[tempAssetNames[i]] == AssetBundleUtils.CRC32(cachePath, ref workingBuffer))
                            {
                                cachedAssetList.Add(tempAssetNames[i]);
                                continue;
                            }
                        }

                        // A failed delete is only logged, and the name is still left out of the
                        // rebuilt index.
                        try
                        {
                            File.Delete(cachePath);
                        }
                        catch (Exception e2)
                        {
                            Debug.Log(e2);
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                Debug.LogError(e1);
            }

            lock (reconstructTargets)
            {
                reconstructTargets.Enqueue(cachedAssetList);
            }
        }

        /// <summary>
        /// Rebuilds the index from the files on disk. It starts empty and then adds each manifest
        /// bundle whose cached file passes the CRC check, using the manifest hash as the version.
        /// If the manifest or the CRC download is missing, or no file passes, the whole cache
        /// folder is wiped. The result is saved in each case.
        /// </summary>
        public static System.Collections.IEnumerator ReconstructCacheIndex()
        {
            m_AssetBundleCacheVersions = new AssetBundleCacheVersions();
            m_AssetBundleCacheVersionsDirty = true;

            // Outside the LOCAL server, a "?t=" Unix-time query makes each request URL distinct,
            // which works alongside the no-cache header.
            string salt = (ApplicationSettings.AssetServerType != AssetServerType.LOCAL) ? "?t=" + DateTimeUtils.ToUtcUnixTime(DateTime.Now).ToString() : string.Empty;
            string crcURL = StaticData.Instance.AssetBundlePath + Utility.GetPlatformName() + "/crc.json" + salt;

            var manifestAB = GetTemporaryManifestAssetBundle();
            if (manifestAB != null)
            {
                var manifest = manifestAB.LoadAsset("AssetBundleManifest") as AssetBundleManifest;
                var expirationDates = AssetBundleManager.m_ExpirationDates;

                using (UnityWebRequest www = UnityWebRequest.Get(crcURL))
                {
                    www.SetRequestHeader("Cache-Control", "no-cache");

                    yield return www.Send();

                    if (www.isError == false)
                    {
                        crcChecker = new System.Collections.Generic.Dictionary<string, double>();

                        int ungzipLength = lzip.gzipUncompressedSize(www.downloadHandler.data);
                        var bufferDecompressed = new byte[ungzipLength];
                        lzip.unGzip(www.downloadHandler.data, bufferDecompressed, true, true);

                        string jsontext = UTF8Encoding.UTF8.GetString(bufferDecompressed);
                        // The CRC list is parsed by splitting rather than by a JSON parser. '{'
                        // and ',' split the text into pairs, then ':', '"' and '}' split each pair
                        // so that item 1 is the name and item 3 the number. For example,
                        // "abc":123} splits into "", abc, "", 123, "". Empty pieces, such as the
                        // one before '{', are skipped.
                        string[] list = jsontext.Split(new char[] {'{', ',' });

                        char[] separater = { ':', '"', '}' };
                        foreach (var entry in list)
                        {
                            if (string.IsNullOrEmpty(entry))
                                continue;
                            string[] datas = entry.Split(separater);
                            crcChecker.Add(datas[1], double.Parse(datas[3]));
                        }
                        reconstructTargets = new Queue<List<string>>();

                        cachedFileList = new HashSet<string>();
                        var files = System.IO.Directory.GetFiles(CacheFileBasePath);
                        for (int i = 0; i < files.Length; i++)
                        {
                            cachedFileList.Add(files[i]);
                        }

                        tempAssetNames = manifest.GetAllAssetBundles();
                        threadId = 0;
                        for (int i = 0; i < THREAD_COUNT; i++)
                        {
                            ThreadPool.QueueUserWorkItem(CheckCrcWorker);
                        }

                        var finishedCount = 0;

                        // Polls once per frame. A continue inside a do-while jumps to its
                        // condition, so a frame with no finished list just waits. Each arriving
                        // list is stored at once, with expiry days taken from AssetBundleManager,
                        // or 0 (never expires) when a name has none.
                        do
                        {
                            yield return null;

                            List<string> nameList;
                            lock (reconstructTargets)
                            {
                                if (reconstructTargets.Count == 0)
                                {
                                    continue;
                                }
                                nameList = reconstructTargets.Dequeue();
                                finishedCount++;
                            }

                            foreach (var name in nameList)
                            {
                                if (string.IsNullOrEmpty(name))
                                    continue;
                                int validDays = expirationDates.ContainsKey(name) ? expirationDates[name] : 0;
                                m_AssetBundleCacheVersions.StoreVersion(name, manifest.GetAssetBundleHash(name).ToString(), validDays);
                            }

                        } while (finishedCount < THREAD_COUNT);

                        // The shared worker state is dropped only after all four lists have
                        // arrived, so no worker is still reading it.
                        tempAssetNames = null;
                        cachedFileList = null;
                        crcChecker = null;
                        reconstructTargets = null;
                    }
                }

                // Unload(true) also frees the objects loaded from this bundle, including the
                // manifest.
                manifestAB.Unload(true);
            }

            if (m_AssetBundleCacheVersions.entryMap.Count == 0)
            {
                try
                {
                    CleanCacheSub();
                }
                catch (Exception e)
                {
                    Debug.LogError("CleanCacheSub failed:" + e);
                }
            }

            SaveAssetBundleCacheVersions();
        }

        #endregion Effective Cache by Hash Add End

        /// <summary>
        /// Wipes the cache and the index, turning an exception into an error code:
        /// UNAUTHORIZED_ACCESS for denied access and NORMAL for anything else.
        /// </summary>
        public static CacheErrorType CleanCache()
        {
            try
            {
                CleanCacheSub();
            }
            catch (Exception e)
            {
                if (e is UnauthorizedAccessException)
                {
                    return CacheErrorType.UNAUTHORIZED_ACCESS;
                }
                else
                {
                    return CacheErrorType.NORMAL;
                }
            }
            return CacheErrorType.NONE;
        }

        /// <summary>
        /// The empty index is saved first. The versions file sits one folder above the cache
        /// folder, so deleting the folder leaves that empty index in place. SetBasePath then
        /// recreates the folders.
        /// </summary>
        private static void CleanCacheSub()
        {
            m_AssetBundleCacheVersions = new AssetBundleCacheVersions();
            m_AssetBundleCacheVersionsDirty = true;
            SaveAssetBundleCacheVersions();

            string assetBundleCachePath = CacheFileBasePath;

            if (Directory.Exists(assetBundleCachePath))
            {
                Directory.Delete(assetBundleCachePath, true);
            }

            SetBasePath();
        }

        /// <summary>
        /// Only a folder with top-level files is deleted and recreated; an empty or missing folder
        /// is left as it is.
        /// </summary>
        private static void CleanTemporaryCacheIfExists()
        {
            string assetBundleTempPath = TempFileBasePath;

            if (Directory.Exists(assetBundleTempPath))
            {
                var fileCount = Directory.GetFiles(assetBundleTempPath, "*", SearchOption.TopDirectoryOnly).Length;
                if (fileCount > 0)
                {
                    Directory.Delete(assetBundleTempPath, true);
                    Directory.CreateDirectory(assetBundleTempPath);
                }
            }
        }

        /// <summary>
        /// Index changes are saved before the files are deleted, so a failing delete still leaves
        /// the saved index without those entries. File.Delete does not throw for a file that is
        /// already gone.
        /// </summary>
        public static void DeleteExpiredCache()
        {
            if (m_AssetBundleCacheVersions == null)
            {
                return;
            }

            var removeList = m_AssetBundleCacheVersions.RemoveExpiredVersions();

            if (removeList.Count == 0)
            {
                return;
            }

            m_AssetBundleCacheVersionsDirty = true;
            SaveAssetBundleCacheVersions();

            foreach (var name in removeList)
            {
                string fileName = GetFileName(name);
                var cachePath = GetCacheFilePath(fileName);
                File.Delete(cachePath);
            }
        }

        /// <summary>
        /// Writes only a loaded index that is dirty. The lists are refreshed first because
        /// ToJsonFast reads them rather than the map.
        /// </summary>
        public static void SaveAssetBundleCacheVersions()
        {
            if (m_AssetBundleCacheVersions == null || !m_AssetBundleCacheVersionsDirty)
            {
                return;
            }
            // 一階層上に保存
            m_AssetBundleCacheVersions.OnBeforeSerialize();
            var jsonText = m_AssetBundleCacheVersions.ToJsonFast();
            var filePath = CacheFileBasePath + "/../" + VERSIONS_FILE_NAME;
            File.WriteAllText(filePath, jsonText);
            m_AssetBundleCacheVersionsDirty = false;
        }

        /// <summary>
        /// Hold the names waiting for RefreshIndex's threads and the names whose cached file is
        /// missing. Both are shared across threads under their own locks.
        /// </summary>
        private static Queue<string> removeListCheckQueue = new Queue<string>();
        private static List<string> removeList = new List<string>();
        /// <summary>
        /// Drains the shared queue until it is empty and records each name whose cached file does
        /// not exist. Its MD5 instance is chosen by the id from threadId, and any four consecutive
        /// ids select four different instances.
        /// </summary>
        private static void RemoveListWorker()
        {
            int id = Interlocked.Increment(ref threadId);
            var name = string.Empty;
            var cachePath = string.Empty;

            for (; ; )
            {
                lock (removeListCheckQueue)
                {
                    if (removeListCheckQueue.Count == 0)
                    {
                        break;
                    }
                    name = removeListCheckQueue.Dequeue();
                }

                cachePath = GetCacheFilePath(GetFileName(name, id));

                if (!File.Exists(cachePath))
                {
                    lock (removeList)
                    {
                        removeList.Add(name);
                    }
                }
            }
        }

        /// <summary>
        /// Prefers the versions file above the cache folder and falls back to one inside it. A
        /// parse that throws ArgumentException counts as no file, and a missing index is rebuilt
        /// from disk. RefreshIndex then drops the entries whose files are gone.
        /// </summary>
        private static System.Collections.IEnumerator LoadAssetBundleCacheVersions()
        {
            string oldpath = CacheFileBasePath + "/" + VERSIONS_FILE_NAME;
            string path = CacheFileBasePath + "/../" + VERSIONS_FILE_NAME;

            bool fileExist = File.Exists(path);
            if (!fileExist)
            {
                fileExist = File.Exists(oldpath);
                if (fileExist)
                {
                    path = oldpath;
                }
            }

            if (fileExist)
            {
                var jsonText = File.ReadAllText(path);
                try
                {
                    m_AssetBundleCacheVersions = JsonUtility.FromJson<AssetBundleCacheVersions>(jsonText);
                    m_AssetBundleCacheVersionsDirty = false;
                }
                catch (ArgumentException e)
                {
                    UnityEngine.Debug.LogError("cache version indexファイルのパースエラー: " + e.ToString());
                    fileExist = false;
                }
            }

            if (!fileExist)
            {
                ApplicationUtils.SetProgressOnLockStage(49);
                yield return ReconstructCacheIndex();
            }

            RefreshIndex();
        }

        /// <summary>
        /// Returns false when no index is loaded.
        /// </summary>
        public static bool IsVersionCached(string name, string version)
        {
            if (m_AssetBundleCacheVersions == null)
            {
                return false;
            }
            return m_AssetBundleCacheVersions.IsVersionCached(name, version);
        }

        /// <summary>
        /// These mutators do nothing without a loaded index and only mark it dirty; the file on
        /// disk changes at the next save.
        /// </summary>
        public static void StoreVersion(string name, string version, int validDays)
        {
            if (m_AssetBundleCacheVersions == null)
            {
                return;
            }
            m_AssetBundleCacheVersions.StoreVersion(name, version, validDays);
            m_AssetBundleCacheVersionsDirty = true;
        }

        public static void RemoveVersion(string name)
        {
            if (m_AssetBundleCacheVersions == null)
            {
                return;
            }
            m_AssetBundleCacheVersions.RemoveVersion(name);
            m_AssetBundleCacheVersionsDirty = true;
        }

        public static void UpdateCacheTime(string name)
        {
            if (m_AssetBundleCacheVersions == null)
            {
                return;
            }
            // Only an actual time change marks the index dirty, and a false result keeps any
            // earlier dirty flag.
            bool result = m_AssetBundleCacheVersions.UpdateCacheTime(name);
            m_AssetBundleCacheVersionsDirty = m_AssetBundleCacheVersionsDirty || result;
        }

        /// <summary>
        /// pos % THREAD_COUNT selects the MD5 instance; for example, pos 5 uses md5[1]. The 16-byte
        /// hash becomes 32 lowercase hex characters.
        /// </summary>
        private static string CalcMD5(string srcStr, int pos = 0)
        {
            // ComputeHashで計算を行う際の引数はbyte配列
            byte[] src = Encoding.UTF8.GetBytes(srcStr);

            // 関数内で生成するとメモリに乗る時間が短すぎてマネージら情報もコレクションされて時間かかる模様。staticにして再利用する
            byte[] hash = md5[pos % THREAD_COUNT].ComputeHash(src);
            // 計算結果であるbyte配列はそのままでは扱いにくいので16進数表記の
            // 文字列に変換する。


            StringBuilder sb = new StringBuilder();

            foreach (var h in hash)
            {
                sb.Append(h.ToString("x2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gives 32 hex characters plus ".dat", so a bundle name maps to the same file whichever
        /// pos is used.
        /// </summary>
        public static string GetFileName(string assetBundleName, int pos = 0)
        {
            return (CalcMD5(assetBundleName, pos) + ".dat");
        }

        public static string GetCacheFilePath(string fileName)
        {
            return Path.Combine(CacheFileBasePath, fileName);
        }

        public static string GetTempFilePath(string fileName)
        {
            return Path.Combine(TempFileBasePath, fileName);
        }

        /// <summary>
        /// Runs the check on four new threads and joins them all before reading removeList, so no
        /// lock is needed afterwards.
        /// </summary>
        private static void RefreshIndex()
        {
            Thread[] threads = new Thread[THREAD_COUNT];
            // The queue is already empty here, because the previous run's workers drained it
            // before they were joined.
            removeList.Clear();
            foreach (var name in m_AssetBundleCacheVersions.entryMap.Keys)
            {
                removeListCheckQueue.Enqueue(name);
            }
            for (int i = 0; i < THREAD_COUNT; ++i)
            {
                threads[i] = new Thread(RemoveListWorker);
                threads[i].Start();
            }
            for (int i = 0; i < THREAD_COUNT; ++i)
            {
                threads[i].Join();
                threads[i] = null;
            }
            foreach (var removeName in removeList)
            {
                m_AssetBundleCacheVersions.RemoveVersion(removeName);
            }
            // Marks the index dirty when this pass removed entries, keeping any dirty flag set
            // earlier so that change is also written by the save below.
            m_AssetBundleCacheVersionsDirty = m_AssetBundleCacheVersionsDirty || (removeList.Count > 0);

            SaveAssetBundleCacheVersions();
        }

        public static string PREF_KEY_LAST_UNUSED_CACHE_CLEANED_VERSION = "xx_UnusedCacheCleaned_xx";

        /// <summary>
        /// Deletes cache files whose names match no known bundle, then refreshes the index.
        /// Progress reports 0, 5 and 10, then 10 plus 80 times the share deleted, and 100 at the
        /// end; for example, 5 of 25 gives 26. It reports 100 at once when nothing needs deleting.
        /// </summary>
        public static System.Collections.IEnumerator CleanUnusedCache(Action<float> progress)
        {
            progress(0f);
            yield return null;

            if (PlayerPrefs.HasKey(PREF_KEY_LAST_UNUSED_CACHE_CLEANED_VERSION))
            {
                PlayerPrefs.DeleteKey(PREF_KEY_LAST_UNUSED_CACHE_CLEANED_VERSION);
            }

            #region Clean unused cache files
            HashSet<string> removeCandidate = new HashSet<string>();
            foreach (var file in Directory.GetFiles(CacheFileBasePath))
            {
                var filename = Path.GetFileName(file);
                removeCandidate.Add(filename);
            }
            progress(5);
            yield return null;

            foreach (var item in AssetBundleManager.GetAllAssetBundleNames())
            {
                string filename = GetFileName(item);
                if (removeCandidate.Contains(filename))
                {
                    removeCandidate.Remove(filename);
                }
            }

            if (removeCandidate.Count == 0)
            {
                progress(100);
                yield break;
            }

            progress(10);
            yield return null;


            int deletedCount = 0;
            Queue<int> deletedQueue = new Queue<int>();
            // Deletion runs on a single pool thread. After each file it posts its running count,
            // or posts −1 at its first failure and stops. The coroutine keeps only the latest
            // posted value each frame.
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                int threadDeletedCount = 0;
                foreach (var item in removeCandidate)
                {
                    string path = Path.Combine(CacheFileBasePath, item);
                    try
                    {
                        File.Delete(path);
                        lock (deletedQueue)
                        {
                            deletedQueue.Enqueue(++threadDeletedCount);
                        }
                    }
                    catch (Exception)
                    {
                        lock (deletedQueue)
                        {
                            deletedQueue.Enqueue(-1);
                        }
                        return;
                    }
                }
            });

            do
            {
                lock (deletedQueue)
                {
                    while (deletedQueue.Count > 0)
                    {
                        deletedCount = deletedQueue.Dequeue();
                    }
                }

                // A failure ends the wait early, but the index refresh below still runs.
                if (deletedCount < 0)
                {
                    Debug.LogError("FATAL:at cache removing.");
                    break;
                }

                progress(10f + (80f * deletedCount) / removeCandidate.Count);
                yield return null;
            } while (deletedCount < removeCandidate.Count);

            #endregion Clean unused cache files

            RefreshIndex();

            progress(100);

            yield return null;
        }

        public void OnApplicationQuit()
        {
            SaveAssetBundleCacheVersions();
        }

        /// <summary>
        /// Saves only when pausing; resuming writes nothing.
        /// </summary>
        public void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus == true)
            {
                SaveAssetBundleCacheVersions();
            }
        }
    }

    public class CacheErrorConst
    {
        public const string ERROR_PREFIX_UNAUTHORIZED_ACCESS = "__unauth_access__";
        public const string ERROR_PREFIX_NORMAL = "__normal__";
    }
}
