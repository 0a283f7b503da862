/*
 * Gives the current time counted from the Unix epoch in UTC, either in whole seconds or in
 * milliseconds.
 */
using System;
namespace Ixdalor.Core.Base.Util
{
    public class DateUtil
    {
        public DateUtil ()
        {
        }

        /// <summary>
        /// Gets the unix epoc.
        /// </summary>
        /// <returns>The unix epoc will millisecond timestamp.</returns>
        public static long GetUnixEpoc()
        {
            var ts = DateTime.UtcNow - new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );
            // GetUnixEpoc returns whole seconds: elapsed milliseconds are truncated and divided by
            // 1000, so 1500 ms gives 1.
            var mTimestamp = (long)ts.TotalMilliseconds;
            return mTimestamp / 1000;
        }

        public static long GetCurrentMilliseconds()
        {
            // The same elapsed time, kept in milliseconds.
            return (long)( DateTime.UtcNow - new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ) ).TotalMilliseconds;
        }
    }
}
