using System;
using System.Collections.Generic;

/// <summary>
/// Saved player crab: its level and the evolution chosen at each tier.
/// </summary>
[Serializable]
public class PlayerCreatureSlotSaveData : CreatureSlotSaveData
{
    public List<int> Evo = new List<int>();
}
