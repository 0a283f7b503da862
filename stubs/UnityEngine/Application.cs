// Stands in for Unity (UnityEngine.Application): the engine can't be had here. The data folders are
// folders on this machine; a setting (environment variable) points each elsewhere:
// UNITY_PERSISTENT_DATA_PATH, UNITY_TEMPORARY_CACHE_PATH, UNITY_STREAMING_ASSETS_PATH, UNITY_DATA_PATH;
// UNITY_PLATFORM names the RuntimePlatform (default LinuxPlayer).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability
    {
        NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        private const string companyName = "BraleZo";
        private const string productName = "ReversiD";

        public static RuntimePlatform platform
        {
            get
            {
                var name = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
                return !string.IsNullOrEmpty(name) && Enum.TryParse(name, true, out RuntimePlatform p) ? p : RuntimePlatform.LinuxPlayer;
            }
        }

        public static bool isEditor
        {
            get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.LinuxEditor; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        /// <summary>
        /// Settable in this stub so that tests can choose the reachability; Unity's property is
        /// read-only.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string persistentDataPath
        {
            get { return Folder("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), companyName, productName)); }
        }

        public static string temporaryCachePath
        {
            get { return Folder("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(Path.GetTempPath(), companyName, productName)); }
        }

        public static string streamingAssetsPath
        {
            get { return Setting("UNITY_STREAMING_ASSETS_PATH", Path.Combine(AppContext.BaseDirectory, "StreamingAssets")); }
        }

        private static string Setting(string variable, string fallback)
        {
            var value = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        private static string Folder(string variable, string fallback)
        {
            var path = Setting(variable, fallback);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Only prints the address to the console, unlike Unity, which opens it in the browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("Application.OpenURL: " + url);
        }

        // Ends the game: OnApplicationQuit is sent, PlayerPrefs saved, and FrameLoop.QuitRequested set.
        public static void Quit()
        {
            // A repeated call does nothing, so OnApplicationQuit is sent only once; the platform
            // is not checked, unlike Unity, which ignores Quit in the editor.
            if (FrameLoop.QuitRequested)
            {
                return;
            }
            FrameLoop.QuitRequested = true;
            FrameLoop.CallAll("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static void LoadLevel(string name)
        {
            SceneManagement.SceneManager.LoadScene(name);
        }

        public static void LoadLevel(int index)
        {
            SceneManagement.SceneManager.LoadScene(index);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return SceneManagement.SceneManager.LoadSceneAsync(name);
        }

        public static AsyncOperation LoadLevelAsync(int index)
        {
            return SceneManagement.SceneManager.LoadSceneAsync(index);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }
}
