// Stands in for Unity (UnityEngine.Resources): the engine can't be had here. Assets are files under
// the Resources folders: the folders UNITY_RESOURCES_PATH lists (separated as PATH is), else
// "Resources" beside the program. A path names a file without its extension. A text file loads as a
// TextAsset, a .json file asked for as a ScriptableObject type as that data asset (its serialized fields,
// as JsonUtility reads them), a .prefab file as a blank placeholder prefab with the components it names. Art that isn't there (a prefab, texture, shader,
// settings asset...) asked for by its type is a blank placeholder; a TextAsset that isn't there, or an
// asset asked for untyped, is null.
// A placeholder prefab hands out a blank child or component for each one that code looks up on it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();

        private static IEnumerable<string> Roots()
        {
            var setting = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
            if (!string.IsNullOrEmpty(setting))
            {
                return setting.Split(Path.PathSeparator).Where(p => p.Length > 0);
            }
            return new[] { Path.Combine(AppContext.BaseDirectory, "Resources") };
        }

        private static string FindFile(string path)
        {
            foreach (var root in Roots())
            {
                var full = Path.Combine(root, path);
                var dir = Path.GetDirectoryName(full);
                if (!Directory.Exists(dir))
                {
                    continue;
                }
                var name = Path.GetFileName(full);
                var file = Directory.GetFiles(dir, name + ".*").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"));
                if (file != null)
                {
                    return file;
                }
            }
            return null;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path + "|" + systemTypeInstance.FullName;
            if (sLoaded.TryGetValue(key, out var cached) && Object.IsAlive(cached))
            {
                return cached;
            }
            var loaded = FromFile(path, systemTypeInstance) ?? Placeholder(path, systemTypeInstance);
            if (loaded != null)
            {
                sLoaded[key] = loaded;
            }
            return loaded;
        }

        private static Object FromFile(string path, Type type)
        {
            var file = FindFile(path);
            if (file == null)
            {
                return null;
            }
            Object asset;
            bool prefab = file.EndsWith(".prefab");
            if (type.IsAssignableFrom(typeof(TextAsset)) && !prefab)
            {
                asset = new TextAsset(File.ReadAllBytes(file));
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && file.EndsWith(".json"))
            {
                // A data asset (a ScriptableObject, e.g. a settings asset): its serialized fields as JSON.
                asset = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
            }
            else
            {
                asset = Placeholder(path, prefab && type == typeof(Object) ? typeof(GameObject) : type);
                if (prefab && asset != null)
                {
                    AddComponents((asset as GameObject) ?? ((Component)asset).gameObject, file);
                }
            }
            if (asset != null)
            {
                asset.name = Path.GetFileNameWithoutExtension(file);
            }
            return asset;
        }

        // The components that a prefab in Unity's text form names beside its GameObject and Transform, with
        // their vector values (m_Size: {x: 1, y: 2, z: 3} sets size). A file in no such form is a blank prefab.
        private static void AddComponents(GameObject go, string file)
        {
            Component component = null;
            foreach (var line in File.ReadLines(file))
            {
                var type = Regex.Match(line, @"^(\w+):\s*$");
                if (type.Success)
                {
                    var t = typeof(Component).Assembly.GetType("UnityEngine." + type.Groups[1].Value);
                    component = t != null && typeof(Component).IsAssignableFrom(t) && !typeof(Transform).IsAssignableFrom(t) ? go.AttachComponent(t, false) : null;
                    continue;
                }
                var value = Regex.Match(line, @"^\s+m_(\w)(\w*): \{x: ([-.\deE]+), y: ([-.\deE]+), z: ([-.\deE]+)\}");
                var property = component == null || !value.Success ? null
                    : component.GetType().GetProperty(value.Groups[1].Value.ToLowerInvariant() + value.Groups[2].Value);
                if (property != null && property.PropertyType == typeof(Vector3))
                {
                    Func<int, float> f = i => float.Parse(value.Groups[i].Value, CultureInfo.InvariantCulture);
                    property.SetValue(component, new Vector3(f(3), f(4), f(5)));
                }
            }
        }

        // A blank stand-in for art that can't be had: an empty prefab, or an empty asset of the type.
        internal static Object Placeholder(string path, Type type)
        {
            if (type == typeof(Object) || type == typeof(TextAsset) || type.IsAbstract)
            {
                return null;
            }
            string name = Path.GetFileName(path);
            if (type == typeof(GameObject))
            {
                return GameObject.Asset(name);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                var go = GameObject.Asset(name);
                return go.GetComponent(type) ?? go.AttachComponent(type, false);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var so = ScriptableObject.CreateInstance(type);
                so.name = name;
                return so;
            }
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var found = new List<Object>();
            foreach (var root in Roots())
            {
                var dir = Path.Combine(root, path);
                if (!Directory.Exists(dir))
                {
                    continue;
                }
                foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")))
                {
                    var rel = Path.GetRelativePath(root, file);
                    rel = Path.Combine(Path.GetDirectoryName(rel), Path.GetFileNameWithoutExtension(rel));
                    var asset = Load(rel, systemTypeInstance == typeof(Object) ? typeof(TextAsset) : systemTypeInstance);
                    if (asset != null)
                    {
                        found.Add(asset);
                    }
                }
            }
            return found.ToArray();
        }

        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            return (T)Placeholder(path, typeof(T));
        }

        public static Object GetBuiltinResource(Type type, string path)
        {
            return Placeholder(path, type);
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return sLoaded.Values.Where(o => Object.IsAlive(o) && type.IsInstanceOfType(o))
                .Concat(Object.FindObjectsOfType(type)).Distinct().ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var pair in sLoaded.Where(p => ReferenceEquals(p.Value, assetToUnload)).ToArray())
            {
                sLoaded.Remove(pair.Key);
            }
        }

        internal static void Clear()
        {
            sLoaded.Clear();
        }
    }
}
