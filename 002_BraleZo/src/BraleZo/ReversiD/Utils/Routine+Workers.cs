/*
 * Provides two leaf routines. WaitRoutine finishes once a real-time deadline passes; the deadline
 * is set on the first MoveNext, so the wait starts when the routine is first stepped, not when it
 * is built. TweenRoutine plays its tween on the first step and keeps running while the tween plays
 * and Stop has not been called. Stop on either ends it at the next step.
 */
using UnityEngine;

namespace BraleZo.ReversiD.Utils
{
    // Wait

    public class WaitRoutine : Routine
    {
        float delay;
        float? time;

        internal WaitRoutine(float delay)
        {
            this.delay = delay;
        }

        public override bool MoveNext()
        {
            if (time == null) {
                // realtimeSinceStartup ignores Time.timeScale, so the wait runs even while the
                // game is paused.
                time = Time.realtimeSinceStartup + delay;
            }

            if (!string.IsNullOrEmpty(DebugID))
            {
                Debug.Log("\tMoveNext[" + DebugID + "]:" + _isPlaying);
            }

            return (time != null) && (Time.realtimeSinceStartup < time);
        }

        public override object Current
        {
            get { return null; }
        }

        public override void Reset()
        {
        }

        public override void Stop()
        {
            base.Stop();
            // Setting the deadline to 0 makes the next MoveNext return false; this is how Stop
            // ends the wait, because MoveNext here does not check _isPlaying.
            time = 0;
        }
    }

    public class TweenRoutine : Routine
    {
        readonly Tween tween;
        bool isStartTween;

        internal TweenRoutine(Tween tween)
        {
            this.tween = tween;
        }

        public override bool MoveNext()
        {
            if (!string.IsNullOrEmpty(DebugID))
            {
                Debug.Log("\tMoveNext[" + DebugID + "]:" + _isPlaying);
            }

            if (isStartTween == false)
            {
                isStartTween = true;
                tween.Play();
            }

            // The routine ends when the tween finishes or when Stop has cleared _isPlaying.
            return tween.IsPlaying && _isPlaying;
        }

        public override object Current
        {
            get { return null; }
        }

        public override void Reset()
        {
        }

        public override void Stop()
        {
            if (!string.IsNullOrEmpty(DebugID))
            {
                Debug.Log("Stop:" + DebugID);
            }

            base.Stop();
            tween.Stop();
        }
    }
}
