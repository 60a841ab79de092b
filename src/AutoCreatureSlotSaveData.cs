using System;

/// <summary>
/// Saved queen: her level, how many skills she has learned and whether she is a veteran.
/// </summary>
[Serializable]
public class AutoCreatureSlotSaveData : CreatureSlotSaveData
{
    public int Skill;
    public bool Veteran;
}
