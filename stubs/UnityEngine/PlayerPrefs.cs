// Stands in for Unity (UnityEngine.PlayerPrefs): the engine can't be had here. The values are kept
// in a JSON file, PlayerPrefs.json in Application.persistentDataPath (or the file UNITY_PLAYERPREFS
// names), read at first use and written by Save (and on Application.Quit), as Unity does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error)
        {
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> sValues;

        private static string FilePath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                return string.IsNullOrEmpty(path) ? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json") : path;
            }
        }

        // Each value is kept as a type letter and its text: "i:3", "f:0.5", "s:text".
        private static Dictionary<string, string> Values
        {
            get
            {
                if (sValues == null)
                {
                    sValues = new Dictionary<string, string>();
                    var path = FilePath;
                    if (File.Exists(path))
                    {
                        sValues = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? sValues;
                    }
                }
                return sValues;
            }
        }

        internal static void Clear()
        {
            sValues = new Dictionary<string, string>();
        }

        private static string Get(string key, char type)
        {
            return Values.TryGetValue(key, out var v) && v.Length >= 2 && v[0] == type ? v.Substring(2) : null;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            var v = Get(key, 'i');
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            var v = Get(key, 'f');
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public static void SetString(string key, string value)
        {
            Values[key] = "s:" + value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, 's') ?? defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void Save()
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(Values));
        }
    }
}
