/// <summary>
/// Extension forms of the duration formatting in DateTimeEx, for callers that write
/// <c>timeRemaining.SecondsToHourMinutesString()</c> on a float or double count of seconds.
/// </summary>
public static class TimeFormatExtensions
{
    /// <summary>Seconds as hours:minutes:seconds, e.g. 3723 gives "1:02:03".</summary>
    public static string SecondsToHourMinutesString(this double seconds)
    {
        return DateTimeEx.SecondsToHourMinutesString(seconds);
    }

    /// <summary>Seconds as hours:minutes:seconds, e.g. 3723 gives "1:02:03".</summary>
    public static string SecondsToHourMinutesString(this float seconds)
    {
        return DateTimeEx.SecondsToHourMinutesString(seconds);
    }
}
