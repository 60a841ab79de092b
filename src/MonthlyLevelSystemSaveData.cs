using System;

/// <summary>
/// Monthly event level as saved: the event, level, experience and levels gained but not yet shown.
/// </summary>
[Serializable]
public class MonthlyLevelSystemSaveData
{
    public string EventId;
    public int Level = 1;
    public int Exp;
    public int newLevel;
}
