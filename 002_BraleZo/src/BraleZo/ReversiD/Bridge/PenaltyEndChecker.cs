using BraleZo.ReversiD.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Bridge
{
    internal static class PenaltyEndChecker
    {
        private static Routine2 checking;
        private static double endTime;

        public static void Start(double penaltyEndTime, Action callback)
        {
            endTime = penaltyEndTime;
            Debug.Log(string.Format("[PvP] ペナルティ終了時間を監視開始 現在時刻:{0} ペナルティ終了時間:{1}", DateTimeUtils.FromUnixTime(APIClock.Instance.Now), DateTimeUtils.FromUnixTime(endTime)));
            if (checking != null)
            {
                //Routine.Stopで止まらないのでRoutine2のStopを使う
                checking.Stop();
            }
            checking = Routine2.FromEnumerator(Check(callback));
            UnityUtils.StartCoroutine(checking);
        }
        private static IEnumerator Check(Action callback)
        {
            double now = APIClock.Instance.Now;
            // The loop compares against the API clock, in milliseconds, and checks once per frame;
            // the callback fires on the first frame where that clock reaches endTime.
            while (now < endTime)
            {
                now = APIClock.Instance.Now;
                yield return null;
            }
            callback();
        }
    }
}
