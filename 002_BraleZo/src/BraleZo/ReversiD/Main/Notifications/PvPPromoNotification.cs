/*
 * Schedules the daily battle campaign reminder for tomorrow at a configured clock time. It applies
 * only after first play is completed, and then the base checks decide.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Notifications
{
    /// <summary>
    /// ローカル通知(CP開始訴求)
    /// </summary>
    public class PvPPromoNotification : LocalNotification<PvPPromoNotification>
    {
        protected override string mCachedKey { get { return "_PvPPromoNotification_"; } }

        protected override JSONNode mSetting { get { return StaticData.Instance.PvPPromoRemindSetting; } }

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
                // Example: "time" 12:00 read at any hour today gives 12:00 tomorrow, so the date
                // is always in the future.
                var fireDate = DateTime.Today.AddDays(1.0).Add(new TimeSpan(cnfTime.Hour, cnfTime.Minute, cnfTime.Second));

                return fireDate;
            }
        }

        protected override bool mRequired
        {
            get
            {
                var message = "毎日対戦キャンペーン開始通知すべきか確認...";
                var required = true;
                // Any status other than COMPLETED, including NONE, blocks the reminder before the
                // base check.
                if (Helpers.FirstPlayHelper.Status != Common.FirstPlayStatus.COMPLETED)
                {
                    message += "ファーストプレイが完了していないため通知しない";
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
