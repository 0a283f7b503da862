/*
 * Schedules a reminder at a configured clock time on the local calendar day before the nearest
 * gift expiry. Callers set ClosestExpireTime to that expiry as Unix time before registering. A
 * result already in the past is rejected by the base check.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Notifications
{
    public class GiftExpiredNotification : LocalNotification<GiftExpiredNotification>
    {
        /// <summary>
        /// 最も近い有効期限
        /// </summary>
        public double ClosestExpireTime { get; set; }

        protected override string mCachedKey { get { return "_GiftExpiredNotification_"; } }

        protected override JSONNode mSetting { get { return StaticData.Instance.GiftExpiredRemindSetting; } }

        protected override DateTime mFireDate
        {
            get
            {
                if (mSetting["time"] == null)
                {
                    return DateTime.MinValue;
                }

                // The expiry is converted to local time so the previous day follows the device's
                // calendar.
                var utcDate  = DateTimeUtils.FromUnixTime(ClosestExpireTime);
                var localEndDate = utcDate.ToLocalTime();
                var time = TimeSpan.Parse(mSetting["time"].Value);

                // Example: an expiry at 09:30 local on day D with "time" 18:00 gives 18:00 on day
                // D-1, even if the expiry is only hours away.
                var notificationDate = localEndDate.Date.AddDays(-1).Add(time);

                return  notificationDate ;
            }
        }

        protected override bool mRequired
        {
            get
            {
                var message = "ギフトボックス未受取を通知すべきか確認...";
                var required = true;
                // No gift-specific condition exists; only the base checks decide.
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
