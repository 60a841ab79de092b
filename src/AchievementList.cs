using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scrolling list of the achievements pop-up: one AchievementListItem per achievement of
/// AchievementsManager, made from listItemTemplate on Init.
/// </summary>
public class AchievementList : MonoBehaviour
{
    public AchievementListItem listItemTemplate;
    public tk2dUIScrollableArea scrollableArea;
    public tk2dUILayoutContainerSizer layoutContainerSizer;

    private readonly List<AchievementListItem> listItems = new List<AchievementListItem>();
    private bool isInit;

    /// <summary>Makes the items once; later calls do nothing.</summary>
    public void Init()
    {
        if (isInit)
        {
            return;
        }
        foreach (Achievement achievement in MonoSingleton<AchievementsManager>.Instance.Achievements)
        {
            AchievementListItem listItem = Instantiate(listItemTemplate) as AchievementListItem;
            scrollableArea.ContentLayoutContainer.AddLayout(listItem.uiLayout, tk2dUILayoutItem.FixedSizeLayoutItem());
            listItem.transform.SetLocalPositionZ(0f);
            listItem.gameObject.SetActive(true);
            listItem.AssignAchievement(achievement);
            listItems.Add(listItem);
        }
        if (listItemTemplate != null)
        {
            listItemTemplate.gameObject.SetActive(false);
        }
        Refresh();
        isInit = true;
    }

    public void UpdateAllItemsProgress()
    {
        for (int i = 0; i < listItems.Count; i++)
        {
            listItems[i].UpdateDisplayInfo();
            listItems[i].UpdateProgress();
        }
    }

    /// <summary>Lays the items out again and fits the scroll length to them.</summary>
    public void Refresh()
    {
        layoutContainerSizer.Refresh();
        scrollableArea.ContentLength = layoutContainerSizer.GetInnerSize().y;
    }
}
