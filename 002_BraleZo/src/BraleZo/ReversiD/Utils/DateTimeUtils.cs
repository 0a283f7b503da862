namespace BraleZo.ReversiD.Utils
{
    using System;

    /// <summary>
    /// DateTimeUtils
    /// </summary>
    public class DateTimeUtils
    {
        #region Constant-Memder

        /// <summary>
        /// 日付 format
        /// </summary>
        public const string FORMAT_DAY = "yyyy/MM/dd";

        /// <summary>
        /// 日付 format
        /// </summary>
        public const string FORMAT_MM_DD_HH_MM_SS = "MM/dd HH:mm:ss";

        /// <summary>
        /// 24時表記(YYYY/MM/DD HH:mm)
        /// </summary>
        public const string FORMAT_24_TIMES_SHORT = "yyyy/MM/dd HH:mm";

        /// <summary>
        /// 24時表記(YYYY/MM/DD HH:mm:ss)
        /// </summary>
        public const string FORMAT_24_TIMES_LONG = "yyyy/MM/dd HH:mm:ss";

        /// <summary>
        /// Linux epoch time
        /// </summary>
        public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// DateTime with 0 ticks, returned by FromUnixTime when the conversion overflows.
        /// </summary>
        public static readonly DateTime INVALID_DATETIME = new DateTime(0);

        #endregion

        /// <summary>
        /// Return 13 digits unix time
        /// </summary>
        /// <returns>The unix time.</returns>
        /// <param name="dateTime">Date time.</param>
        public static double ToUtcUnixTime(DateTime dateTime)
        {
            dateTime = dateTime.ToUniversalTime();
            // Milliseconds since the epoch. For example, 1970-01-01T00:00:01Z gives 1000.
            return (dateTime.Subtract(UnixEpoch).TotalSeconds) * 1000f;
        }

        /// <summary>
        /// Convert datetime string to 13 digits timestamp
        /// </summary>
        /// <returns>The unix time from UTC string.</returns>
        /// <param name="date">Date.</param>
        /// <param name="offset">Offset.</param>
        public static double ToUtcUnixTimeFromString(string date, string offset = "+09:00")
        {
            if (date == null)
            {
                return 0;
            }
            try
            {
                // The offset is appended as text, so date must not carry its own zone. "2020/01/01
                // 00:00" with the default becomes JST midnight.
                DateTime date_time = System.DateTime.Parse(date + offset);
                return ToUtcUnixTime(date_time);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning(e);
            }
            // Null input or a parse failure yields 0, the epoch itself, and callers cannot tell it
            // apart from a real time.
            return 0;
        }

        /// <summary>
        /// Froms the unix time.
        /// </summary>
        /// <returns>The unix time.</returns>
        /// <param name="milliSeconds">Milli seconds.</param>
        public static DateTime FromUnixTime(double milliSeconds)
        {
            try
            {
                return DateTimeUtils.UnixEpoch.AddSeconds(milliSeconds / 1000);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning(e);
                return DateTimeUtils.INVALID_DATETIME;
            }
        }

        /// <summary>
        /// Return Japannese DateTime from epock time
        /// </summary>
        /// <returns>The to japaneese date time.</returns>
        /// <param name="unixtime">Unixtime.</param>
        public static DateTime ToJapaneaseDateTime(double unixtime)
        {
            // Adds a fixed +9 hours to the UTC value, so the result carries Kind Utc even though
            // it holds Japan wall-clock time.
            return FromUnixTime(unixtime).AddHours(9);
        }

        public static string FormatFromUnixTime(double milliSeconds, bool toLocal = true, string format = DateTimeUtils.FORMAT_DAY)
        {
            DateTime dateTime = FromUnixTime(milliSeconds);
            if (toLocal)
            {
                dateTime = dateTime.ToLocalTime();
            }

            return dateTime.ToString(format);
        }

        public static string Format24LongFromUnixTime(double milliSeconds, bool toLocal = true)
        {
            return FormatFromUnixTime(milliSeconds, toLocal, DateTimeUtils.FORMAT_24_TIMES_LONG);
        }

        /// <summary>
        /// Format24s the from unix time.
        /// </summary>
        /// <returns>The from unix time.</returns>
        /// <param name="milliSeconds">Milli seconds.</param>
        /// <param name="toLocal">If set to <c>true</c> to local.</param>
        public static string Format24ShortFromUnixTime(double milliSeconds, bool toLocal = true)
        {
            return FormatFromUnixTime(milliSeconds, toLocal, DateTimeUtils.FORMAT_24_TIMES_SHORT);
        }

        /// <summary>
        /// Check if in duration.
        /// </summary>
        /// <returns><c>true</c>, if duration was ised, <c>false</c> otherwise.</returns>
        /// <param name="now">Now.</param>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        public static bool IsDuration(double now, double from, double to)
        {
            bool isSinceOpen = now >= from;
            // A negative to means there is no end. from is inclusive and to is exclusive.
            bool isUntilClosed = (to < 0) || (now < to);
            bool isDuration = (isSinceOpen) ? isUntilClosed : false;
            return isDuration;
        }

        public static bool IsDuration(double now, string from, string to)
        {
            if (from == null || to == null)
            {
                return false;
            }

            // Unparsable strings become 0, so a bad from makes the window open since the epoch.
            double start = DateTimeUtils.ToUtcUnixTimeFromString(from);
            double end = DateTimeUtils.ToUtcUnixTimeFromString(to);
            return IsDuration(now, start, end);
        }

        /// <summary>
        /// Check if dates are equal in local timezone.
        /// </summary>
        /// <returns><c>true</c>, if equal local date was ised, <c>false</c> otherwise.</returns>
        /// <param name="milliSeconds_1">Milli seconds 1.</param>
        /// <param name="milliSeconds_2">Milli seconds 2.</param>
        public static bool IsSameLocalDate(double milliSeconds_1, double milliSeconds_2)
        {
            DateTime start = DateTimeUtils.FromUnixTime(milliSeconds_1);
            DateTime local_start = start.ToLocalTime();
            DateTime finish = DateTimeUtils.FromUnixTime(milliSeconds_2);
            DateTime local_finish = finish.ToLocalTime();

            // The sentinel is compared after ToLocalTime, so the check only matches if the local
            // conversion leaves the 0-tick value unchanged.
            if (local_start == DateTimeUtils.INVALID_DATETIME || local_finish == DateTimeUtils.INVALID_DATETIME)
            {
                return false;
            }

            return local_start.ToShortDateString() == local_finish.ToShortDateString();
        }

        /// <summary>
        /// Gets the via days by japan.
        /// </summary>
        /// <returns>The via days by japan.</returns>
        /// <param name="from">From.</param>
        /// <param name="current">Current.</param>
        public static int GetViaDaysByJapan(double from, double current)
        {
            // Only from is truncated to midnight. For example, from 23:00 and current 00:30 the
            // next day in JST gives 1 day.
            TimeSpan timespan = DateTimeUtils.ToJapaneaseDateTime(current) - DateTimeUtils.ToJapaneaseDateTime(from).Date;
            return timespan.Days;
        }

        /// <summary>
        /// Gets the end text by time.
        /// </summary>
        /// <returns>The text by time.</returns>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        /// <param name="isDetail">If set to <c>true</c> display information up to seconds.</param>
        public static string RestTime(double from, double to, bool isDetail = false)
        {

            // A negative to means no deadline, so the result is empty text.
            if (to < 0)
            {
                return string.Empty;
            }

            double tmp = to - from;

            if (tmp <= 0)
            {
                return "終了";
            }

            TimeSpan timeSpan;

            try
            {
                timeSpan = TimeSpan.FromMilliseconds(tmp);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e);
                return "エラー";
            }

            int days = timeSpan.Days;
            int hours = timeSpan.Hours;
            int minutes = timeSpan.Minutes;
            int seconds = timeSpan.Seconds;

            string text = null;

            if (days >= 1)
            {
                // Any span of 24 hours or more is shown only as days, even when isDetail is set.
                return "あと" + days + "日以上";
            }
            if (days == 0 && hours > 0)
            {
                text = "あと" + hours + "時間";
                if (isDetail)
                {
                    text += minutes + "分" + seconds + "秒";
                }

                return text;
            }
            if (days == 0 && hours == 0 && minutes > 0)
            {
                text = "あと" + minutes + "分";
                if (isDetail)
                {
                    text += seconds + "秒";
                }

                return text;
            }
            // Under one minute, the text is "終了間近" unless isDetail is set.
            if (isDetail)
            {
                text = "あと" + seconds + "秒";
            }
            else
            {
                text = "終了間近";
            }

            return text;
        }

        /// <summary>
        /// Returns the interval as "HH:mm:ss", or "mm:ss" under one hour; null if the interval is not positive
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public static string Span(double from, double to)
        {
            double SpanMilliSeconds = (to - from);
            if (SpanMilliSeconds <= 0)
            {
                return null;
            }

            TimeSpan sTs = TimeSpan.FromMilliseconds(SpanMilliSeconds);

            // TotalHours is used so that spans over a day keep counting hours. For example, 26
            // hours shows as 26:00:00.
            int Hours = (int)sTs.TotalHours;
            int Minutes = sTs.Minutes;
            int Seconds = sTs.Seconds;

            string BaseTime = null;
            if (Hours > 0)
            {
                BaseTime = string.Format("{0,0:D2}:{1,0:D2}:{2,0:D2}", Hours, Minutes, Seconds);
            }
            else
            {
                // Under an hour, whole minutes are shown, so 59m59s becomes 59:59.
                Minutes = (int)sTs.TotalMinutes;
                Seconds = sTs.Seconds;
                BaseTime = string.Format("{0,0:D2}:{1,0:D2}", Minutes, Seconds);
            }

            return BaseTime;
        }

        /// <summary>
        /// Vias the time.
        /// </summary>
        /// <returns>The time.</returns>
        /// <param name="now">Now.</param>
        /// <param name="from">From.</param>
        public static string ViaTime(double now, double from)
        {
            // 経過
            double MilliTime_via = (now - from);
            if (MilliTime_via <= 0)
            {
                return string.Empty;
            }

            // 日単位
            double day = System.Math.Round(MilliTime_via / 86400000);
            if (day > 1)
            {
                return string.Empty + day + "日前";
            }

            // 時間単位
            double hour = MilliTime_via / 3600000;
            if (hour > 1)
            {
                return string.Empty + System.Math.Round(hour) + "時間前";
            }

            // 分単位
            double min = System.Math.Round(MilliTime_via / 60000);

            // Rounding 59.5 minutes or more gives 60, which would otherwise read as 60分前.
            if (min == 60)
            {
                return "1時間前";
            }

            return string.Empty + (min > 0 ? min + "分前" : "直前");
        }

        /// <summary>
        /// 期間テキスト の作成
        /// </summary>
        /// <returns>The duration text.</returns>
        /// <param name="toTime">To Epoch Time.</param>
        /// <param name="title">Title.</param>
        public static string CreateDurationText(double toTime, string title = "開催期間")
        {
            // A negative toTime means there is no end.
            if (toTime < 0)
            {
                return title + ":なし";
            }

            // One second is subtracted so an exclusive end shows as the last included second. For
            // example, an end of 00:00:00 displays 23:59:59 of the previous day.
            string text = Format24LongFromUnixTime(toTime - 1000);

            if (string.IsNullOrEmpty(title))
            {
                return text + "まで";
            }
            return title + ":" + text + "まで";
        }

    }
}
