using System;

public static class DateTimeEx
{
    /// <summary>
    /// Formats a duration as hours:minutes:seconds, e.g. 3723 gives "1:02:03". Hours are not
    /// wrapped at a day and fractions of a second are dropped; negative values read "0:00:00".
    /// </summary>
    public static string SecondsToHourMinutesString(double seconds)
    {
        if (double.IsNaN(seconds) || seconds < 0)
        {
            seconds = 0;
        }

        long totalSeconds = (long)Math.Floor(seconds);
        long hours = totalSeconds / 3600;
        long minutes = (totalSeconds / 60) % 60;
        long secs = totalSeconds % 60;
        return string.Format("{0}:{1:00}:{2:00}", hours, minutes, secs);
    }
}
