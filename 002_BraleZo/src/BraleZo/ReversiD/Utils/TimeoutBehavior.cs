/*
 * Runs a callback once after a delay measured in scaled frame time, as a component that persists
 * across scene loads. Initialize registers each instance in static tables under a new id, Update
 * counts up and fires, and Stop tears the instance down. Clear cancels a timer by id before it
 * fires.
 */
using Generic = System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Utils
{
    public class TimeoutBehavior : MonoBehaviour
    {
        private float time;
        private int id;
        /// <summary>
        /// Shared counter. Initialize pre-increments it, so the first id is 1.
        /// </summary>
        private static int sid = 0;
        private float endTime;
        private System.Action action;
        private bool destroyed;
        internal static Generic.Dictionary<int, TimeoutBehavior> instances = new Generic.Dictionary<int, TimeoutBehavior>();
        /// <summary>
        /// Mirrors the keys of instances. Clear checks this list first because indexing the
        /// dictionary with a missing id would throw.
        /// </summary>
        internal static Generic.List<int> keys = new Generic.List<int>();

        /// <summary>
        /// endTime is a duration in seconds from this call, because time restarts at 0. For
        /// example, 2f fires on the first frame where the accumulated time passes 2.
        /// </summary>
        internal int Initialize(float endTime, System.Action callback)
        {
            this.endTime = endTime;
            this.action = callback;
            id = ++sid;
            keys.Add(id);
            instances.Add(id, this);
            time = 0f;
            DontDestroyOnLoad(gameObject);
            return id;
        }

        internal static void Clear(int i)
        {
            if (keys.Contains(i))
            {
                instances[i].Stop();
            }
        }

        private void Stop()
        {
            // Makes calls that come after OnDestroy has finished into no-ops.
            if (destroyed)
            {
                return;
            }
            instances.Remove(id);
            keys.Remove(id);
            if (gameObject != null)
            {
                Destroy(gameObject);
            }
            Destroy(this);
        }

        private void Update()
        {
            // Time.deltaTime is scaled, so a timeScale of 0 pauses the countdown. The strict
            // comparison needs the elapsed time to pass endTime, not just reach it.
            time += Time.deltaTime;
            if (time > endTime)
            {
                action.Invoke();
                // Unregisters the instance after invoking, so a later Clear with this id finds
                // nothing.
                Stop();
            }
        }

        void OnDestroy()
        {
            // Handles destruction started from outside so the static tables drop this id. After
            // that, the destroyed flag turns any later Stop into a no-op.
            Stop();
            destroyed = true;
        }
    }
}
