/*
 * Schedules the reminder to finish the first-play flow, at a configured clock time at least 24
 * hours ahead. It is skipped when first-play status is NONE or COMPLETED. Otherwise the base
 * checks on setting, date and message decide.
 */
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Notifications
{
    /// <summary>
    /// ローカル通知(FP完了促進)
    /// </summary>
    public class FirstPlayNotification : LocalNotification<FirstPlayNotification>
    {
        protected override string mCachedKey { get { return "_FirstPlayNotification_"; } }

        protected override JSONNode mSetting { get { return StaticData.Instance.FirstPlayRemindSetting; } }

        protected override DateTime mFireDate
        {
            get
            {
                if (mSetting["time"] == null)
                {
                    return DateTime.MinValue;
                }

                // Only the hour, minute and second of the parsed "time" are used; its date part is
                // discarded.
                var cnfDate = DateTime.Parse(mSetting["time"].Value);

                var cnfTime = new TimeSpan(cnfDate.Hour, cnfDate.Minute, cnfDate.Second);
                // Starts from tomorrow at the configured time.
                var fireDate = DateTime.Today.AddDays(1.0).Add(cnfTime);

                var day = new TimeSpan(24, 0, 0);
                var timeSpan = fireDate - DateTime.Now;
                // Example: at 10:00 with "time" 12:00, tomorrow 12:00 is 26 hours away and is
                // kept; at 15:00 it is 21 hours away, so it becomes 12:00 the day after tomorrow.
                if (timeSpan < day)
                {
                    fireDate = fireDate.Add(day);
                }

                return fireDate;
            }
        }

        protected override bool mRequired
        {
            get
            {
                var message = "ファーストプレイ完了促進通知すべきか確認...";
                var required = true;
                // The status checks come before the base check, so an unknown or finished first
                // play is never scheduled.
                if (Helpers.FirstPlayHelper.Status == Common.FirstPlayStatus.NONE)
                {
                    message += "ファーストプレイ進捗が確認できないため通知しない";
                    required = false;
                }
                else if (Helpers.FirstPlayHelper.Status == FirstPlayStatus.COMPLETED)
                {
                    message += "ファーストプレイを完了しているため通知しない";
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
