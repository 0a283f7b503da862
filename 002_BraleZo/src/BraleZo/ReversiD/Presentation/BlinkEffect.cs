/*
 * Blinks display objects by passing a cosine-shaped value between a minimum and a maximum to a
 * callback. StartBlink creates one shared engine GameObject the first time it is needed and
 * registers a BlinkInfo for each target. Every Update advances BlinkSpeed and recomputes each
 * info's value from its phase. The default callback writes the value to alpha and hides the object
 * at 0. When no targets are left, the engine destroys itself, clears the list and resets
 * BlinkSpeed, and the next StartBlink builds it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using pumpkin.display;

using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Presentation
{
    public class BlinkInfo
    {
        public DisplayObject Target { get; set; }
        private BlinkType Type;
        internal float time;
        internal System.Action<DisplayObject, float> Exec;
        public BlinkSpeed Speed { get; set; }
        public float Min { get; set; }
        public float Max { get; set; }
        /// <summary>
        /// Speed is the phase step per frame, 2π / (cycleTime × targetFrameRate). For example, a
        /// cycleTime of 1 at 30 fps gives 2π/30, which is one full cycle every 30 frames.
        /// </summary>
        public BlinkInfo (DisplayObject target, float cycleTime, float min, float max, System.Action<DisplayObject, float> exec = null, BlinkType type = BlinkType.SOFT)
        {
            Target = target;
            Min = min;
            Max = max;
            Type = type;
            time = Mathf.PI;
            Exec = exec ?? DefaultExec;
            float frameCycle = cycleTime * UnityEngine.Application.targetFrameRate;
            Speed = BlinkSpeed.Create(2 * Mathf.PI / frameCycle);
        }


        /// <summary>
        /// The object is hidden only when the value is exactly 0, so a Min above 0 keeps it visible
        /// the whole time.
        /// </summary>
        private void DefaultExec(DisplayObject disp, float value)
        {
            if (disp == null)
                return;
            disp.alpha = value;
            disp.visible = (0 != value);
        }

        /// <summary>
        /// For HARD, a nonnegative phase wraps into [0, π). The value therefore falls from Max to
        /// Min and then jumps back to Max, while SOFT rises and falls smoothly.
        /// </summary>
        internal float Time {
            get {
                time = Speed.Time;
                if (Type == BlinkType.HARD)
                    time %= Mathf.PI;
                return time;
            }
        }
    }

    public class Blink : MonoBehaviour
    {
        private static Blink engine;
        private static List<BlinkInfo> targets;
        private float diff;
        private float v;

        public static void StartBlink (DisplayObject target, float cycleTime, float min, float max, System.Action<DisplayObject, float> exec = null, BlinkType type = BlinkType.SOFT)
        {
            if (engine == null)
                CreateEngine();
            if (targets == null)
                targets = new List<BlinkInfo>();
            // Targets are compared by reference, so a second StartBlink for the same object is
            // ignored even when its settings differ.
            if (targets.Any(bInfo => (bInfo.Target == target)))
                return;
            targets.Add(new BlinkInfo(target, cycleTime, min, max, exec, type));
        }
        public static void StopBlink (DisplayObject target)
        {
            if (targets == null)
                return;
            var info = targets.FirstOrDefault((BlinkInfo info_) => info_.Target == target);
            if (info == null)
                return;
            targets.Remove(info);
        }

        public static void DestroyEngine ()
        {
            if (engine == null)
                return;
            Destroy(engine.gameObject);
            Destroy(engine);
            engine = null;
            targets = null;
            // BlinkSpeed is reset along with the engine, so a recreated engine starts from a fresh
            // BlinkSpeed state.
            BlinkSpeed.Initialize();
        }

        private static void CreateEngine ()
        {
            var go = new GameObject("_blink_engine_");
            engine = go.AddComponent<Blink>();
        }

        void Update ()
        {
            // After StopBlink removes the last target, the engine tears itself down on its next
            // frame.
            if (targets == null || targets.Count == 0)
            {
                DestroyEngine();
                return;
            }
            BlinkSpeed.UpdateAll();
            targets.ForEach(bInfo =>
                            {
                                if (bInfo != null)
                                {
                                    diff = bInfo.Max - bInfo.Min;
                                    // v maps the cosine from [-1, 1] to [0, 1]. For example, with
                                    // Min 0.2, Max 1 and a phase of π/2, v is 0.5, so Exec
                                    // receives 0.6.
                                    v = (Mathf.Cos(bInfo.Time) + 1) * 0.5f;
                                    bInfo.Exec(bInfo.Target, (v * diff + bInfo.Min));
                                }
                            });
        }

        void OnDestroy ()
        {

        }
    }
}
