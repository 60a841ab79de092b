/*
 * One entry in an evolution choice list. It stores an EvolutionData and fills in the thumbnail,
 * name, stat bonus lines, evolved marker and gild level. These come from that data and from
 * EvolutionManager, looked up by the creature's shortKey.
 */
using UnityEngine;

public class PlayerCreatureEvolutionChoiceItem : MonoBehaviour
{
	public EvolutionData GetEvolutionData()
	{
		return this.evolutionData;
	}

	public void UpdateEvolutionData(EvolutionData evolutionData)
	{
		this.evolutionData = evolutionData;
		this.UpdateDisplayInfo(this.evolutionData);
	}

	/// <summary>
	/// Thumbnail, name and stats come from the parameter, but the EvolutionManager lookups use the
	/// stored evolutionData. Calling it through UpdateEvolutionData keeps both the same.
	/// </summary>
	public void UpdateDisplayInfo(EvolutionData evolutionData)
	{
		this.evolutionCreatureThumbnail.SetSprite(evolutionData.creatureData.upgradeThumbnail);
		this.evolutionName.SetText(evolutionData.CreatureName, true);
		CreatureStatBonus[] statBonuses = evolutionData.statBonus;
		// Example: with three labels and two bonuses, the first two labels show text and the third
		// is hidden. Bonuses beyond the label count are not shown.
		for (int i = 0; i < this.evolutionBonusStats.Length; i++)
		{
			if (statBonuses.Length > i)
			{
				this.evolutionBonusStats[i].gameObject.SetActive(true);
				this.evolutionBonusStats[i].SetText(statBonuses[i].GetShortDescription(true), true);
			}
			else
			{
				this.evolutionBonusStats[i].gameObject.SetActive(false);
			}
		}
		if (MonoSingleton<EvolutionManager>.Instance.GetEvolutionCount(this.evolutionData.creatureData.shortKey) > 0)
		{
			this.evolvedMarker.gameObject.SetActive(true);
		}
		else
		{
			this.evolvedMarker.gameObject.SetActive(false);
		}
		// The gild level text is set even when it is 0; the gild background and frame appear only
		// for levels above 0.
		int gildLevel = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(this.evolutionData.creatureData.shortKey).gildLevel;
		this.gildLevelText.SetText(gildLevel.ToString(), true);
		if (gildLevel > 0)
		{
			this.gildBackground.SetActiveWithCheck(true);
			this.gildFrame.SetActiveWithCheck(true);
		}
		else
		{
			this.gildBackground.SetActiveWithCheck(false);
			this.gildFrame.SetActiveWithCheck(false);
		}
	}

	public void TogglePanelContainer(bool show)
	{
		this.panelContainer.SetActive(show);
	}

	public tk2dSprite evolutionCreatureThumbnail;

	public tk2dTextMesh evolutionName;

	public tk2dTextMesh[] evolutionBonusStats;

	public GameObject panelContainer;

	public tk2dUIItem uiItem;

	public tk2dUILayout uiLayout;

	public tk2dBaseSprite evolvedMarker;

	public tk2dTextMesh gildLevelText;

	public GameObject gildBackground;

	public GameObject gildFrame;

	private EvolutionData evolutionData;
}
