/*
 * Static time helpers for Unix timestamps in seconds and for minute:second text.
 */
using System;

namespace Utils
{
    public static class TimeUtil
    {
        public static int GetCurrentUnixTimeStamp()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// With seconds=125 this gives 02:05; minutes are not capped, so 6000 gives 100:00.
        /// </summary>
        public static string TimeFormatInMinSec(int seconds)
        {
            return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
        }

        // t1 falls on a later calendar day (local time) than t2
        public static bool IsLater(int t1, int t2)
        {
            DateTime day1 = DateTimeOffset.FromUnixTimeSeconds(t1).LocalDateTime.Date;
            DateTime day2 = DateTimeOffset.FromUnixTimeSeconds(t2).LocalDateTime.Date;
            return day1 > day2;
        }
    }
}
