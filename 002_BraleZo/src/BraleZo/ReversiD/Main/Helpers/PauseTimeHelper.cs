/*
 * Records a real-time timestamp at pause and reports whether more than a given number of seconds
 * have passed since then, using realtimeSinceStartup, which Time.timeScale does not affect.
 */
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    // NOTE: 時間ベースのアニメーションで一時停止が入るのを考慮してみた対応
    public static class PauseTimeHelper
    {
        private static float mPausedTime = 0.0f;

        public static float PausedTime
        {
            get { return mPausedTime; }
        }

        static PauseTimeHelper()
        {
        }

        public static void SaveTime()
        {
            mPausedTime = Time.realtimeSinceStartup;
        }

        public static bool Via(float seconds)
        {
            // Before any SaveTime the stored time is 0, so elapsed counts from startup. With a
            // save at 10.0 and now at 12.5, Via(2) is true and Via(3) is false.
            float elapsed = Time.realtimeSinceStartup - PausedTime;
            return elapsed > seconds;
        }
    }
}
