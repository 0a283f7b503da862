// Stands in for Unity (UnityEngine.SceneManagement): the engine can't be had here. A scene is a name:
// loading one makes an empty scene (FrameLoop.SceneContent may build its objects), and a single load
// unloads every object that isn't DontDestroyOnLoad. Loads are carried out at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        private SceneManager.SceneData Data
        {
            get { return SceneManager.Find(m_Handle); }
        }

        public int handle
        {
            get { return m_Handle; }
        }

        public string name
        {
            get { return Data?.Name; }
        }

        public string path
        {
            // The path is always made up as a fixed folder plus the scene name, while Unity gives
            // the scene asset's real path in the project.
            get { return Data == null ? null : "Assets/Scenes/" + Data.Name + ".unity"; }
        }

        public bool IsValid()
        {
            return Data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            return FrameLoop.SceneObjects().Where(go => go.mScene.m_Handle == h && go.transform.parent == null).ToArray();
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.m_Handle == b.m_Handle;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.m_Handle != b.m_Handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s.m_Handle == m_Handle;
        }

        public override int GetHashCode()
        {
            return m_Handle;
        }
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public int Handle;
            public string Name;
        }

        private sealed class PendingLoad
        {
            public string Name;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
        }

        private static readonly List<SceneData> sScenes = new List<SceneData>();
        private static readonly List<string> sBuildScenes = new List<string>();
        private static readonly List<PendingLoad> sPending = new List<PendingLoad>();
        private static int sNextHandle;
        private static Scene sActive;
        private static Scene sDontDestroy;

        static SceneManager()
        {
            Reset(new string[0]);
        }

        internal static void Reset(string[] buildScenes)
        {
            sScenes.Clear();
            sPending.Clear();
            sBuildScenes.Clear();
            sBuildScenes.AddRange(buildScenes);
            sDontDestroy = Create("DontDestroyOnLoad").Item1;
            // With no build list the game starts in an untitled scene, and the scenes join the list as they load.
            sActive = Create(sBuildScenes.Count > 0 ? sBuildScenes[0] : "").Item1;
        }

        private static Tuple<Scene, SceneData> Create(string name)
        {
            var data = new SceneData { Handle = ++sNextHandle, Name = name };
            sScenes.Add(data);
            return Tuple.Create(new Scene(data.Handle), data);
        }

        internal static SceneData Find(int handle)
        {
            return sScenes.FirstOrDefault(s => s.Handle == handle);
        }

        internal static int BuildIndex(string name)
        {
            return sBuildScenes.IndexOf(name);
        }

        internal static Scene DontDestroyScene
        {
            get { return sDontDestroy; }
        }

        public static int sceneCount
        {
            get { return sScenes.Count(s => s.Handle != sDontDestroy.m_Handle); }
        }

        public static Scene GetActiveScene()
        {
            return sActive;
        }

        public static Scene GetSceneByName(string name)
        {
            var data = sScenes.FirstOrDefault(s => s.Name == name && s.Handle != sDontDestroy.m_Handle);
            return new Scene(data == null ? 0 : data.Handle);
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            return buildIndex >= 0 && buildIndex < sBuildScenes.Count ? GetSceneByName(sBuildScenes[buildIndex]) : new Scene(0);
        }

        private static string NameOf(int buildIndex)
        {
            if (buildIndex < 0 || buildIndex >= sBuildScenes.Count)
            {
                throw new ArgumentException("Scene with build index " + buildIndex + " is not in the build.");
            }
            return sBuildScenes[buildIndex];
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadScene(NameOf(sceneBuildIndex), mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // Unity will not load a scene that is missing from the build settings and logs an
            // error instead. Here any name is accepted and appended to the build list, so its
            // build index is its place in the order of first loads.
            if (!sBuildScenes.Contains(sceneName))
            {
                sBuildScenes.Add(sceneName);
            }
            // Progress is 0.9 from the start and stays there until RunPendingLoads completes the
            // operation at the end of the frame. Unity's progress climbs while the scene loads and
            // stops at 0.9 only while allowSceneActivation is false.
            var op = new AsyncOperation { mProgress = 0.9f };
            sPending.Add(new PendingLoad { Name = sceneName, Mode = mode, Operation = op });
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        }

        // Carries out the loads asked for, in order; one held back by allowSceneActivation = false holds the rest.
        internal static void RunPendingLoads()
        {
            while (sPending.Count > 0 && sPending[0].Operation.allowSceneActivation)
            {
                var load = sPending[0];
                sPending.RemoveAt(0);
                Load(load.Name, load.Mode);
                load.Operation.Complete();
            }
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var data in sScenes.ToArray())
                {
                    if (data.Handle != sDontDestroy.m_Handle)
                    {
                        Unload(data);
                    }
                }
            }
            var created = Create(name);
            var scene = created.Item1;
            if (mode == LoadSceneMode.Single)
            {
                sActive = scene;
                Time.LevelLoaded();
            }
            if (FrameLoop.SceneContent.TryGetValue(name, out var build))
            {
                var active = sActive;
                sActive = scene;
                try
                {
                    build();
                }
                finally
                {
                    sActive = mode == LoadSceneMode.Single ? scene : active;
                }
            }
            if (mode == LoadSceneMode.Single)
            {
                FrameLoop.CallAll("OnLevelWasLoaded", BuildIndex(name));
            }
        }

        private static void Unload(SceneData data)
        {
            var scene = new Scene(data.Handle);
            foreach (var go in scene.GetRootGameObjects())
            {
                go.DestroyNow();
            }
            sScenes.Remove(data);
        }

        public static bool UnloadScene(string sceneName)
        {
            return UnloadScene(GetSceneByName(sceneName));
        }

        public static bool UnloadScene(int sceneBuildIndex)
        {
            return UnloadScene(GetSceneByBuildIndex(sceneBuildIndex));
        }

        public static bool UnloadScene(Scene scene)
        {
            var data = Find(scene.m_Handle);
            if (data == null || sceneCount <= 1)
            {
                return false;
            }
            Unload(data);
            if (sActive == scene)
            {
                sActive = new Scene(sScenes.First(s => s.Handle != sDontDestroy.m_Handle).Handle);
            }
            return true;
        }

    }
}
