// Stands in for Unity (UnityEngine.MonoBehaviour): the engine can't be had here. Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy and the other messages are found by name and called by the
// stand-in's frame loop (FrameLoop), as Unity does; coroutines and Invoke run on that loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken;
        internal bool mOnEnableCalled;
        internal bool mStarted;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        internal void AwakeIfNeeded()
        {
            if (mAwoken)
            {
                return;
            }
            mAwoken = true;
            FrameLoop.AddBehaviour(this);
            CallMessage("Awake");
        }

        internal void EnableIfNeeded()
        {
            if (mOnEnableCalled || !enabled || mDestroyed || !gameObject.activeInHierarchy)
            {
                return;
            }
            mOnEnableCalled = true;
            CallMessage("OnEnable");
        }

        internal void DisableIfEnabled()
        {
            if (!mOnEnableCalled)
            {
                return;
            }
            mOnEnableCalled = false;
            CallMessage("OnDisable");
            if (!gameObject.activeInHierarchy)
            {
                // Deactivating the GameObject stops its coroutines; disabling the behaviour does not.
                FrameLoop.StopCoroutines(this, null);
            }
        }

        internal override void OnEnabledChanged()
        {
            if (enabled)
            {
                if (mAwoken)
                {
                    EnableIfNeeded();
                }
            }
            else
            {
                DisableIfEnabled();
            }
        }

        internal override void DestroyNow()
        {
            if (mDestroyed)
            {
                return;
            }
            DisableIfEnabled();
            FrameLoop.StopCoroutines(this, null);
            FrameLoop.CancelInvokes(this, null);
            if (mAwoken)
            {
                CallMessage("OnDestroy");
            }
            FrameLoop.RemoveBehaviour(this);
            base.DestroyNow();
        }

        // Calls a message method (public or not, declared here or in a base class) if the type has it.
        internal object CallMessage(string method, params object[] args)
        {
            var m = FindMessage(GetType(), method, args.Length);
            if (m == null)
            {
                return null;
            }
            try
            {
                var ps = m.GetParameters();
                var result = m.Invoke(this, ps.Length == 0 ? null : args);
                if (result is IEnumerator routine)
                {
                    return StartCoroutine(routine);
                }
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return null;
        }

        private static readonly Dictionary<(Type, string, int), MethodInfo> sMessages = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMessage(Type type, string method, int argCount)
        {
            var key = (type, method, argCount);
            if (sMessages.TryGetValue(key, out var found))
            {
                return found;
            }
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == method && !m.IsGenericMethodDefinition && m.GetParameters().Length <= argCount
                        && (found == null || m.GetParameters().Length > found.GetParameters().Length))
                    {
                        found = m;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            sMessages[key] = found;
            return found;
        }

        // SendMessage: calls the method on every MonoBehaviour of the GameObject that has it.
        internal static bool Message(GameObject go, string method, object value)
        {
            bool any = false;
            foreach (var c in go.mComponents.ToArray())
            {
                if (c is MonoBehaviour b && !b.mDestroyed)
                {
                    var m = FindMessage(b.GetType(), method, 1);
                    if (m != null)
                    {
                        any = true;
                        object arg = value;
                        var ps = m.GetParameters();
                        if (ps.Length == 1 && arg == null && ps[0].ParameterType.IsValueType)
                        {
                            arg = Activator.CreateInstance(ps[0].ParameterType);
                        }
                        b.CallMessage(method, arg);
                    }
                }
            }
            return any;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        private Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return FrameLoop.StartCoroutine(this, routine, methodName);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = FindMessage(GetType(), methodName, 1);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return StartCoroutine(routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine != null)
            {
                FrameLoop.StopCoroutines(this, c => c.mRoutine == routine);
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                FrameLoop.StopCoroutines(this, c => c == routine);
            }
        }

        public void StopCoroutine(string methodName)
        {
            FrameLoop.StopCoroutines(this, c => c.mMethodName == methodName);
        }

        public void StopAllCoroutines()
        {
            FrameLoop.StopCoroutines(this, null);
        }

        public void Invoke(string methodName, float time)
        {
            FrameLoop.AddInvoke(this, methodName, time, -1f);
        }

    }
}
