/*
 * Converts times to whole seconds since the Unix epoch and to day numbers. The player overload
 * measures the player's Now, and GetUnixTimeStamp uses the machine's UTC clock.
 */
using System;

namespace Common.Models.Data
{
    public static class TimeUtils
    {
        private static readonly DateTime StartEpoch =
            new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static readonly long Period = (long) TimeSpan.FromDays(1).TotalSeconds;

        public static long ToUnixTimeSeconds(this IPlayerData player)
        {
            var span = player.Now.Subtract(StartEpoch);
            // The cast truncates any fraction of a second.
            return (long) span.TotalSeconds;
        }
        
        public static long ToUnixTimeSeconds(DateTime time)
        {
            // DateTime subtraction ignores Kind, so a local time is measured as if it were UTC.
            return (long)time.Subtract(StartEpoch).TotalSeconds;
        }

        public static long ToDay(DateTime time)
        {
            // 90000 seconds gives day 1, since one day is 86400 seconds.
            return ToUnixTimeSeconds(time) / Period;
        }
        
        public static int GetUnixTimeStamp()
        {
            var span = DateTime.UtcNow.Subtract(StartEpoch);
            return (int) span.TotalSeconds;
        }
    }
}
