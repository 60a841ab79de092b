using System;
using System.Collections.Generic;

/// <summary>
/// Saved special creature: its level, whether it is owned, and its skins.
/// </summary>
[Serializable]
public class SpecialCreatureSlotSaveData : CreatureSlotSaveData
{
    public bool Unlocked;
    public List<string> Skins = new List<string>();
    public string Skin;
}
