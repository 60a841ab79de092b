using System;

/// <summary>
/// Saved custom creature slot: its level and the final stats, restored as they are on load.
/// </summary>
[Serializable]
public class CustomCreatureSlotSaveData : CreatureSlotSaveData
{
    public BigNumber Damage = new BigNumber();
    public float CritRate;
    public float CritDamage;
    public float Dodge;
    public float Speed;
}
