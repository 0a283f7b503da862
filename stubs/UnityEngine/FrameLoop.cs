// Stands in for Unity's player loop: the engine can't be had here. The host (Start/) and the tests
// drive the game with this class; see README.md, "Stand-ins (stubs/)".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class FrameLoop
    {
        private static readonly List<GameObject> sObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        // Locked: the game starts coroutines from a web socket's worker thread too (its PvP heartbeat).
        private static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> sInvokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> sDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Stopwatch sClock = Stopwatch.StartNew();
        private static readonly List<Func<bool>> sPolls = new List<Func<bool>>();

        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Rate;
        }

        // Seconds of game time a frame takes (Time.deltaTime at timeScale 1). Default 1/60.
        public static float DeltaTime { get; set; } = 1f / 60f;

        // When true, Tick waits so that a frame takes DeltaTime of real time (for a person watching, or servers that time out).
        public static bool Paced { get; set; }

        // True once Application.Quit has been called.
        public static bool QuitRequested { get; internal set; }

        // Builds a scene's objects when it loads (a scene here is a name; Unity would read its file).
        // Objects created in the action go into the scene being loaded.
        public static Dictionary<string, Action> SceneContent { get; } = new Dictionary<string, Action>();

        internal static bool InEndOfFrame { get; private set; }

        internal static double RealSeconds
        {
            get { return sClock.Elapsed.TotalSeconds; }
        }

        // Runs one frame: Start for new behaviours, FixedUpdate, Update, coroutines and Invoke,
        // LateUpdate, OnGUI, end of frame, then the destroys and scene loads that are due.
        public static void Tick()
        {
            double began = RealSeconds;
            Time.Advance();
            foreach (var b in sBehaviours.ToArray())
            {
                if (!b.mStarted && b.isActiveAndEnabled)
                {
                    b.mStarted = true;
                    b.CallMessage("Start");
                }
            }
            foreach (var poll in sPolls.ToArray())
            {
                bool done;
                try
                {
                    done = poll();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                }
                if (done)
                {
                    sPolls.Remove(poll);
                }
            }
            Call("FixedUpdate");
            Call("Update");
            foreach (var c in Coroutines())
            {
                if (c.Ready(false))
                {
                    c.Step();
                }
            }
            RunInvokes();
            Call("LateUpdate");
            Call("OnGUI");
            InEndOfFrame = true;
            try
            {
                foreach (var c in Coroutines())
                {
                    if (c.Ready(true))
                    {
                        c.Step();
                    }
                }
            }
            finally
            {
                InEndOfFrame = false;
            }
            RunDestroys();
            SceneManager.RunPendingLoads();
            if (Paced)
            {
                double left = DeltaTime - (RealSeconds - began);
                if (left > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(left));
                }
            }
        }

        // Runs the given number of frames, or fewer if the game quits. Returns the frames run.
        public static int Run(int frames)
        {
            int i = 0;
            for (; i < frames && !QuitRequested; i++)
            {
                Tick();
            }
            return i;
        }

        // Runs frames until the condition holds (checked before each frame), the game quits or maxFrames have run.
        // Returns whether the condition held.
        public static bool Run(Func<bool> until, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !QuitRequested; i++)
            {
                if (until())
                {
                    return true;
                }
                Tick();
            }
            return until();
        }

        // For tests: destroys every object in a scene (assets such as prefabs, which a bundle that the game
        // keeps may hand out again, stay as Unity keeps them), clears the scenes, coroutines, time and PlayerPrefs in memory
        // (the PlayerPrefs file is not read again), and the quit flag. buildScenes names the scenes in
        // build order (SceneManager.LoadScene(int)); the first is loaded. Without them the game starts in an
        // untitled scene and each scene takes the next build index when it first loads.
        public static void Reset(params string[] buildScenes)
        {
            foreach (var go in sObjects.ToArray())
            {
                if (go.transform.parent == null && go.mScene.IsValid())
                {
                    go.DestroyNow();
                }
            }
            sObjects.Clear();
            sBehaviours.Clear();
            lock (sCoroutines) sCoroutines.Clear();
            sInvokes.Clear();
            sDestroys.Clear();
            sPolls.Clear();
            SceneContent.Clear();
            QuitRequested = false;
            Time.Reset();
            PlayerPrefs.Clear();
            Resources.Clear();
            Input.SetTouches();
            SceneManager.Reset(buildScenes);
        }

        private static void Call(string message)
        {
            foreach (var b in sBehaviours.ToArray())
            {
                if (b.mStarted && b.isActiveAndEnabled)
                {
                    b.CallMessage(message);
                }
            }
        }

        internal static void Register(GameObject go)
        {
            sObjects.Add(go);
        }

        internal static void Unregister(GameObject go)
        {
            sObjects.Remove(go);
        }

        // Live objects in loaded scenes (not assets such as prefabs from Resources).
        internal static IEnumerable<GameObject> SceneObjects()
        {
            return sObjects.Where(go => !go.mDestroyed && go.mScene.IsValid()).ToArray();
        }

        internal static void AddBehaviour(MonoBehaviour b)
        {
            sBehaviours.Add(b);
        }

        internal static void RemoveBehaviour(MonoBehaviour b)
        {
            sBehaviours.Remove(b);
        }

        internal static void CallAll(string message, params object[] args)
        {
            foreach (var b in sBehaviours.ToArray())
            {
                if (!b.mDestroyed)
                {
                    b.CallMessage(message, args);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine(owner, routine, methodName);
            lock (sCoroutines) sCoroutines.Add(c);
            c.Step();
            return c;
        }

        private static Coroutine[] Coroutines()
        {
            lock (sCoroutines) return sCoroutines.ToArray();
        }

        internal static void RemoveCoroutine(Coroutine c)
        {
            lock (sCoroutines) sCoroutines.Remove(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in Coroutines())
            {
                if (c.mOwner == owner && (which == null || which(c)))
                {
                    c.Stop();
                    lock (sCoroutines) sCoroutines.Remove(c);
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            sInvokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.time + time, Rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            sInvokes.RemoveAll(e => ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return sInvokes.Any(e => ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method));
        }

        private static void RunInvokes()
        {
            foreach (var e in sInvokes.ToArray())
            {
                if (Time.time < e.Time || !sInvokes.Contains(e))
                {
                    continue;
                }
                if (e.Rate > 0f)
                {
                    e.Time += e.Rate;
                }
                else
                {
                    sInvokes.Remove(e);
                }
                if (!e.Owner.mDestroyed)
                {
                    e.Owner.CallMessage(e.Method);
                }
            }
        }

        // Work that finishes on the frame loop (web requests): called once a frame until it returns true.
        internal static void AddPoll(Func<bool> poll)
        {
            sPolls.Add(poll);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            sDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void RunDestroys()
        {
            foreach (var d in sDestroys.ToArray())
            {
                if (Time.time >= d.Value)
                {
                    sDestroys.Remove(d);
                    if (Object.IsAlive(d.Key))
                    {
                        d.Key.DestroyNow();
                    }
                }
            }
        }
    }
}
