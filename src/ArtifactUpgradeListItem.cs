using System.Collections.Generic;
using UnityEngine;
using Evmevan;

//! @class ArtifactUpgradeListItem
/*! @brief ArtifactUpgradeListItem class contains information for ArtifactUpgradeListItem
* @var tk2dUILayout uiLayout
* @var ArtifactUpgradeList parentList
* @var tk2dBaseSprite backgroundSprite
* @var tk2dBaseSprite backgroundRightSprite
* @var tk2dBaseSprite setIndicatorOffSprite
* @var tk2dBaseSprite setIndicatorOnSprite
* @var tk2dBaseSprite bonusStatOverlayShadow
* @var tk2dTextMesh nameText
* @var tk2dTextMesh bonusStatText
* @var ArtifactItem artifactItemPrefab
* @var Transform artifactItemContainer
* @var tk2dUILayoutContainerSizer artifactItemLayoutContainer
*/
public class ArtifactUpgradeListItem : MonoBehaviour
{
    public tk2dUILayout uiLayout;
    public ArtifactUpgradeList parentList;

    public tk2dBaseSprite backgroundSprite;
    public tk2dBaseSprite backgroundRightSprite;
    public tk2dBaseSprite setIndicatorOffSprite;
    public tk2dBaseSprite setIndicatorOnSprite;
    public tk2dBaseSprite bonusStatOverlayShadow;
    
    public tk2dTextMesh nameText;
    public tk2dTextMesh bonusStatText;

    public ArtifactItem artifactItemPrefab;
    public Transform artifactItemContainer;
    public tk2dUILayoutContainerSizer artifactItemLayoutContainer;

    private ArtifactSet assignedArtifactSet;
    private ArtifactItem[] artifactItems;
    private Dictionary<ArtifactItem, tk2dUILayoutItem> artifactLayoutItem = new Dictionary<ArtifactItem, tk2dUILayoutItem>();
    public ArtifactItem[] ArtifactItems => artifactItems;

    public ArtifactSet AssignedArtifactSet => assignedArtifactSet;

    //! Assigns ArtifactSet, adds artifactsetItem to layout container
    //! @param artifactSet ArtifactSet to assign
    public void AssignArtifactSet(ArtifactSet artifactSet)
    {
        // Each item is meant to be assigned one set only; a second call would subscribe to set
        // events again and add duplicate dictionary keys.
        assignedArtifactSet = artifactSet;

        // Clears old child objects before building one ArtifactItem per artifact in the set, kept
        // in the same index order as artifactSet.artifacts.
        artifactItemContainer.ClearChildren();
        artifactItems = new ArtifactItem[artifactSet.artifacts.Length];
        for (int i = 0; i < artifactItems.Length; i++)
        {
            var artifactItem = Instantiate(artifactItemPrefab) as ArtifactItem;
            var layoutItem = tk2dUILayoutItem.FixedSizeLayoutItem();
            artifactItemLayoutContainer.AddLayout(artifactItem.uiLayout, layoutItem);
            artifactLayoutItem.Add(artifactItem, layoutItem);
            artifactItem.transform.SetLocalPositionZ(0f);
            artifactItem.AssignArtifact(artifactSet.artifacts[i]);
            artifactItem.gameObject.SetActive(true);
            artifactItems[i] = artifactItem;
        }
        UpdateDisplayInfo();
        UpdateStatInfo();
        // Order is applied after all items exist, because UpdateArtifactOrder looks items up by
        // artifact index.
        UpdateArtifactOrder();

        // Subscribed last so handlers never fire before artifactItems is filled; OnDestroy
        // unsubscribes from the same set.
        artifactSet.OnUpdated += ArtifactUpdatedHandler;
        artifactSet.OnOrderUpdated += ArtifactSetOrderUpdatedHandler;
    }
    private void OnDestroy()
    {
        // Assumes AssignArtifactSet ran, since assignedArtifactSet is dereferenced without a null
        // check.
        assignedArtifactSet.OnUpdated -= ArtifactUpdatedHandler;
        assignedArtifactSet.OnOrderUpdated -= ArtifactSetOrderUpdatedHandler;
    }

    private void ArtifactUpdatedHandler()
    {
        UpdateStatInfo();
    }
    private void ArtifactSetOrderUpdatedHandler()
    {
        UpdateArtifactOrder();
    }
    //! Refreshes layout containers, and then refreshes parent list layouts down to ui camera
    //! @see ArtifactUpgradeList's Refresh
    public void ResizeLayout()
    {
        artifactItemLayoutContainer.Refresh();
        // The bottom is set to the top minus the inner height, so the row grows or shrinks to fit
        // its artifact items before the parent list refreshes.
        uiLayout.SetBoundsBottom(artifactItemLayoutContainer.GetBoundsTop() - artifactItemLayoutContainer.GetInnerSize().y);
        parentList.Refresh();
    }

    //! Changes background sprites depending on family
    public void UpdateDisplayInfo()
    {
        if (assignedArtifactSet != null)
        {
            UpdateNameText(assignedArtifactSet.Name);
            backgroundSprite.SetSprite(SpriteSettingManager.Instance.GetArtifactSetBackgroundSprite(assignedArtifactSet.data.family));
            backgroundRightSprite.SetSprite(SpriteSettingManager.Instance.GetArtifactSetRightBackgroundSprite(assignedArtifactSet.data.family));
            setIndicatorOffSprite.SetSprite(SpriteSettingManager.Instance.GetArtifactSetIndicatorOffSprite(assignedArtifactSet.data.family));
        }
        ResizeLayout();
    }

    //! Updates ArtifactSet's bonusStat display and total display based on isOwned and ArtifactSet's total stat
    //! @see tk2dBaseSprite's SetSprite
    //! @see tk2dTextMesh's SetText
    //! @see ArtifactSet's SetStatBonus
    //! @see Stat's GetShortDecsription
    public void UpdateStatInfo()
    {
        for (int i = 0; i < artifactItems.Length; i++)
        {
            artifactItems[i].UpdateDisplay();
        }
        // A complete set shows the lit indicator and full-alpha bonus text; an incomplete set dims
        // the text to half alpha under a shadow overlay.
        if (assignedArtifactSet.IsSetComplete)
        {
            setIndicatorOnSprite.gameObject.SetActiveWithCheck(true);
            bonusStatOverlayShadow.gameObject.SetActiveWithCheck(false);
            bonusStatText.SetAlpha(1.0f);
        }
        else
        {
            setIndicatorOnSprite.gameObject.SetActiveWithCheck(false);
            bonusStatOverlayShadow.gameObject.SetActiveWithCheck(true);
            bonusStatText.SetAlpha(0.5f);
        }

        UpdateBonusStatText(assignedArtifactSet.SetStatBonus);
        ResizeLayout();
    }

    public void UpdateArtifactOrder()
    {
        // Each artifact is moved in turn to position i, so after the loop the layout order matches
        // orderedArtifactIndexList.
        for (int i = 0; i < assignedArtifactSet.orderedArtifactIndexList.Count; i++)
        {
            var uiLayout = artifactItems[assignedArtifactSet.orderedArtifactIndexList[i]].uiLayout;
            artifactItemLayoutContainer.RemoveLayout(uiLayout);
            artifactItemLayoutContainer.AddLayoutAtIndex(uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem(), i);
        }
    }

    //! Wrapper function for setting nameText string
    //! @see tk2dTextMesh's SetText
    public void UpdateNameText(string name) {
        nameText.SetText(name);
    }

    //! Wrapper function for setting bonusStatText string
    //! @see tk2dTextMesh's SetText
    //! @see Stat's GetShortDecsription
    public void UpdateBonusStatText(Stat stat)
    {
        bonusStatText.SetText(stat.GetShortDescription());
    }
}
