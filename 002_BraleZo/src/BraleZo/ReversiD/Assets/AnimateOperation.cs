/*
 * A coroutine yield instruction that moves a float between two endpoints along an animation curve,
 * one step each time Unity polls keepWaiting. The result is exposed through value. The sweep
 * restarts a set number of times, or forever. Settings lets a serialized object supply the curve,
 * the duration and the loop count.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

namespace BraleZo.ReversiD.Assets
{
    /// <summary>
    /// アニメーション用.
    /// </summary>
    public class AnimateOperation : CustomYieldInstruction
    {
        private float m_From;
        private float m_To;
        private AnimationCurve m_Curve;
        private float m_Duration;
        private int m_LoopCount;

        private float m_Accum;
        private int m_Count;

        [System.Serializable]
        public class Settings
        {
            public AnimationCurve curve;
            public float duration;
            public int loopCount; // 0: ループ
        }

        public AnimateOperation(float from, float to, Settings settings) : this(from, to, settings.curve, settings.duration, settings.loopCount)
        {
        }

        public AnimateOperation(float from, float to, AnimationCurve curve, float duration, int loopCount)
        {
            m_From = from;
            m_To = to;
            m_Curve = curve;
            m_Duration = duration;
            m_LoopCount = loopCount;
        }

        public float value { get; private set; }
        public override bool keepWaiting
        {
            get
            {
                // A zero duration pins t at 0. With duration 2 and 1 second accumulated, t is 0.5.
                // Value is computed before time advances, so the first poll yields the curve at 0.
                float t = (m_Duration > 0f) ? (m_Accum / m_Duration) : 0f;
                value = Mathf.LerpUnclamped(m_From, m_To, m_Curve.Evaluate(t));

                // A pass ends only once the accumulator exceeds the duration, so the last t can be
                // slightly above 1. The overshoot is then dropped rather than carried into the
                // next pass.
                if (m_Accum > m_Duration)
                {
                    m_Accum = 0f;
                    ++m_Count;
                }
                else
                {
                    m_Accum += Time.deltaTime;
                }

                return m_LoopCount == 0 || m_Count < m_LoopCount;
            }
        }

        public void Stop()
        {
            // With both fields set to 1, the next poll finds 1 < 1 false and stops waiting.
            m_Count = m_LoopCount = 1;
        }
    }
}
