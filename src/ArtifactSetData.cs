/*
 * Groups artifacts into a set with a shared stat bonus, a UI color setting and a family.
 */
using UnityEngine;
using Evmevan;

public class ArtifactSetData : ScriptableObject
{
	public enum ArtifactFamily
	{
		General,
		FamilyA,
		FamilyB,
		FamilyC
	}

	public const string LOCALIZATION_SHEET_NAME = "Artifacts";

	public int id;
	public ArtifactData[] artifacts;
	public Stat setStatBonus;
	public ColorSettingManager.UIArtifactColor setColorSetting;
	public ArtifactFamily family;

	public string Name
	{
		get
		{
			// Unlike a single artifact, the set builds its key from its numeric id, so id 3 gives
			// "artifact_set_3_name".
			string key = string.Format("artifact_set_{0}_{1}", id.ToString(), "name");
			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}
}
