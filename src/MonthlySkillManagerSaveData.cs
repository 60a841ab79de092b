using System;

/// <summary>
/// Monthly skill (rune card) progress as saved. The card itself is rebuilt from Seed, so only the
/// seed, counts and trigger counters are stored.
/// </summary>
[Serializable]
public class MonthlySkillManagerSaveData
{
    public string EventId;
    public int Points;
    public int? Seed;
    public int Activated;
    public int Chest;
    public int ChestOpened;
    public int? ChestSetIndex;
    public int DropSetVer;
    public int[] Memory = new int[0];
    public int[] PreviousMemory = new int[0];
}
