/*
 * Drives all ten local reminder kinds together. RegisterIfRequiredAll lets each kind decide and
 * schedule itself. UnregisterAll cancels each kind's record, reports the push id of the ones that
 * already fired when a session is valid, and finally cancels every remaining Android local
 * notification.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Notifications
{
    /// <summary>
    /// ローカル通知ヘルパークラス
    /// </summary>
    public static class LocalNotificationHelper
    {
        /// <summary>
        /// Field initializer that takes each kind's singleton instance; the order here is the order
        /// of registration and unregistration.
        /// </summary>
        private static ILocalNotification[] mNotifications = new ILocalNotification[] {
            LocalNotification<RemindNotification>.Instance,
            LocalNotification<FirstPlayNotification>.Instance,
            LocalNotification<PvPPromoNotification>.Instance,
            LocalNotification<MissionRewardNotification>.Instance,
            LocalNotification<MissionBeginnerNotification>.Instance,
            LocalNotification<BeginnerLoginBonusNotification>.Instance,
            LocalNotification<WeeklyRemindNotification>.Instance,
            LocalNotification<GiftExpiredNotification>.Instance,
            LocalNotification<ClassMatchStockMaxNotification>.Instance,
            LocalNotification<ClassMatchSeasonNotification>.Instance,
        };

        public static void Init()
        {
        }

        public static void RegisterIfRequiredAll()
        {
            foreach (var notification in mNotifications)
            {
                notification.RegisterIfRequired();
            }
        }

        public static void UnregisterAll()
        {
            // Session validity is read once, before the loop.
            var isValidSession = UserManager.Instance.HaveValidSession;

            foreach (var notification in mNotifications)
            {
                // Unregister runs whether or not a session exists, so records and fired counts
                // update even without reporting.
                var fired = notification.Unregister();
                if (isValidSession)
                {
                    // Only reminders that fired and have a push id are reported to the server as
                    // read.
                    if (fired && !String.IsNullOrEmpty(notification.pushId))
                    {
                        var readAPI = new ReadPushNotificationAPI(UserManager.Instance.Session);
                        readAPI.Send(notification.pushId);
                    }
                }
            }

            // Runs after the per-kind cancels and clears any scheduled notification the per-kind
            // records did not cover.
            SA_Singleton<AndroidNotificationManager>.instance.CancelAllLocalNotifications();
        }
    }
}
