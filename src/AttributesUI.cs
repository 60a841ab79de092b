using System.Collections.Generic;
using System.Linq;
using UnityEngine;
//! @class AttributesUI
/*! @brief AttributesUI class contains information for inventory item
* @var tk2dUIItem background
* @var tk2dUILayoutContainer uiLayoutContainer
* @var AttributeItemUi[] items
* @var List<Stat.Type> statList
* @var Dictionary<Stat, List<MonthlySkillManager.MonthlySkill>> statMonthlySkillDict
* @var Dictionary<Stat.Type, AttributeItemUi> itemStatDict
*/
public class AttributesUI : MonoBehaviour
{
    public tk2dUIItem background;
    public tk2dUILayoutContainer uiLayoutContainer;
    public AttributeItemUi[] items;

    private List<Stat.Type> statList;
    /// <summary>
    /// Maps each skill's first stat to every distinct monthly skill that grants it.
    /// </summary>
    private Dictionary<Stat, List<MonthlySkillManager.MonthlySkill>> statMonthlySkillDict;
    private Dictionary<Stat.Type, AttributeItemUi> itemStatDict;

    //! Wrapper function for AttributesUI's InitStatsDictionary() and AttributeUI's InitItems();
    public void Init()
    {
        InitStatsDictionary();
        InitItems();
    }
    
    //! Calls InitUI with the layout container for each item
    public void InitItems()
    {
        for (int i = 0; i < items.Length; i++)
        {
            items[i].InitUI(uiLayoutContainer);
        }
    }

    //! Wrapper function for AttributeUI's UpdateItems() function
    public void UpdateItems()
    {
        for (int i = 0; i < items.Length; i++)
        {
            items[i].UpdateUI();
        }
        uiLayoutContainer.Refresh();
    }

    //! Key-Value function where we add statType as the Key, to a list of ScriptableObjects that have that statType as its enum
    //! @see MonthlySkillManager's MonthlyBingoCard
    //! @see MonthlySkillManager's MonthlySkill
    //! @see MonthlySkillManager's MonthlySkill::SkillStats
    //! @see BingoCard's ItemCount
    //! @see BingoCard's GetItem
    private void InitStatsDictionary()
    {
        var monthlyBingoCard = MonoSingleton<MonthlySkillManager>.Instance.MonthlyBingoCard;
        statMonthlySkillDict = new Dictionary<Stat, List<MonthlySkillManager.MonthlySkill>>();
        // Only SkillStats[0] is used as the key, so any later stats of a skill are not indexed.
        for (int i = 0; i < monthlyBingoCard.ItemCount; i++)
        {
            var skill = monthlyBingoCard.GetItem(i);
            if (!statMonthlySkillDict.ContainsKey(skill.SkillStats[0]))
            {
                var list = new List<MonthlySkillManager.MonthlySkill>();
                list.Add(skill);
                statMonthlySkillDict.Add(skill.SkillStats[0], list);
            }
            else
            {
                var list = statMonthlySkillDict[skill.SkillStats[0]];
                // Keeps each skill once per key even if the bingo card lists it in several cells.
                if (!list.Contains(skill))
                {
                    list.Add(skill);
                }
            }
        }
    }

    //! Wrapper function for dictionary's contains key and value finding capabilities
    //! @see dictionary's ContainsKey(statType)
    //! @see dictionary's dicitonary[key]
    private List<MonthlySkillManager.MonthlySkill> GetSkillListFromStatDict(Stat statType)
    {
        if (statMonthlySkillDict.ContainsKey(statType))
        {
            return statMonthlySkillDict[statType];
        }
        else
        {
            return null;
        }
    }


}
