/*
 * Asset holding a list of creature sets; the constructor creates the list so a new asset starts
 * with an empty list rather than null.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomCreatureSetObject : ScriptableObject 
{
	public CustomCreatureSetObject()
	{
		creatureSetList = new List<CreatureSet>();
	}
	
	public List<CreatureSet> creatureSetList;
}
