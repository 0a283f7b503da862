/*
 * Schedules the unclaimed mission reward reminder for today at a configured clock time. It applies
 * only when callers set Required to true. If that time has already passed today, the base check
 * drops it.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Notifications
{
    /// <summary>
    /// ローカル通知(ミッション未取得報酬)
    /// </summary>
    public class MissionRewardNotification : LocalNotification<MissionRewardNotification>
    {
        /// <summary>
        /// 未取得報酬有無
        /// </summary>
        public bool Required = false;

        protected override string mCachedKey { get { return "_MissionRewardNotification_"; } }

        protected override SimpleJSON.JSONNode mSetting { get { return StaticData.Instance.MissionRewardRemindSetting; } }

        protected override DateTime mFireDate
        {
            get
            {
                if (mSetting["time"] == null)
                {
                    return DateTime.MinValue;
                }

                // Only the hour, minute and second of the parsed value are used.
                var cnfTime = DateTime.Parse(mSetting["time"].Value);
                // Always today's date, with no roll-over to tomorrow.
                var date = DateTime.Today.Add(new TimeSpan(cnfTime.Hour, cnfTime.Minute, cnfTime.Second));

                return date;
            }
        }

        protected override bool mRequired
        {
            get
            {
                var message = "ミッション未受取報酬を通知すべきか確認...";
                var required = true;
                // Required is checked before the base check.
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
