/*
 * Builds the creature upgrade scroll list. It adds one PlayerCreatureUpgradeListItem per creature
 * slot to the inner layout container, and special-creature items for the two crab slots to the
 * main container. A slot that is still locked is watched through OnUnlocked, and its handler
 * unsubscribes before inserting the item. PrestigeReset destroys and rebuilds only the inner
 * items.
 */
using System;
using UnityEngine;

public class PlayerCreatureUpgradeList : MonoBehaviour
{
	public void Init()
	{
		this.InitListItems();
		SpecialCreatureSlot creatureSlotByCreatureType = SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab);
		if (!creatureSlotByCreatureType.IsLocked)
		{
			this.AddSpecialCreatureListItem(creatureSlotByCreatureType, 1);
		}
		else
		{
			creatureSlotByCreatureType.OnUnlocked += this.EvmevanCrabSlotUnlocked;
		}
		SpecialCreatureSlot creatureSlotByCreatureType2 = SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.MiniEvmevanCrab);
		if (!creatureSlotByCreatureType2.IsLocked)
		{
			this.AddSpecialCreatureListItem(creatureSlotByCreatureType2, 1);
		}
		else
		{
			creatureSlotByCreatureType2.OnUnlocked += this.MiniEvmevanCrabSlotUnlocked;
		}
		this.Refresh();
		// Activating and then deactivating runs Awake and OnEnable on children that have never
		// been active, and leaves the list hidden.
		base.gameObject.SetActive(true);
		base.gameObject.SetActive(false);
		// The visible length equals the main container's height, taken from its bounds.
		this.scrollableArea.VisibleAreaLength = this.mainLayoutContainerSizer.GetMaxBounds().y - this.mainLayoutContainerSizer.GetMinBounds().y;
	}

	public void Refresh()
	{
		this.layoutContainerSizer.Refresh();
	}

	private void InitListItems()
	{
		// A new array is made on each call, so PrestigeReset replaces the old item references.
		this.items = new PlayerCreatureUpgradeListItem[PlayerCreatureSystem.Instance.CreatureSlots.Length];
		for (int i = 0; i < PlayerCreatureSystem.Instance.CreatureSlots.Length; i++)
		{
			PlayerCreatureUpgradeListItem playerCreatureUpgradeListItem = UnityEngine.Object.Instantiate<PlayerCreatureUpgradeListItem>(this.listItemTemplate);
			// Passing ItemCount as the index appends each item at the end.
			this.layoutContainerSizer.AddLayoutAtIndex(playerCreatureUpgradeListItem.uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), this.layoutContainerSizer.ItemCount);
			playerCreatureUpgradeListItem.transform.SetLocalPositionZ(0f);
			playerCreatureUpgradeListItem.parentList = this;
			// A direct cast: a slot that is not a PlayerCreatureSlot throws InvalidCastException.
			playerCreatureUpgradeListItem.AssignCreatureSlot((PlayerCreatureSlot)PlayerCreatureSystem.Instance.CreatureSlots[i]);
			playerCreatureUpgradeListItem.gameObject.SetActive(true);
			this.items[i] = playerCreatureUpgradeListItem;
		}
	}

	private void EvmevanCrabSlotUnlocked(CreatureSlot slot)
	{
		slot.OnUnlocked -= this.EvmevanCrabSlotUnlocked;
		// If the mini crab is already unlocked and sits at index 1, the crab goes to index 2 below
		// it; otherwise it goes to 1. When both are unlocked at Init, the mini crab is inserted at
		// 1 second and pushes the crab to 2, giving the same order.
		int layoutIndex = 1;
		if (!SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.MiniEvmevanCrab).IsLocked)
		{
			layoutIndex = 2;
		}
		this.AddSpecialCreatureListItem(slot as SpecialCreatureSlot, layoutIndex);
	}

	private void MiniEvmevanCrabSlotUnlocked(CreatureSlot slot)
	{
		slot.OnUnlocked -= this.MiniEvmevanCrabSlotUnlocked;
		this.AddSpecialCreatureListItem(slot as SpecialCreatureSlot, 1);
	}

	/// <summary>
	/// Always removes the first layout until none remain. Only the inner container is cleared;
	/// special-creature items in the main container stay.
	/// </summary>
	private void ResetList()
	{
		while (this.layoutContainerSizer.layoutItems.Count > 0)
		{
			tk2dUILayout layout = this.layoutContainerSizer.layoutItems[0].layout;
			this.layoutContainerSizer.RemoveLayout(layout);
			UnityEngine.Object.Destroy(layout.gameObject);
		}
	}

	public void PrestigeReset()
	{
		this.ResetList();
		this.InitListItems();
		// Scrolls back to the start of the list.
		this.scrollableArea.Value = 0f;
	}

	public void PlayCreatureUpgradeEffects()
	{
		// Needs Init or PrestigeReset to have filled items first.
		for (int i = 0; i < this.items.Length; i++)
		{
			this.items[i].PlayUpgradeEffect();
		}
	}

	public void AddSpecialCreatureListItem(SpecialCreatureSlot creatureSlot, int layoutIndex)
	{
		if (creatureSlot == null)
		{
			DebugEx.EditorLogWarning("SpecialCreatureSlot is null!");
			return;
		}
		SpecialCreatureUpgradeListItem specialCreatureUpgradeListItem = UnityEngine.Object.Instantiate<SpecialCreatureUpgradeListItem>(this.specialCreatureListItemTemplate);
		this.mainLayoutContainerSizer.AddLayoutAtIndex(specialCreatureUpgradeListItem.uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), layoutIndex);
		specialCreatureUpgradeListItem.transform.SetLocalPositionZ(0f);
		specialCreatureUpgradeListItem.AssignCreatureSlot(creatureSlot);
		specialCreatureUpgradeListItem.gameObject.SetActive(true);
		this.mainLayoutContainerSizer.Refresh();
		// ContentLength is updated from the refreshed inner size so the scroll range includes the
		// new item.
		this.scrollableArea.ContentLength = this.mainLayoutContainerSizer.GetInnerSize().y;
	}

	public Camera uiCamera;

	public PlayerCreatureUpgradeListItem listItemTemplate;

	public tk2dUIScrollableArea scrollableArea;

	public tk2dUILayoutContainerSizer layoutContainerSizer;

	public SpecialCreatureUpgradeListItem specialCreatureListItemTemplate;

	public tk2dUILayoutContainerSizer mainLayoutContainerSizer;

	public tk2dUILayout allItemsUpgradeLayout;

	public tk2dUILayout prestigeLayout;

	private PlayerCreatureUpgradeListItem[] items;
}
