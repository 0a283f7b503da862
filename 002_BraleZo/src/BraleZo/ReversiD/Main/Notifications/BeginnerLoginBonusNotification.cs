/*
 * Schedules the reminder about unclaimed beginner login bonus rewards. It fires at a configured
 * clock time, on the first occurrence at or after a configured number of hours from now. Callers
 * must set Required to true before registering; the base class then checks the setting, the fire
 * date and the message.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Notifications
{
    /// <summary>
    /// ローカル通知(初心者ログボ訴求)
    /// </summary>
    public class BeginnerLoginBonusNotification : LocalNotification<BeginnerLoginBonusNotification>
    {
        /// <summary>
        /// 未取得報酬有無
        /// </summary>
        public bool Required = false;

        /// <summary>
        /// PlayerPrefs key for the registration record; the base class appends "Count" to it for
        /// the fired count.
        /// </summary>
        protected override string mCachedKey { get { return "_BeginnerLoginBonusNotification_"; } }

        protected override JSONNode mSetting { get { return StaticData.Instance.BeginnerLoginBonusRemindSetting; } }

        protected override DateTime mFireDate
        {
            get
            {
                // Returning MinValue makes the base check "fire date after now" fail, so nothing
                // is scheduled.
                if (mSetting["hours"] == null || mSetting["time"] == null)
                {
                    return DateTime.MinValue;
                }

                // Example: at 22:00 with "hours" 12, date is 10:00 the next day.
                var date = DateTime.Now.AddHours(mSetting["hours"].AsDouble);
                var time = DateTime.Parse(mSetting["time"].Value);

                // Keeps the date part of the shifted time and puts the configured clock time on
                // it; with "time" 09:00 this gives 09:00 on that next day.
                var notificationTime = new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second);
                // 09:00 is earlier than 10:00, so it moves to 09:00 on the following day; the
                // result is never before now plus the configured hours.
                if (notificationTime < date)
                {
                    notificationTime = notificationTime.AddDays(1);
                }

                return notificationTime;
            }
        }

        protected override bool mRequired
        {
            get
            {
                var message = "初心者ログボ訴求通知すべきか確認...";
                var required = true;
                // Required is checked first, so the base checks run only when there is something
                // to claim.
                if (!Required)
                {
                    message += "未受取報酬がないため通知しない";
                    required = false;
                }
                else if (!base.mRequired)
                {
                    message += "スタティックデータが不正なため通知できない";
                    required = false;
                }
                return required;
            }
        }
    }
}
