/*
 * Draws one evolution entry, showing either its icon, name, count and gild level, or an unknown
 * placeholder when the count is zero. Init subscribes to the player creature slot that
 * EvolutionManager maps to shortKey, and redraws when that slot changes to this creature. A click
 * on an unlocked entry raises OnEvolutionItemClicked with the EvolutionData looked up by shortKey.
 */
using UnityEngine;

public class EvolutionPopUpItem : MonoBehaviour 
{
	public string shortKey;
	public tk2dBaseSprite iconSprite;
	public tk2dTextMesh nameText;
	public tk2dTextMesh countText;

	public tk2dTextMesh gildLevelText;
	public GameObject gildLevelIconObject;

	public AlertIcon alertIcon;
	public tk2dUIItem uiItem;

	private PlayerCreatureSlot currentCreatureSlot;

	public event System.Action<EvolutionData> OnEvolutionItemClicked;

	public void Init()
	{
		// Unsubscribes from the slot found by a previous Init, so calling it again doesn't add a
		// second slot handler.
		if(currentCreatureSlot != null)
		{
			currentCreatureSlot.OnCreatureChanged -= new System.Action<CreatureSlot>(CreatureSlotCreatureChangedHandler);
		}
		
		var evolutionCreatureInfo = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(shortKey);
		
		this.currentCreatureSlot = PlayerCreatureSystem.Instance.CreatureSlots[evolutionCreatureInfo.slotIndex] as PlayerCreatureSlot;
		this.currentCreatureSlot.OnCreatureChanged += new System.Action<CreatureSlot>(CreatureSlotCreatureChangedHandler);
		
		uiItem = this.GetComponent<tk2dUIItem>();
		if (uiItem != null)
		{
			uiItem.OnClickUIItem += new System.Action<tk2dUIItem>(ItemClickedHandler);
		}

		UpdateDisplay();
	}

	private void CreatureSlotCreatureChangedHandler(CreatureSlot slot)
	{
		// The slot can hold other creatures, so the entry redraws only when the new creature
		// matches shortKey.
		if(slot.CreatureData.shortKey == this.shortKey)
		{
			UpdateDisplay();
		}
	}

	private void ItemClickedHandler(tk2dUIItem uiItem)
	{
		var evolutionCreatureInfo = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(shortKey);

		// Locked entries (count 0) raise no event, but Exit is still called on the UI item.
		if(evolutionCreatureInfo.evolutionCount > 0)
		{
			if (OnEvolutionItemClicked != null)
			{
				OnEvolutionItemClicked(MonoSingleton<EvolutionManager>.Instance.GetEvolutionData(shortKey));
			}
		}
		
		uiItem.Exit();
	}

	private void OnEnable()
	{
		UpdateDisplay();
	}

	public void UpdateDisplay()
	{
		var evolutionCreatureInfo = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(shortKey);
		int evolutionCount = evolutionCreatureInfo.evolutionCount;
		
		if(evolutionCount > 0)
		{
			iconSprite.SetSprite(evolutionCreatureInfo.creatureData.upgradeThumbnail);
			Tk2dExtensions.SetText(nameText, evolutionCreatureInfo.CreatureName, true);
			Tk2dExtensions.SetText(countText, evolutionCount.ToString(), true);

			// 레벨이 있으면 레벨 UI 보이도록 + 아이콘도
			var gildLevel = evolutionCreatureInfo.gildLevel;
			if(gildLevel > 0)
			{
				if(this.gildLevelText != null)
				{
					Tk2dExtensions.SetText(this.gildLevelText, gildLevel.ToString(), true);
					this.gildLevelText.gameObject.SetActiveWithCheck(true);
				}

				if(this.gildLevelIconObject != null)
				{
					this.gildLevelIconObject.SetActiveWithCheck(true);
				}
			}
			else
			{
				if(this.gildLevelText != null)
				{
					this.gildLevelText.gameObject.SetActiveWithCheck(false);
				}

				if(this.gildLevelIconObject != null)
				{
					this.gildLevelIconObject.SetActiveWithCheck(false);
				}
			}

			// The alert icon follows isNewEvolution, and ClearNewEvolution turns that flag off.
			alertIcon.SetActive(evolutionCreatureInfo.isNewEvolution);
		}
		else
		{
			// The placeholder sprite is chosen by the family of the player creature at this
			// entry's slot index.
			iconSprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.GetUnknownCrabSprite(CreatureSettings.Instance.PlayerCreatures[evolutionCreatureInfo.slotIndex].family));
			Tk2dExtensions.SetText(nameText, "???", true);
			Tk2dExtensions.SetText(countText, evolutionCount.ToString(), true);

			if(this.gildLevelText != null)
			{
				this.gildLevelText.gameObject.SetActiveWithCheck(false);
			}

			if(this.gildLevelIconObject != null)
			{
				this.gildLevelIconObject.SetActiveWithCheck(false);
			}

			alertIcon.SetActive(false);
		}
	}

	public void ClearNewEvolution()
	{
		var evolutionCreatureInfo = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(shortKey);
		
		evolutionCreatureInfo.isNewEvolution = false;
		alertIcon.SetActive(false);
	}
}
