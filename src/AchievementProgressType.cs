/// <summary>
/// Where an achievement's progress comes from: an all-time statistic (AchievementData's
/// trackingStatistic), or the number of tournaments the player joined.
/// </summary>
public enum AchievementProgressType
{
    Statistic,
    TournamentsJoined
}
