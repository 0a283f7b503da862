/*
 * Plays a number of vibration pulses 500 ms apart using one-shot timers. Both the scheduling call
 * and each pulse check the device vibration setting.
 */
using System;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Caches;
using UnityEngine;

namespace BraleZo.ReversiD.Services
{
    public static class VibrateService
    {
        public static void Start(int count)
        {
            //バイブ設定が無効の時は何もしない
            if (!DeviceSetting.EnabledVibration)
            {
                //何故か初回ダイアログ表示時にStart([回数])が呼ばれているのでWarningに変更
                Debug.LogWarning("バイブレーションは無効です。\n");
                return;
            }

			// For example, count 3 schedules pulses at 0, 500 and 1000 ms; a count of zero or less
			// schedules nothing.
			for (int i = 0; i < count; i++)
			{
				AddTimer(500*i, () => { Vibrate(); });
			}
        }

        public static void Vibrate()
        {
            //バイブ設定が無効の時は何もしない
            if (!DeviceSetting.EnabledVibration)
            {
                //何故か初回ダイアログ表示時にStart([回数])が呼ばれているのでWarningに変更
                Debug.LogWarning("バイブレーションは無効です。\n");
                return;
            }

            // Because the setting is checked again here, pulses already scheduled do nothing once
            // vibration is turned off.
            Handheld.Vibrate();
        }

		static void AddTimer(float delay, Action callback, string name = null)
		{
			int id = 0;
			// The timer callback clears its own timer through the id captured from SetTimeout,
			// then runs the action.
			id = Timer.SetTimeout(delay, () =>
			{
                Timer.ClearTimeout(id);
                callback();
			}, name);
		}
    }
}
