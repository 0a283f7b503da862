/*
 * Schedules the idle-player reminder a configured number of hours from now, with only the base
 * checks deciding.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Models;
using SimpleJSON;

namespace BraleZo.ReversiD.Main.Notifications
{
    /// <summary>
    /// ローカル通知(放置ユーザー促進)
    /// </summary>
    public class RemindNotification : LocalNotification<RemindNotification>
    {
        protected override string mCachedKey { get { return "_RemindNotification_"; } }

        protected override JSONNode mSetting { get { return StaticData.Instance.RemindSetting; } }

        protected override DateTime mFireDate
        {
            get
            {
                if (mSetting["hours"] == null)
                {
                    return DateTime.MinValue;
                }

                // Fractional hours are kept; for example, 1.5 fires 90 minutes from now.
                var fireDate = DateTime.Now.AddHours(mSetting["hours"].AsDouble);

                return fireDate;
            }
        }
    }
}
