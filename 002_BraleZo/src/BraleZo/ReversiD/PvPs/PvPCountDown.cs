/*
 * Runs a per-turn PvP countdown as a Unity coroutine. It stops when the turn time runs out or when
 * the given command reports HasCommand. It updates the shared RemainTime display every frame and
 * resets it at the end.
 */
using System;
using System.Collections;
using UnityEngine;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Models;

namespace BraleZo.ReversiD.PvPs
{
    public class PvPCountDown
    {
        public PvPCountDown() { }

        public int Lefttime
        {
            get;
            private set;
        }

        public long CountDownEndTime { get; private set; }
        /// <summary>
        /// This method is not an iterator, so the end time, Lefttime and Show are set at call time.
        /// The loop in ResumeCountDown starts only on the first MoveNext.
        /// </summary>
        public IEnumerator CountDown(IPlaceCommand cmd)
        {
            Lefttime = PvPConstants.TURN_TIME;
            var now = DateTime.Now.Ticks;
            CountDownEndTime = now + PvPConstants.TURN_TIME * TimeSpan.TicksPerSecond;
            RemainTime.Instance.Show();
            return ResumeCountDown(cmd);
        }

        private IEnumerator ResumeCountDown(IPlaceCommand cmd)
        {
            var now = DateTime.Now.Ticks;
            while (now <= CountDownEndTime && !cmd.HasCommand)
            {
                long left = CountDownEndTime - now;
                Lefttime = Mathf.RoundToInt(left / TimeSpan.TicksPerSecond);
                now = DateTime.Now.Ticks;
                // Value is the fraction of the turn still left. With a 30-second turn and 15
                // seconds remaining it is 15000 ms / 30000 ms = 0.5. Lefttime divides whole ticks
                // by an integer, so 14.9 seconds left gives 14.
                RemainTime.Instance.Value = (float)left / TimeSpan.TicksPerMillisecond / (1000f * PvPConstants.TURN_TIME);
                yield return null;
            }
            Lefttime = 0;
            RemainTime.Instance.Reset();
            yield break;
        }
    }
}
