/*
 * Schedules the beginner mission reminder a configured number of days ahead at a configured clock
 * time. Callers set Required to true when it applies; the base class then checks the setting, date
 * and message.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Notifications
{
    /// <summary>
    /// ローカル通知(初心者ミッション訴求)
    /// </summary>
    public class MissionBeginnerNotification : LocalNotification<MissionBeginnerNotification>
    {
        /// <summary>
        /// 未取得報酬有無
        /// </summary>
        public bool Required = false;

        protected override string mCachedKey { get { return "_MissionBeginnerNotification_"; } }

        protected override JSONNode mSetting { get { return StaticData.Instance.MissionBeginnerRemindSetting; } }

        protected override DateTime mFireDate
        {
            get
            {
                if (mSetting["days"] == null || mSetting["time"] == null)
                {
                    return DateTime.MinValue;
                }

                // "days" is truncated to a whole number.
                var days = (int)mSetting["days"].AsDouble;
                var time = TimeSpan.Parse(mSetting["time"].Value);

                // Example: "days" 3 and "time" 20:00 give 20:00 three days from today; "days" 0
                // with a time already passed is rejected by the base check.
                var datetime =  DateTime.Today.AddDays(days).Add(time);

                return datetime;
            }
        }

        protected override bool mRequired
        {
            get
            {
                var message = "初心者ミッション訴求を通知すべきか確認...";
                var required = true;
                // Required is checked before the base check.
                if (!Required)
                {
                    message += "ミッション画面を一度も表示していない or 初心者ミッションが完了しているため通知しない";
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
