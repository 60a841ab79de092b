using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Contains ids of unlocked achievements
/// </summary>
public class AchievementsSaveData
{
    /// <summary>
    /// Maps achievement ids to int values.
    /// </summary>
    public Dictionary<string, int> Achievements;
    public int Tournaments;
}
