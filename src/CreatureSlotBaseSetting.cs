using System;
using System.Collections.Generic;

/// <summary>
/// Settings shared by every kind of creature slot (player crabs, queens, special and custom
/// creatures): what the creature is, its base damage and speed, its family and the skins it can
/// wear. Field names are those of Resources/Settings/CreatureSettings.json.
/// </summary>
[Serializable]
public class CreatureSlotBaseSetting
{
	public CreatureData creatureData;
	public BigNumber baseDamage;
	/// <summary>World units per second the creature moves at before speed bonuses.</summary>
	public float baseSpeed;
	public Creature.Family family;
	/// <summary>Skins the creature can wear, in the order they are listed; may be empty.</summary>
	public List<CreatureSkinData> skinDataList = new List<CreatureSkinData>();
}
