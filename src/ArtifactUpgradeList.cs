using System.Collections.Generic;
using UnityEngine;

//! @class ArtifactUpgradeList
/*! @brief ArtifactUpgradeList class contains information for List of ArtifactUpgradeListItems
* @var Camera uiCamera
* @var ArtifactUpgradeListItem listItemTemplate
* @var tk2dUIScrollableArea scrollableArea
* @var tk2dUILayoutContainerSizer layoutContainerSizer
* @var GameObject infoMessageObject
*/
public class ArtifactUpgradeList : MonoBehaviour
{
    public Camera uiCamera;
    public ArtifactUpgradeListItem listItemTemplate;
    public tk2dUIScrollableArea scrollableArea;
    public tk2dUILayoutContainerSizer layoutContainerSizer;
    public GameObject infoMessageObject;

    private bool isInit = false;
    private List<ArtifactUpgradeListItem> allListItems = new List<ArtifactUpgradeListItem>();

    //! ArtifactUpgradeList's Init function
    //! Initializes artifactsetlistitems and sets the scrollable area's lengths
    public void Init()
    {
        // Init runs once; later calls return so the owned-quantity handler is never subscribed
        // twice and items are not duplicated.
        if (isInit == true)
        {
            return;
        }
        InitListItems();
        // Content length is read after InitListItems has added and refreshed every set item, so it
        // covers the full list.
        scrollableArea.ContentLength = layoutContainerSizer.GetInnerSize().y;
        // Toggling the object active and back off leaves the list hidden after Init, whatever its
        // state was before.
        gameObject.SetActive(true);
        gameObject.SetActive(false);
        // From here on UpdateList keeps the items in step with ownership changes instead of
        // rebuilding the list.
        ArtifactManager.Instance.OnArtifactOwnedQuantityChanged += UpdateList;
        scrollableArea.VisibleAreaLength = layoutContainerSizer.GetMaxBounds().y - layoutContainerSizer.GetMinBounds().y;
        isInit = true;
    }

    //! Updates layoutcontainer all the way down to ui camera
    public void Refresh()
    {
        layoutContainerSizer.Refresh();
    }

    //! Initialize the list of ArtifactSetListItems displayed in the scrollableArea
    private void InitListItems()
    {
        // The content container holds two leading helper entries, so more than two means set items
        // are already present and must not be added again.
        if (scrollableArea.ContentLayoutContainer.ItemCount > 2)
        {
            return;
        }
        // Can contain other game related helper text so don't clear container
        for (int i = 0; i < ArtifactManager.Instance.OrderedOwnedArtifactSetsList.Count; i++)
        {
            AddItemtoList(ArtifactManager.Instance.OrderedOwnedArtifactSetsList[i]);
        }
        if (ArtifactManager.Instance.OrderedOwnedArtifactSetsList.Count > 0)
        {
            infoMessageObject.SetActive(false);
        }
        else
        {
            infoMessageObject.SetActive(true);
        }
        Refresh();
    }

    //! Updates list by either removing or adding ArtifactSetListItems into the scrollableArea depending on each ArtifactSet.isOwned
    public void UpdateList() {
        // Goes from all list items and removes if not found in orderedownedartifactsetslist
        int removeIndex = 0;
        while (removeIndex < allListItems.Count)
        {
            // The index only advances when nothing is removed, because RemoveItemFromList shifts
            // later items down into the current slot.
            if (!ArtifactManager.Instance.OrderedOwnedArtifactSetsList.Contains(allListItems[removeIndex].AssignedArtifactSet))
            {
                RemoveItemFromList(allListItems[removeIndex]);
            }
            else
            {
                removeIndex++;
            }
        }
        // Check each ArtifactSet and add if not listed yet
        for (int i = 0; i < ArtifactManager.Instance.OrderedOwnedArtifactSetsList.Count; i++)
        {
            var found = false;
            for (var index = 0; index < allListItems.Count; index++)
            {
                if (allListItems[index].AssignedArtifactSet == ArtifactManager.Instance.OrderedOwnedArtifactSetsList[i])
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                // Passing i places the new set at its position in the ordered list, offset past
                // the two helper entries in AddItemtoList.
                AddItemtoList(ArtifactManager.Instance.OrderedOwnedArtifactSetsList[i], i);
            }
        }
        if (ArtifactManager.Instance.OrderedOwnedArtifactSetsList.Count > 0) infoMessageObject.SetActive(false);
        else infoMessageObject.SetActive(true);
        Refresh();
    }

    /// <summary>
    /// An index of -1 appends at the end; any index of zero or more is shifted by 2 to skip the
    /// helper entries at the top of the container.
    /// </summary>
    private void AddItemtoList(ArtifactSet artifactSet, int index = -1)
    {
        var listItem = Instantiate(listItemTemplate) as ArtifactUpgradeListItem;
        if (index >= 0)
        {
            scrollableArea.ContentLayoutContainer.AddLayoutAtIndex(listItem.uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), index + 2);
        }
        else
        {
            scrollableArea.ContentLayoutContainer.AddLayout(listItem.uiLayout,tk2dUILayoutItem.FixedSizeLayoutItem());
        }
        allListItems.Add(listItem);
        // Z is reset so the instantiated item sits on the list's plane.
        listItem.transform.SetLocalPositionZ(0f);
        listItem.parentList = this;
        listItem.AssignArtifactSet(artifactSet);
        listItem.gameObject.SetActive(true);
    }

    private void RemoveItemFromList(ArtifactUpgradeListItem listItem)
    {
        listItem.gameObject.SetActive(false);
        scrollableArea.ContentLayoutContainer.RemoveLayout(listItem.uiLayout);
        allListItems.Remove(listItem);
        Destroy(listItem.gameObject);
    }

    /// <summary>
    /// Scrolls to the row holding the artifact's parent set and returns that artifact's item, or
    /// null if no row or item matches.
    /// </summary>
    public ArtifactItem ScrollToArtifact(Artifact artifact)
    {
        for (int i = 0; i < layoutContainerSizer.layoutItems.Count;i++) {
            // Rows without an ArtifactUpgradeListItem, such as the helper entries, are skipped.
            if (layoutContainerSizer.layoutItems[i].gameObj.GetComponent<ArtifactUpgradeListItem>() != null && layoutContainerSizer.layoutItems[i].gameObj.GetComponent<ArtifactUpgradeListItem>().AssignedArtifactSet == artifact.parentSet)
            {
                scrollableArea.ScrollTo(layoutContainerSizer.layoutItems[i].gameObj.transform);
                var upgradeListItem = layoutContainerSizer.layoutItems[i].gameObj.GetComponent<ArtifactUpgradeListItem>();
                for (int j = 0; j < upgradeListItem.ArtifactItems.Length; j++)
                {
                    if (upgradeListItem.ArtifactItems[j].AssignedArtifact == artifact)
                    {
                        return upgradeListItem.ArtifactItems[j];
                    }
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Always removes index 2, because RemoveLayout shifts the remaining layouts down.
    /// </summary>
    private void ResetList() {
        // Every layout after the two helper entries is removed, and allListItems is cleared to
        // match.
        while (scrollableArea.ContentLayoutContainer.layoutItems.Count > 2) {
            tk2dUILayout layout = scrollableArea.ContentLayoutContainer.layoutItems[2].layout;
            scrollableArea.ContentLayoutContainer.RemoveLayout(layout);
            Destroy(layout.gameObject);
        }
        allListItems.Clear();
    }
    public void PrestigeReset()
    {
        ResetList();
        InitListItems();
    }

}
