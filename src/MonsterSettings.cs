/*
 * Co-op monster configuration for normal, special and event variants, reached through a singleton
 * that lazily loads Settings/MonsterSettings from Resources or is set by the first copy Unity
 * enables.
 */
using Evmevan;
using UnityEngine;

[CreateAssetMenu(fileName = "New MonsterSettings", menuName = "MonsterSettings")]
public class MonsterSettings : ScriptableObject
{
	public CoopMonsterData coopNormalMonsterData;
	public CoopMonsterData[] coopSpecialMonsterDataList;
	public CoopMonsterData coopEventNormalMonsterData;
	public CoopMonsterData coopEventSpecialMonsterData;

	static MonsterSettings instance;
	public static MonsterSettings Instance
	{
		get
		{
			if (instance == null)
			{
				instance = LoadFromResources();
			}

			return instance;
		}
	}

	static MonsterSettings LoadFromResources()
	{
		return Resources.Load("Settings/MonsterSettings") as MonsterSettings;
	}

	public void OnEnable()
	{
		// Later copies log a warning and leave the first in place.
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Debug.LogWarning("Already has an instance!");
		}
	}
}
