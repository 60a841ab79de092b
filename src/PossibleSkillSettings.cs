/*
 * Asset wrapping a list of SkillSettings entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PossibleSkillSettings : ScriptableObject 
{
	public List<SkillSettings> possibleSkillList;
}
