/*
 * Schedules a reminder at a configured clock time on the local calendar day before the current
 * class match season ends. Callers set SeasonBattleToTime to the season end as Unix time before
 * registering. When the computed date is already past, the base check rejects it.
 */
using System;
using UnityEngine;

using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;

using SimpleJSON;

namespace BraleZo.ReversiD.Main.Notifications
{
    /// <summary>
    /// ローカル通知(クラスマッチシーズン終了前日)
    /// </summary>
    public class ClassMatchSeasonNotification : LocalNotification<ClassMatchSeasonNotification>
    {
        /// <summary>
        /// 現在シーズンの終了時間(Unix Time時)
        /// </summary>
        public double SeasonBattleToTime { get; set; }

        protected override string mCachedKey { get { return "_ClassMatchSeasonNotification_"; } }

        protected override JSONNode mSetting { get { return StaticData.Instance.ClassMatchSeasonRemindSetting; } }

        /// <summary>
        /// 対象時間
        /// </summary>
        /// <value>The fire date.</value>
        protected override DateTime mFireDate
        {
            get
            {
                if (mSetting["time"] == null)
                {
                    return DateTime.MinValue;
                }

                // The end time is converted to local time, so "the day before" follows the
                // device's calendar.
                var utcDate  = DateTimeUtils.FromUnixTime(SeasonBattleToTime);
                var localEndDate = utcDate.ToLocalTime();
                var time = TimeSpan.Parse(mSetting["time"].Value);

                // Example: a season ending at 02:00 local on day D with "time" 20:00 gives 20:00
                // on day D-1.
                var notificationDate = localEndDate.Date.AddDays(-1).Add(time);

                return  notificationDate ;
            }
        }

        protected override bool mRequired
        {
            get
            {
                var message = "クラスマッチシーズン終了を通知すべきか確認...";
                var required = true;
                // Only the base checks apply: setting present, key set, message non-empty and fire
                // date after now.
                if (!base.mRequired)
                {
                    message += "スタティックデータが不正 or 通知日が過去のため通知できない";
                    required = false;
                }

                return required;
            }
        }
    }
}
