/*
 * Converts a DateTime to milliseconds since the Unix epoch.
 */
using System;

public static class DateTimeExtensions
{
    static DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long ToUnix(this DateTime datetime)
    {
        // This is milliseconds, not seconds. Subtract ignores Kind, so a local time is counted as
        // if it were UTC. The cast drops any fractional millisecond.
        return (long)(datetime.Subtract(EPOCH).TotalMilliseconds);
    }
}
