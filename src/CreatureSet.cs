/*
 * Pairs a shortKey with custom creature data, created in the constructor.
 */
using System;

[Serializable]
public class CreatureSet 
{
	public CreatureSet()
	{
		creatureData = new CustomCreatureData();
	}
	
	public string shortKey;
	public CustomCreatureData creatureData;
}
