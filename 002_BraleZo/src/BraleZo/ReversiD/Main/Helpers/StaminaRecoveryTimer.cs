/*
 * Counts stamina recovered over time by checking the API clock on every tick and reporting through
 * the callback how many points came due. The tick handler is registered only when the recovery
 * speed is positive. NextRecoveryTime is in milliseconds and moves forward by one step for each
 * point reported.
 */
using System;

namespace BraleZo.ReversiD.Main.Helpers
{
    public class StaminaRecoveryTimer
    {
        const string ALERT_BODY = "体力が全快しました!";
        int mMaxStamina;
        double mFirstRecoveryTime;
        int mRecoverySpeedSeconds;
        public double NextRecoveryTime { get; private set; }
        Action<int> mRecoveryCallback;

        public StaminaRecoveryTimer (int maxStamina, double firstRecoveryTime, int recoverySpeedSeconds, Action<int> recoveryCallback)
        {
            mMaxStamina = maxStamina;
            mFirstRecoveryTime = firstRecoveryTime;
            mRecoverySpeedSeconds = recoverySpeedSeconds;
            mRecoveryCallback = recoveryCallback;

            if (mRecoverySpeedSeconds > 0) {
                NextRecoveryTime = mFirstRecoveryTime;
                APIClock.Instance.TickEvent += OnTickTack;
            }
        }

        public void Destroy ()
        {
            // Removing a handler that was never added leaves the event unchanged, so Destroy also
            // works when the speed was zero.
            APIClock.Instance.TickEvent -= OnTickTack;
            mRecoverySpeedSeconds = 0;
            mFirstRecoveryTime = 0;
            mRecoveryCallback = null;
        }

        void OnTickTack (object sener, APIClockEventArgs args)
        {
            int recoveryStamina = 0;

            // Each due step adds one point and advances the next time by speed times 1000 ms,
            // capped at the max stamina per tick. For example, with next at 1,000,000, a speed of
            // 300 and now at 1,650,000, three points come due and next becomes 1,900,000.
            while (APIClock.Instance.Now >= NextRecoveryTime && mMaxStamina > recoveryStamina) {
                recoveryStamina++;
                NextRecoveryTime += mRecoverySpeedSeconds * 1000;
            }

            if (recoveryStamina > 0 && mRecoveryCallback != null) {
                mRecoveryCallback(recoveryStamina);
            }
        }
    }
}
