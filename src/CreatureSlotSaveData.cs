using System;

/// <summary>
/// Saved state of a creature slot: its level.
/// </summary>
[Serializable]
public class CreatureSlotSaveData
{
    public int Lvl;
}
