/*
 * Fills three labels with each creature family's artifact damage bonus and refreshes them on
 * enable, on artifact updates and on ArtifactDamageIncrease stat changes. Subscriptions are made
 * in OnEnable and removed in OnDisable, each only when its singleton is ready, so they last only
 * while the item is active.
 */
using System;
using UnityEngine;

public class ArtifactDamageListItem : MonoBehaviour 
{
	public tk2dTextMesh artifactDamageText1;
	public tk2dTextMesh artifactDamageText2;
	public tk2dTextMesh artifactDamageText3;

	private void OnEnable()
	{
		UpdateArtifactDamageText();

		if (MonoSingleton<ArtifactManager>.isInstanceReady == true)
		{
			MonoSingleton<ArtifactManager>.Instance.OnArtifactsUpdated += UpdateArtifactDamageText;
		}

		if (MonoSingleton<GlobalStatSystem>.isInstanceReady == true)
		{
			MonoSingleton<GlobalStatSystem>.Instance.OnStatsChanged += GlobalStatSystemStatsChangedHandler;
		}
	}

	private void OnDisable()
	{
		if (MonoSingleton<ArtifactManager>.isInstanceReady == true)
		{
			MonoSingleton<ArtifactManager>.Instance.OnArtifactsUpdated -= UpdateArtifactDamageText;
		}

		if (MonoSingleton<GlobalStatSystem>.isInstanceReady == true)
		{
			MonoSingleton<GlobalStatSystem>.Instance.OnStatsChanged -= GlobalStatSystemStatsChangedHandler;
		}
	}

	private void GlobalStatSystemStatsChangedHandler(Stat.Type statType)
	{
		// Only this stat type triggers a refresh; every other type is ignored.
		if (statType == Stat.Type.ArtifactDamageIncrease)
		{
			UpdateArtifactDamageText();
		}
	}

	private void UpdateArtifactDamageText()
	{
		// {2} and {3} are colour codes and {4} resets to white, around the localized family name
		// {0} and the bonus {1}, giving "name : +bonus%".
		var formatString = "{2}{0}{4} : {3}+{1}%{4}";
		var value1 = MonoSingleton<GlobalStatSystem>.Instance.AllKrillArtifactDamageIncrease + MonoSingleton<GlobalStatSystem>.Instance.AllCreatureArtifactDamageIncrease;
		// The family bonus plus the all-creature bonus is scaled by the global percentage and
		// floored: 20 + 5 = 25 at 50% becomes 25 × 1.5 = 37.5, shown as 37.
		value1 = Mathf.FloorToInt(value1 * (1f + (MonoSingleton<GlobalStatSystem>.Instance.ArtifactDamageIncrease / 100f)));
		artifactDamageText1.SetText(string.Format(formatString, Evmevan.Language.Get("ui_text_family1", "Game"), value1, MonoSingleton<ColorSettingManager>.Instance.uiTextCrabFamily1Color.ToTk2dTextColorCode(), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));

		var value2 = MonoSingleton<GlobalStatSystem>.Instance.AllCrabArtifactDamageIncrease + MonoSingleton<GlobalStatSystem>.Instance.AllCreatureArtifactDamageIncrease;
		// Same calculation for the second family, using the crab bonus and the second family
		// colour.
		value2 = Mathf.FloorToInt(value2 * (1f + (MonoSingleton<GlobalStatSystem>.Instance.ArtifactDamageIncrease / 100f)));
		artifactDamageText2.SetText(string.Format(formatString, Evmevan.Language.Get("ui_text_family2", "Game"), value2, MonoSingleton<ColorSettingManager>.Instance.uiTextCrabFamily2Color.ToTk2dTextColorCode(), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));

		var value3 = MonoSingleton<GlobalStatSystem>.Instance.AllLobsterArtifactDamageIncrease + MonoSingleton<GlobalStatSystem>.Instance.AllCreatureArtifactDamageIncrease;
		// Same calculation for the third family, using the lobster bonus and the third family
		// colour.
		value3 = Mathf.FloorToInt(value3 * (1f + (MonoSingleton<GlobalStatSystem>.Instance.ArtifactDamageIncrease / 100f)));
		artifactDamageText3.SetText(string.Format(formatString, Evmevan.Language.Get("ui_text_family3", "Game"), value3, MonoSingleton<ColorSettingManager>.Instance.uiTextCrabFamily3Color.ToTk2dTextColorCode(), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
	}
}
