// Stands in for Unity (WWW, WWWForm, AssetBundle, Caching, Hash128): the engine can't be had here.
// WWW sends real HTTP by handing on to System.Net.Http (file:// and plain paths are read from disk).
// An asset bundle holds the bytes it was loaded from; its assets are blank placeholders of the type
// asked for, as Unity's bundle format can't be read here. A bundle file may instead list the data
// assets that code reads from it (settings objects, text) as JSON:
//     {"assets": [{"name": "...", "type": "EmbedSetting", "data": {...}}, {"name": "tips", "text": "..."}]}
// Such an asset loads by name and type ("type" names the class; "text" makes a TextAsset), and
// LoadAllAssets of a type gives the listed ones of that type. A bundle build's manifest is listed as
// {"name": "AssetBundleManifest", "type": "AssetBundleManifest", "data": {"bundles": {"<bundle>": "<hash>"}}}.
// A prefab is listed as {"name": "...", "type": "GameObject", "data": {"components": {"<class's full name>": {<fields>}},
// "children": [{"name": "...", "components": {...}, "children": [...]}]}}: a blank placeholder prefab with those
// components and named children ("active": false leaves one inactive). A field of an object type (or a list of
// them) takes the path of an object in the prefab, as Transform.Find reads it ("" is the prefab itself), or
// {"asset": "<name>"} for another asset of the bundle, or a list of these; other fields are read as JsonUtility
// reads them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        // UNITY_TRUSTED_CERTIFICATE names (by its thumbprint) a self-signed server certificate that the
        // requests accept as well, such as the game server stand-in's for the run.
        internal static readonly HttpClient sHttp = new HttpClient(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) =>
                errors == System.Net.Security.SslPolicyErrors.None || (certificate != null && string.Equals(certificate.Thumbprint,
                    Environment.GetEnvironmentVariable("UNITY_TRUSTED_CERTIFICATE"), StringComparison.OrdinalIgnoreCase))
        });
        private readonly Task mTask;
        private volatile bool mDone;
        private byte[] mBytes = new byte[0];
        private string mError;
        private Dictionary<string, string> mHeaders = new Dictionary<string, string>();
        private Texture2D mTexture;
        private AssetBundle mBundle;
        private readonly string mCacheKey;

        public WWW(string url) : this(url, null, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers, null)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null)
        {
        }

        private WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheKey)
        {
            this.url = url;
            mCacheKey = cacheKey;
            mTask = Task.Run(() => Fetch(url, postData, headers));
        }

        private async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (IsFile(url, out string path))
                {
                    mBytes = File.ReadAllBytes(path);
                }
                else
                {
                    var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                    if (postData != null)
                    {
                        request.Content = new ByteArrayContent(postData);
                    }
                    if (headers != null)
                    {
                        foreach (var h in headers)
                        {
                            if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                            {
                                request.Content.Headers.Remove(h.Key);
                                request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                        }
                    }
                    if (postData != null && (headers == null || !headers.Keys.Any(k => k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))))
                    {
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    }
                    using (var response = await sHttp.SendAsync(request))
                    {
                        mBytes = await response.Content.ReadAsByteArrayAsync();
                        var h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        h["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        foreach (var pair in response.Headers.Concat(response.Content.Headers))
                        {
                            h[pair.Key.ToUpperInvariant()] = string.Join(", ", pair.Value);
                        }
                        mHeaders = h;
                        if (!response.IsSuccessStatusCode)
                        {
                            mError = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                if (mError == null && mCacheKey != null)
                {
                    Caching.Add(mCacheKey);
                }
            }
            catch (Exception e)
            {
                mError = e.InnerException?.Message ?? e.Message;
            }
            finally
            {
                mDone = true;
            }
        }

        internal static bool IsFile(string url, out string path)
        {
            path = null;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = Uri.UnescapeDataString(url.Substring("file://".Length));
                return true;
            }
            if (!url.Contains("://"))
            {
                path = url;
                return true;
            }
            return false;
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url, null, null, url + "|" + version);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
        {
            // The crc argument is ignored here, so the bundle is never checked against it, unlike
            // Unity, which checks the downloaded bundle against a nonzero crc and reports an error
            // on a mismatch.
            return LoadFromCacheOrDownload(url, version);
        }

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc = 0)
        {
            return new WWW(url, null, null, url + "|" + hash);
        }

        public override bool keepWaiting
        {
            get { return !mDone; }
        }

        public string url { get; private set; }

        /// <summary>
        /// In this stub the value is stored but never read, so it has no effect on the request,
        /// unlike Unity, where it sets the priority of the work that decodes the downloaded data.
        /// </summary>
        public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;

        public bool isDone
        {
            get { return mDone; }
        }

        public float progress
        {
            // Here the value is only 0 before the task finishes and 1 after, unlike Unity, whose
            // progress rises through the values in between as the download proceeds.
            get { return mDone ? 1f : 0f; }
        }

        public string error
        {
            get { return mDone ? mError : null; }
        }

        public byte[] bytes
        {
            get { return Wait() ? mBytes : new byte[0]; }
        }

        public int size
        {
            get { return bytes.Length; }
        }

        public string text
        {
            get { return Wait() ? Encoding.UTF8.GetString(mBytes) : ""; }
        }

        public Texture2D texture
        {
            get
            {
                if (mTexture == null && Wait())
                {
                    mTexture = new Texture2D(2, 2);
                    mTexture.LoadImage(mBytes);
                }
                return mTexture;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (mBundle == null && Wait() && mError == null)
                {
                    mBundle = AssetBundle.LoadFromMemory(mBytes);
                }
                return mBundle;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (Wait())
            {
                tex.LoadImage(mBytes);
            }
        }

        // Unity blocks when a result is read before the download is done.
        private bool Wait()
        {
            if (!mDone)
            {
                try
                {
                    mTask.Wait();
                }
                catch (AggregateException)
                {
                }
            }
            return true;
        }

        /// <summary>
        /// The body is empty here, so an unfinished request keeps running to its end, whereas
        /// Unity's Dispose aborts a download still in progress and frees its data.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class WWWForm
    {
        private readonly List<KeyValuePair<string, byte[]>> mFields = new List<KeyValuePair<string, byte[]>>();

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get
            {
                var parts = mFields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.Value)));
                return Encoding.UTF8.GetBytes(string.Join("&", parts));
            }
        }

        public void AddField(string fieldName, string value)
        {
            mFields.Add(new KeyValuePair<string, byte[]>(fieldName, Encoding.UTF8.GetBytes(value ?? "")));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }
    }

    public struct Hash128 : IEquatable<Hash128>
    {
        private readonly string m_Hex;

        private Hash128(string hex)
        {
            m_Hex = hex;
        }

        public bool isValid
        {
            get { return !string.IsNullOrEmpty(m_Hex) && m_Hex.Any(c => c != '0'); }
        }

        // 32 hexadecimal digits; shorter text is padded with zeros, as Unity does.
        public static Hash128 Parse(string hashString)
        {
            var hex = new string((hashString ?? "").Where(Uri.IsHexDigit).Take(32).ToArray()).ToLowerInvariant();
            return new Hash128(hex.PadRight(32, '0'));
        }

        public override string ToString()
        {
            return m_Hex ?? new string('0', 32);
        }

        public bool Equals(Hash128 other)
        {
            return ToString() == other.ToString();
        }

        public override bool Equals(object obj)
        {
            return obj is Hash128 h && Equals(h);
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public static bool operator ==(Hash128 a, Hash128 b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Hash128 a, Hash128 b)
        {
            return !a.Equals(b);
        }
    }

    // Unity's download cache: which bundle (url and version) has been downloaded in this run.
    public static class Caching
    {
        private static readonly HashSet<string> sCached = new HashSet<string>();

        public static bool ready
        {
            get { return true; }
        }

        public static bool enabled { get; set; } = true;

        internal static void Add(string key)
        {
            lock (sCached)
            {
                sCached.Add(key);
            }
        }

        public static bool IsVersionCached(string url, int version)
        {
            lock (sCached)
            {
                return sCached.Contains(url + "|" + version);
            }
        }

        public static bool IsVersionCached(string url, Hash128 hash)
        {
            lock (sCached)
            {
                return sCached.Contains(url + "|" + hash);
            }
        }

        public static bool CleanCache()
        {
            lock (sCached)
            {
                sCached.Clear();
            }
            return true;
        }
    }

    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> sLoaded = new List<AssetBundle>();
        private readonly Dictionary<string, Object> mAssets = new Dictionary<string, Object>();
        private readonly List<Listed> mListed = new List<Listed>();

        private class Listed
        {
            public string Name, Type, Data, Text;
        }

        private AssetBundle()
        {
        }

        public byte[] bytes { get; private set; }

        public Object mainAsset
        {
            // This is always null here, while Unity gives the bundle's main asset when the build
            // set one.
            get { return null; }
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var bundle = new AssetBundle { bytes = binary, name = "" };
            bundle.ReadListing();
            sLoaded.Add(bundle);
            return bundle;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            var bundle = LoadFromMemory(File.ReadAllBytes(path));
            bundle.name = Path.GetFileName(path);
            return bundle;
        }

        public bool Contains(string name)
        {
            // Only the names in a JSON listing count here, so a bundle that is not such a listing
            // contains nothing, even though LoadAsset still gives placeholders for it; Unity's
            // Contains is true for any asset built into the bundle.
            return mListed.Any(l => IsNamed(l, name));
        }

        private void ReadListing()
        {
            if (bytes == null || bytes.Length == 0 || bytes[0] != (byte)'{')
            {
                return;
            }
            try
            {
                using (var doc = System.Text.Json.JsonDocument.Parse(bytes))
                {
                    if (!doc.RootElement.TryGetProperty("assets", out var assets))
                    {
                        return;
                    }
                    foreach (var a in assets.EnumerateArray())
                    {
                        mListed.Add(new Listed
                        {
                            Name = a.TryGetProperty("name", out var n) ? n.GetString() : "",
                            Text = a.TryGetProperty("text", out var t) ? t.GetString() : null,
                            Data = a.TryGetProperty("data", out var d) ? d.GetRawText() : null,
                            Type = a.TryGetProperty("type", out var c) ? c.GetString() : nameof(TextAsset),
                        });
                    }
                }
            }
            catch (System.Text.Json.JsonException)
            {
            }
        }

        private static bool IsNamed(Listed listed, string name)
        {
            return string.Equals(Path.GetFileNameWithoutExtension(listed.Name), Path.GetFileNameWithoutExtension(name ?? ""), StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsOfType(Listed listed, Type type)
        {
            return type == typeof(Object) || listed.Type == type.Name || (listed.Type == nameof(TextAsset) && type.IsAssignableFrom(typeof(TextAsset)));
        }

        private Object LoadListed(Listed listed, Type type)
        {
            string key = listed.Name + "|" + type.FullName;
            if (!mAssets.TryGetValue(key, out var asset))
            {
                if (listed.Type == nameof(TextAsset))
                {
                    asset = new TextAsset(listed.Text ?? listed.Data ?? "");
                }
                else if (type == typeof(AssetBundleManifest))
                {
                    asset = AssetBundleManifest.FromListing(listed.Data);
                }
                else if (type == typeof(GameObject))
                {
                    asset = ListedPrefab(listed.Name, listed.Data);
                }
                else
                {
                    asset = ScriptableObject.CreateInstance(type);
                    if (listed.Data != null)
                    {
                        JsonUtility.FromJsonOverwrite(listed.Data, asset);
                    }
                }
                asset.name = listed.Name;
                mAssets[key] = asset;
            }
            return asset;
        }

        private GameObject ListedPrefab(string name, string data)
        {
            var root = GameObject.Asset(name);
            var fields = new List<KeyValuePair<Component, System.Text.Json.JsonElement>>();
            using (var doc = System.Text.Json.JsonDocument.Parse(data ?? "{}"))
            {
                AddListed(root, doc.RootElement, fields);
                foreach (var pair in fields)
                {
                    SetListedFields(root, pair.Key, pair.Value);
                }
            }
            return root;
        }

        private static void AddListed(GameObject go, System.Text.Json.JsonElement node, List<KeyValuePair<Component, System.Text.Json.JsonElement>> fields)
        {
            if (node.TryGetProperty("components", out var components))
            {
                foreach (var c in components.EnumerateObject())
                {
                    var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(c.Name)).FirstOrDefault(t => t != null);
                    if (type == null)
                    {
                        throw new InvalidOperationException("The listed prefab " + go.name + " names no class " + c.Name);
                    }
                    fields.Add(new KeyValuePair<Component, System.Text.Json.JsonElement>(go.GetComponent(type) ?? go.AttachComponent(type, false), c.Value));
                }
            }
            if (node.TryGetProperty("active", out var active) && active.ValueKind == System.Text.Json.JsonValueKind.False)
            {
                go.mActiveSelf = false;
            }
            if (node.TryGetProperty("children", out var children))
            {
                foreach (var child in children.EnumerateArray())
                {
                    AddListed(go.BlankChild(child.GetProperty("name").GetString()), child, fields);
                }
            }
        }

        private void SetListedFields(GameObject root, Component component, System.Text.Json.JsonElement values)
        {
            JsonUtility.FromJsonOverwrite(values.GetRawText(), component);
            foreach (var value in values.EnumerateObject())
            {
                System.Reflection.FieldInfo field = null;
                for (var t = component.GetType(); field == null && t != null; t = t.BaseType)
                {
                    field = t.GetField(value.Name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                }
                var type = field == null ? typeof(object) : field.FieldType;
                var element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : type;
                if (!typeof(Object).IsAssignableFrom(element))
                {
                    continue;
                }
                var refs = value.Value.ValueKind == System.Text.Json.JsonValueKind.Array ? value.Value.EnumerateArray().ToArray() : new[] { value.Value };
                var named = Array.CreateInstance(element, refs.Length);
                for (int i = 0; i < refs.Length; i++)
                {
                    var go = refs[i].ValueKind == System.Text.Json.JsonValueKind.Object ? (GameObject)LoadAsset(refs[i].GetProperty("asset").GetString(), typeof(GameObject))
                        : refs[i].GetString() == "" ? root : root.transform.Find(refs[i].GetString()).gameObject;
                    named.SetValue(element == typeof(GameObject) ? (object)go : go.GetComponent(element), i);
                }
                if (type.IsArray)
                {
                    field.SetValue(component, named);
                }
                else if (type.IsGenericType)
                {
                    field.SetValue(component, Activator.CreateInstance(type, named));
                }
                else
                {
                    field.SetValue(component, named.GetValue(0));
                }
            }
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name, Type type)
        {
            var listed = mListed.FirstOrDefault(l => IsNamed(l, name) && IsOfType(l, type));
            if (listed != null)
            {
                return LoadListed(listed, type == typeof(Object) && listed.Type == nameof(TextAsset) ? typeof(TextAsset) : type);
            }
            if (type == typeof(Object))
            {
                return null;
            }
            string key = name + "|" + type.FullName;
            if (!mAssets.TryGetValue(key, out var asset))
            {
                // Here a name the bundle does not list still gives a placeholder of the asked
                // type, cached under name and type, whereas Unity returns null for an asset the
                // bundle does not contain.
                asset = type == typeof(AssetBundleManifest) ? new AssetBundleManifest() : Resources.Placeholder(name, type);
                if (asset != null)
                {
                    asset.name = Path.GetFileNameWithoutExtension(name);
                }
                mAssets[key] = asset;
            }
            return asset;
        }

        public Object Load(string name)
        {
            return LoadAsset(name);
        }

        public Object Load(string name, Type type)
        {
            return LoadAsset(name, type);
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return LoadAssetAsync(name, typeof(Object));
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name)
        {
            return LoadAssetAsync(name, typeof(T));
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            // LoadAsset has already run to completion before the request is built, so the work is
            // synchronous here, unlike Unity, which loads the asset in the background over later
            // frames.
            var asset = LoadAsset(name, type);
            var request = new AssetBundleRequest { asset = asset, allAssets = asset == null ? new Object[0] : new[] { asset } };
            request.Complete();
            return request;
        }

        public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name, Type type)
        {
            return LoadAssetAsync(name, type);
        }

        // Unity 4's name for LoadAllAssets: the listed text assets.
        public Object[] LoadAll()
        {
            return mListed.Where(l => l.Type == nameof(TextAsset)).Select(l => LoadListed(l, typeof(TextAsset))).ToArray();
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            var request = new AssetBundleRequest { allAssets = LoadAll() };
            request.Complete();
            return request;
        }

        public AssetBundleRequest LoadAllAssetsAsync(Type type)
        {
            // When the type is Object, the second filter drops every entry and the result is
            // empty, whereas Unity's LoadAllAssetsAsync(typeof(Object)) gives every asset in the
            // bundle.
            var all = mListed.Where(l => l.Type != nameof(TextAsset) || type.IsAssignableFrom(typeof(TextAsset)))
                .Where(l => IsOfType(l, type) && type != typeof(Object)).Select(l => LoadListed(l, type)).ToArray();
            var request = new AssetBundleRequest { allAssets = all, asset = all.FirstOrDefault() };
            request.Complete();
            return request;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (var asset in mAssets.Values)
                {
                    if (IsAlive(asset))
                    {
                        asset.DestroyNow();
                    }
                }
            }
            mAssets.Clear();
            sLoaded.Remove(this);
            mDestroyed = true;
        }

    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets { get; internal set; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    // The bundles and their hashes, as a bundle build writes them: those that the bundle file lists
    // (see the top of this file); none when it lists no manifest.
    public class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, Hash128> mHashes = new Dictionary<string, Hash128>();

        internal static AssetBundleManifest FromListing(string data)
        {
            var manifest = new AssetBundleManifest();
            using (var doc = System.Text.Json.JsonDocument.Parse(data ?? "{}"))
            {
                if (doc.RootElement.TryGetProperty("bundles", out var bundles))
                {
                    foreach (var b in bundles.EnumerateObject())
                    {
                        manifest.mHashes[b.Name] = Hash128.Parse(b.Value.GetString());
                    }
                }
            }
            return manifest;
        }

        public string[] GetAllAssetBundles()
        {
            return mHashes.Keys.ToArray();
        }

        // The bundles built in variants, named "<bundle>.<variant>".
        public string[] GetAllAssetBundlesWithVariant()
        {
            return mHashes.Keys.Where(n => n.Substring(n.LastIndexOf('/') + 1).Contains('.')).ToArray();
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            return mHashes.TryGetValue(assetBundleName, out var h) ? h : default(Hash128);
        }

    }
}
