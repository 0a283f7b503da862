/*
 * Schedules the weekly battle reminder on a configured weekday at a configured clock time, at
 * least a configured number of days ahead. Only the base checks decide.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Notifications
{
    /// <summary>
    /// ローカル通知(週バトル開始契機)
    /// </summary>
    public class WeeklyRemindNotification : LocalNotification<WeeklyRemindNotification>
    {
        protected override string mCachedKey { get { return "_WeeklyRemindNotification_"; } }

        protected override JSONNode mSetting { get { return StaticData.Instance.WeeklyRemindSetting; } }

        protected override DateTime mFireDate
        {
            get
            {
                if (mSetting["days"] == null || mSetting["day_of_week"] == null || mSetting["time"] == null)
                {
                    return DateTime.MinValue;
                }

                var days = (int)mSetting["days"].AsDouble;
                // The weekday is parsed by enum name, so the setting must hold a DayOfWeek name.
                var dayOfWeek = (DayOfWeek)Enum.Parse(typeof(DayOfWeek), mSetting["day_of_week"].Value);
                var time = TimeSpan.Parse(mSetting["time"].Value);

                var today = DateTime.Today;
                // Adding 6 keeps the value non-negative (lowest 0 - 6 + 6 = 0); the next line's %
                // 7 + 1 gives 1 to 7 days ahead, never today.
                var dif = (DayOfWeek)(dayOfWeek - today.DayOfWeek + 6);
                // Example: on Monday with target Tuesday, dif = 7 and the date is tomorrow; with
                // target Monday, dif = 6 and the date is next Monday.
                var next = today.AddDays((int)dif % 7 + 1).Add(time);
                // Whole weeks are added until the gap reaches "days". For example, with "days" 10
                // and the next target 1 day away, the date becomes 8 and then 15 days ahead.
                while ((next - today).Days < days)
                {
                    next = next.AddDays(7);
                }

                return next;
            }
        }
    }
}
