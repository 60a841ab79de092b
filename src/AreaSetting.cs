/*
 * Describes one game area as an asset: its background sprite, groups of regular monster prefab
 * paths, and single prefab paths for the boss, golden monster, golden boss and abysswyrm.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AreaSetting : ScriptableObject
{
	[Serializable]
	public class MonsterSet
	{
		[Path(PathAttribute.PresetPath.Resources)]
		public string[] monstersPrefabPath;
	}

	public Sprite background;
	public List<MonsterSet> monsterSets;

	[Path(PathAttribute.PresetPath.Resources)]
	public string bossPrefabPath;
	[Path(PathAttribute.PresetPath.Resources)]
	public string goldenMonsterPrefabPath;
	[Path(PathAttribute.PresetPath.Resources)]
	public string goldenBossPrefabPath;
	[Path(PathAttribute.PresetPath.Resources)]
	public string abysswyrmPrefabPath;
}
