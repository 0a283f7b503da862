/*
 * Decides whether news must be shown by comparing the last news check time with two trigger times.
 * One is today's regular time, built from StaticData hours and minutes; the other is a one-off
 * special time. Check evaluates this, unsets the NEWS_UPDATE entry in APICacheTable when news is
 * due, and reports the result to the callback synchronously. SaveDisplayUnixTime then records the
 * current server time, so a trigger already passed stops counting.
 */
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.Utils;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class NewsCheckHelper
    {
        public static void Check(Action<bool> resultCallback)
        {
            var hasUpdate = ReqiuredNews;

            if (hasUpdate)
            {
                APICacheTable.Unset("NEWS_UPDATE");
            }

            resultCallback.Invoke(hasUpdate);
        }

        public static void SaveDisplayUnixTime()
        {
            UserPrefs.NewsCheckedTime = CurrentUnixTime;
        }

        // 要アップデート条件
        private static bool ReqiuredNews
        {
            get
            {
                return RequiredRegularNews || RequiredSpecialNews;
            }
        }

        private static bool RequiredRegularNews
        {
            get
            {
                // News is due only when the scheduled time lies strictly between the last check
                // and now. For example, last check 11:00, schedule 12:00 and now 12:05 is due;
                // after saving at 12:05 it is not due again until the next day's schedule passes.
                var afterCachedDisplayTime = CachedDisplayUnixTime < TodayRegularNewsUnixTime;
                var beforeCurrentTime = TodayRegularNewsUnixTime < CurrentUnixTime;

                return afterCachedDisplayTime && beforeCurrentTime;
            }
        }

        private static bool RequiredSpecialNews
        {
            get
            {
                // The same window test applies to the single special time, which keeps firing
                // until a check is saved after it.
                var afterCachedDisplayTime = CachedDisplayUnixTime < SpecialNewsUnixTime;
                var beforeCurrentTime = SpecialNewsUnixTime < CurrentUnixTime;

                return afterCachedDisplayTime && beforeCurrentTime;
            }
        }

        private static double CurrentUnixTime
        {
            get { return APIClock.Instance.Now; }
        }

        // UtcTime
        private static double CachedDisplayUnixTime
        {
            get { return UserPrefs.NewsCheckedTime; }
        }

        // 定期ニュース 本日表示 設定時刻 UtcTime
        private static double TodayRegularNewsUnixTime
        {
            get
            {
                // A negative hour setting disables regular news, since 0 cannot exceed a saved
                // check time of zero or later.
                if (RegularNewsHours < 0)
                {
                    return 0;
                }

                DateTime nowJst = DateTimeUtils.FromUnixTime(CurrentUnixTime);
                // Shifting by 9 hours picks the calendar day in UTC+9, and the target is that
                // day's midnight plus the configured hours and minutes. For example, 23:00 UTC
                // becomes 08:00 of the next day, so with 12:30 configured the target is 12:30 on
                // that next day before ToUtcUnixTime converts it.
                nowJst = nowJst.AddHours(9);

                DateTime today = new DateTime(nowJst.Year, nowJst.Month, nowJst.Day);
                today = today.AddHours(RegularNewsHours);
                today = today.AddMinutes(RegularNewsMinutes);

                return DateTimeUtils.ToUtcUnixTime(today);
            }
        }

        // 臨時ニュース 表示 設定時刻 UtcTime
        private static double SpecialNewsUnixTime
        {
            get { return StaticData.Instance.NewsSpecialShowUnixTime; }
        }

        private static int RegularNewsHours
        {
            get { return StaticData.Instance.NewsRegularShowTimeHours; }
        }

        private static int RegularNewsMinutes
        {
            get { return StaticData.Instance.NewsRegularShowTimeMinutes; }
        }

        private static string Format(double unixTime)
        {
            return DateTimeUtils.Format24LongFromUnixTime(unixTime, true);
        }

        /// <summary>
        /// Logs the previous check, regular, special and current times, each as a raw value and
        /// formatted.
        /// </summary>
        private static void Dump()
        {
            Debug.Log(" < (前回) " + CachedDisplayUnixTime + ", " + Format(CachedDisplayUnixTime) +
                      "\n < (定時) " + TodayRegularNewsUnixTime + ", " + Format(TodayRegularNewsUnixTime) +
                      "\n < (臨時) " + SpecialNewsUnixTime + ", " + Format(SpecialNewsUnixTime) +
                      "\n < (現在) " + CurrentUnixTime + ", " + Format(CurrentUnixTime));
        }
    }
}
