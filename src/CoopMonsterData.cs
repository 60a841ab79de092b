/*
 * Asset for one co-op monster: Resources paths to its prefab and sprite, plus a localized name
 * read from the Game sheet under monster_<shortKey>_name; the menu attribute lets new ones be
 * created from the editor.
 */
using Evmevan;
using UnityEngine;

[CreateAssetMenu(fileName = "New CoopMonsterData", menuName = "CoopMonsterData")]
public class CoopMonsterData : ScriptableObject
{
	public const string LOCALIZATION_SHEET_NAME = "Game";

	[Path(PathAttribute.PresetPath.Resources)]
	public string monsterPrefabPath;

	[Path(PathAttribute.PresetPath.Resources)]
	public string monsterSpritePath;

	public string shortKey;
	public string Name
	{
		get
		{
			string key = string.Format("monster_{0}_{1}", shortKey, "name");
			return Evmevan.Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}
}
