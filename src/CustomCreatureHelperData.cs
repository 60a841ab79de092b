using System;

/// <summary>
/// What a coop helper shares of its custom creature: the slot's final stats, the creature's
/// parts and the helper's coop level.
/// </summary>
[Serializable]
public class CustomCreatureHelperData
{
    public CustomCreatureSlotSaveData creatureSlotData;
    public CustomCreatureSaveData creatureData;
    public int playerLevel;
}
