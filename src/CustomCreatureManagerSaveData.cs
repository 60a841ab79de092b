using System;
using System.Collections.Generic;

/// <summary>
/// Custom creature collection as saved: every part, the player's creature, the remaining drop
/// weights and the creature sets.
/// </summary>
[Serializable]
public class CustomCreatureManagerSaveData
{
    public List<CustomCreaturePartSaveData> Parts = new List<CustomCreaturePartSaveData>();
    public CustomCreatureSaveData Creature;
    public bool UnlockKing;
    public int ComWeight;
    public int RareWeight;
    public int LegWeight;
    /// <summary>
    /// Left null when absent, so the loader can tell saves without sets apart.
    /// </summary>
    public List<CreatureSetData> creatureSets;
}
