/*
 * A yield instruction that invokes an action every interval seconds of accumulated frame time. It
 * stops waiting once the total time passes the duration. Time advances only when keepWaiting is
 * polled.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

namespace BraleZo.ReversiD.Assets
{
    /// <summary>
    /// タイマー用.
    /// </summary>
    public class TimerOperation : CustomYieldInstruction
    {
        private float m_Duration;
        private float m_Interval;
        private UnityAction m_Action;

        private float m_Accum;
        private float m_TotalAccum;

        [System.Serializable]
        public class Settings
        {
            public float duration;
            public float interval;
        }

        public TimerOperation(Settings settings, UnityAction action) : this(settings.duration, settings.interval, action)
        {
        }

        public TimerOperation(float duration, float interval, UnityAction action)
        {
            m_Duration = duration;
            m_Interval = interval;
            m_Action = action;
        }

        public override bool keepWaiting 
        {
            get
            {
                // The frame that fires resets the accumulator without adding deltaTime, so each
                // period spans the interval plus one frame. An interval of 0 fires on every other
                // poll.
                if (m_Accum >= m_Interval)
                {
                    m_Accum = 0f;
                    m_Action.Invoke();
                }
                else
                {
                    m_Accum += Time.deltaTime;
                }

                m_TotalAccum += Time.deltaTime;
                // The comparison is inclusive, so with a duration of 0 the first poll still
                // returns true if deltaTime is 0.
                return m_TotalAccum <= m_Duration;
            }
        }
    }
}
