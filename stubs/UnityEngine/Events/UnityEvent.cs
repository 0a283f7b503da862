// Stands in for Unity (UnityEngine.Events.UnityEvent): the engine can't be had here. Listeners added
// in code are called, in order, when the event is invoked.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Each event keeps its runtime listeners in a list, and Invoke calls a copy of it, so a
    /// listener added or removed during an Invoke takes effect from the next one and a listener
    /// added twice is called twice.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> mListeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            mListeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            mListeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            mListeners.Clear();
        }

        public void Invoke()
        {
            foreach (var l in mListeners.ToArray())
            {
                l();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> mListeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            mListeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            mListeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            mListeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (var l in mListeners.ToArray())
            {
                l(arg0);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        private readonly List<UnityAction<T0, T1>> mListeners = new List<UnityAction<T0, T1>>();

        public void AddListener(UnityAction<T0, T1> call)
        {
            mListeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            mListeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            mListeners.Clear();
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var l in mListeners.ToArray())
            {
                l(arg0, arg1);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        private readonly List<UnityAction<T0, T1, T2>> mListeners = new List<UnityAction<T0, T1, T2>>();

        public void AddListener(UnityAction<T0, T1, T2> call)
        {
            mListeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0, T1, T2> call)
        {
            mListeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            mListeners.Clear();
        }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var l in mListeners.ToArray())
            {
                l(arg0, arg1, arg2);
            }
        }
    }
}
