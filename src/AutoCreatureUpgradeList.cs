using System.Collections.Generic;
using UnityEngine;

//! @class AutoCreatureUpgradeList
/*! @brief AutoCreatureUpgradeList class contains information for AutoCreatureUpgradeListItem items
* @var Camera uiCamera
* @var AutoCreatureUpgradeListItem listItemTemplate
* @var tk2dUIScrollableArea scrollableArea
* @var tk2dUILayoutContainerSizer layoutContainerSizer
*/
public class AutoCreatureUpgradeList : MonoBehaviour
{
    public Camera      uiCamera;
    public AutoCreatureUpgradeListItem listItemTemplate;
    public tk2dUIScrollableArea scrollableArea;
    public tk2dUILayoutContainerSizer layoutContainerSizer;

    private bool isInit = false;
    private List<AutoCreatureUpgradeListItem> listItems;

    //! Init AutoCreatureUpgradeList, adds list by calling CheckItemsVisibilityRequirement, 
    //! Subscribes to player gold updated handler to check visibiltiy requirement of individual creatures
    //! Subscribes to GameDataLoadedHandler
    public void Init() {
        if (isInit == true)
        {
            return;
        }
        // Finds the last unlocked slot; it ends at -1 when every slot is locked.
        int lastOwnedSlotIndex = AutoCreatureSystem.Instance.CreatureSlots.Length - 1;
        for (; lastOwnedSlotIndex >= 0; lastOwnedSlotIndex--)
        {
            if (AutoCreatureSystem.Instance.CreatureSlots[lastOwnedSlotIndex].IsLocked == false)
                break;
        }
        listItems = new List<AutoCreatureUpgradeListItem>();
        // Lists slots up to one past the last unlocked slot, so the next slot to unlock is also
        // shown; HasIndex guards the case where the last slot is already unlocked.
        for (int i = 0; i <= lastOwnedSlotIndex + 1; i++)
        {
            if (AutoCreatureSystem.Instance.CreatureSlots.HasIndex(i))
            {
                // No timer animation for init
                AddItemToList(AutoCreatureSystem.Instance.CreatureSlots[i], false);
            }
        }
        // Further slots are then revealed if current gold already covers their predecessor's
        // upgrade cost.
        CheckItemsVisibilityRequirement();
        Refresh();
        PlayerSystem.Instance.OnDisplayedGoldUpdated += PlayerGoldUpdatedHandler;
        AutoCreatureSystem.Instance.OnGameDataLoaded += GameDataLoadedHandler;
        scrollableArea.VisibleAreaLength = layoutContainerSizer.GetMaxBounds().y - layoutContainerSizer.GetMinBounds().y;
        isInit = true;
    }
    private void OnDestroy()
    {
        PlayerSystem.Instance.OnDisplayedGoldUpdated -= PlayerGoldUpdatedHandler;
    }
    private void OnEnable()
    {
        Refresh();
    }
    //! Updates layoutcontainer all the way down to ui camera
    public void Refresh() {
        layoutContainerSizer.Refresh();
        ToggleItemsByVisibility();
    }

    //! Creates a autocreatureupgradelistitem, sets layout size, adds to listItems, and assigns creatureslot to this listitem
    //! If is_auto_upgrade_queen is true, automatically call's UpgradeButtonInternal(int count) with count of 1
    //! @see FormulaCalculations::CalculateAutoCreatureUpgradeCost
    //! calculates cost for possible initial upgrade for this creature slot to check if it can be auto upgrade
    //! Calls Refresh and Resizes scrollable container to fit new layout container
    private void AddItemToList(CreatureSlot slot, bool isPrestige = false)
    {
        AutoCreatureUpgradeListItem listItem = Instantiate(listItemTemplate) as AutoCreatureUpgradeListItem;
        
        // Inserting at ItemCount appends, so after insertion the new item's index is ItemCount -
        // 1.
        scrollableArea.ContentLayoutContainer.AddLayoutAtIndex(listItem.uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), scrollableArea.ContentLayoutContainer.ItemCount);
        listItem.transform.SetLocalPositionZ(0f);
        listItem.parentList = this;
        listItem.AssignCreatureSlot((AutoCreatureSlot)slot);
        listItem.gameObject.SetActive(true);
        // listItems is kept in the same order as the container, which the auto-upgrade lookup and
        // ResetList rely on.
        listItems.Insert(scrollableArea.ContentLayoutContainer.ItemCount - 1, listItem);
        // After prestige with the auto-upgrade queen owned, a newly shown slot is upgraded once if
        // gold covers its first upgrade cost.
        if (isPrestige && AutoCreatureSystem.Instance.IsAutoUpgradeQueen && FormulaCalculations.CalculateAutoCreatureUpgradeCost(slot, 0, false) <= PlayerSystem.Instance.DisplayedGold) {
            listItems[scrollableArea.ContentLayoutContainer.ItemCount - 1].UpgradeButtonInternal(1);
        }
        Refresh();
        // ContentLength is updated after Refresh so it uses the refreshed inner size.
        scrollableArea.ContentLength = layoutContainerSizer.GetInnerSize().y;
    }

    //! If gold player has increases beyond cost to upgrade previous index, adds next AutoCreatureSlotListItem to list
    //! @see FormulaCalculations::CalculateAutoCreatureUpgradeCost
    //! calculates cost for possible initial upgrade for this creature slot to check if it can be auto upgrade
    private void PlayerGoldUpdatedHandler() {
        CheckItemsVisibilityRequirement();
    }

    //! If new available gold is above cost of the last ownedslot, adds next AutoCreatureSlot's AutoCreatureSlotListItem to list
    //! Init while loop variables ignoring addition instatiating of timers (used in prestige)
    //! Checks if client owns previousindex of layoutitem's slot or gold owned is greater than cost to upgrade, then adds creatureslotlistitem
    private void CheckItemsVisibilityRequirement(bool isPrestige = false)
    {
        // Scanning starts after the items already listed, so nothing is added twice.
        int i = scrollableArea.ContentLayoutContainer.ItemCount;
        if (isPrestige)
        {
            // The gold handler is detached while prestige upgrades spend gold, so gold events do
            // not re-enter this method partway through.
            PlayerSystem.Instance.OnDisplayedGoldUpdated -= PlayerGoldUpdatedHandler;
        }
        // Slot 0 is always shown; each later slot is shown only while gold covers the first
        // upgrade cost of the slot before it.
        for (; i < AutoCreatureSystem.Instance.CreatureSlots.Length && (i == 0 || FormulaCalculations.CalculateAutoCreatureUpgradeCost(AutoCreatureSystem.Instance.CreatureSlots[i - 1], 0, false) <= PlayerSystem.Instance.DisplayedGold); i++)
        {
            AddItemToList(AutoCreatureSystem.Instance.CreatureSlots[i], isPrestige);
        }
        if (isPrestige)
        {
            // One more slot is checked after the loop, since the prestige upgrades can change gold
            // after the loop has stopped.
            if (i < AutoCreatureSystem.Instance.CreatureSlots.Length && FormulaCalculations.CalculateAutoCreatureUpgradeCost(AutoCreatureSystem.Instance.CreatureSlots[i - 1], 0, false) <= PlayerSystem.Instance.DisplayedGold)
            {
                AddItemToList(AutoCreatureSystem.Instance.CreatureSlots[i], false);
            }
            PlayerSystem.Instance.OnDisplayedGoldUpdated += PlayerGoldUpdatedHandler;
        }
    }

    //! Clears the scrollablearea's layoutcontainer of all its layouts
    private void ResetList() {
        while (scrollableArea.ContentLayoutContainer.layoutItems.Count > 0) {
            tk2dUILayout layout = scrollableArea.ContentLayoutContainer.layoutItems[0].layout;
            scrollableArea.ContentLayoutContainer.RemoveLayout(layout);
            // Always removes index 0, keeping listItems in step with the container as layouts
            // shift down.
            listItems.RemoveAt(0);
            Destroy(layout.gameObject);
        }
    }

    //! If Auto Queen is unlocked, calls UpgradeButtonInternal for each AutoCreatureUpgradeListItems in listItems list
    //! @see AutoCreatureUpgradeListItem::UpgradeButtonInternal
    private void PrestigeAutoUpgrade() {
        //if client does not own auto upgrade
        if (AutoCreatureSystem.Instance.IsAutoUpgradeQueen == false)
        {
            return;
        }
        for (int i = 0; i < listItems.Count; i++)
        {
            // Asks every listed creature for up to 1998 upgrades in one call.
            listItems[i].UpgradeButtonInternal(1998);
        }
    }

    //! Wrapper function for clearing the scrollablearea's layoutcontainer and reinstantiating from next visible creatureslot
    //! Wrapper function for resetting the queentabAlertIcon
    //! Wrapper function for auto upgrading the listed creatures after prestige
    public void PrestigeReset() {
        ResetList();
        // The alert icon is reset before the list is rebuilt, and the creatures are upgraded
        // after, so the upgrades apply to the new list.
        MonoSingleton<UIManager>.Instance.queenTabAlertIcon.PrestigeReset(true);
        CheckItemsVisibilityRequirement(true);
        PrestigeAutoUpgrade();
    }

    private void ScrollableAreaScrolled(tk2dUIScrollableArea scrollableArea) {
    }

    private void ToggleItemsByVisibility()
    {
    }

    private void GameDataLoadedHandler()
    {
        // Ignores data loads that arrive before Init has built the list.
        if (isInit == false)
            return;
        CheckItemsVisibilityRequirement();
    }
}
