using Evmevan;
using UnityEngine;

//! @class AttributeItemUi
/*! @brief AttributeItemUi class contains information for single attribute item
* @var tk2dUILayout uiLayout
* @var bool alwaysShow
* @var float layoutHeight
* @var tk2dTextMesh title
* @var tk2dTextMesh number
* @var Stat stat
* @var tk2dUILayoutContainer uILayoutContainer
* @var Color specialAltColor
*/
public class AttributeItemUi : MonoBehaviour
{
    public tk2dUILayout uiLayout;
    public bool alwaysShow;
    public float layoutHeight;

    public tk2dTextMesh title;
    public tk2dTextMesh number;
    public Stat stat;

    private const string NORMAL_FORMAT = "+{0}%";
    private const string SHEET = "Stats";
    private tk2dUILayoutContainer uILayoutContainer;

    /// <summary>
    /// A teal highlight colour, embedded as a 2D Toolkit colour code in special stat text.
    /// </summary>
    private Color specialAltColor = new Color(66f / 255f, 149f / 255f, 144f / 255f, 1);

    //! Wrapper function for AttributeItemUI's UpdateItem(Stat stat);
    public void UpdateUI()
    {
        UpdateItem(stat);
    }

    //! Initialize variables related to AttributesUI
    //! @see AttributesUI for more information
    public void InitUI(tk2dUILayoutContainer _uILayoutContainer)
    {
        uILayoutContainer = _uILayoutContainer;
    }

    //! Checks if input stat is the suffix differnet type of stat, returns false for suffix different stat type, true for normal  sstat type
    //! @param stat Stat to check its type
    private bool IsNormal(Stat stat)
    {
        switch (stat.type)
        {
            //These are mount stat types: Special Sub Stats that show is_owned override .2 alpha
            case Stat.Type.KingMountSkillCooldownReduce:
            case Stat.Type.KingMountSkillDurationIncrease:
            case Stat.Type.KingMountDamageIncrease:
            case Stat.Type.KingMountLaserCount:
            case Stat.Type.IdleAutoAdvanceProgress:
            
            //Special stat type override show text
            case Stat.Type.EcdysisDnaBonus:
            case Stat.Type.TournamentLeap:
                return false;
        }
        return true;
    }

    //! Calls UpdateSpecial or UpdateNormal depending on whether the stat is normal or unlisted (listed as special stat)
    //! @param stat Stat 
    private void UpdateItem(Stat stat)
    {
        // Any type not listed below is formatted as a plain percentage by UpdateNormal.
        switch (stat.type)
        {
            //These are mount stat types: Special Sub Stats that show is_owned override .2 alpha
        case Stat.Type.KingMountSkillCooldownReduce:
        case Stat.Type.KingMountSkillDurationIncrease:
        case Stat.Type.KingMountDamageIncrease:
        case Stat.Type.KingMountLaserCount:
        case Stat.Type.KingMountCreature:
        case Stat.Type.IdleAutoAdvanceProgress:

        //Special stat type override show text
        case Stat.Type.EcdysisDnaBonus:
        case Stat.Type.TournamentLeap:
            case Stat.Type.SuperEcdysisDnaBonus:
            // Special types are formatted manually because their text needs values from other
            // managers or several stats.
            UpdateSpecial(stat);
            break;
        default:
            UpdateNormal(stat);
            break;
        } 
    }

    //! Format's and fits this stat as an attribute item
    //! @see tk2dTextMesh's SetText
    //! @see Stat's GetName
    //! @see Stat's GetDecsription
    private void UpdateNormal(Stat stat)
    {
        int statDescriptionNumber = GetStatDescription();
        // A zero amount hides the item unless alwaysShow is set; the hide happens before the text
        // is set, so hidden items still receive their text.
        if (!alwaysShow && statDescriptionNumber == 0)
        {
            SetActive(false);
        }
        else
        {
            SetActive(true);
        }
        title.SetText(stat.GetName());
        // The amount is shown as a signed percentage, so an amount of 12 reads "+12%".
        number.SetText(string.Format(NORMAL_FORMAT, statDescriptionNumber));
    }

    //! Formats the "weird" special type stats manually
    //! @see tk2dTextMesh's SetText
    //! @see Stat's GetName
    //! @see Stat's GetDecsription
    private void UpdateSpecial(Stat stat)
    {
        int statDescriptionNumber = GetStatDescription();
        if (!alwaysShow && statDescriptionNumber == 0)
        {
            SetActive(false);
        }
        else
        {
            SetActive(true);
        }
        switch (stat.type)
        {
            //These are mount stat types: Special Sub Stats that show is_owned override .2 alpha
            case Stat.Type.KingMountSkillCooldownReduce:
            case Stat.Type.KingMountSkillDurationIncrease:
            case Stat.Type.KingMountDamageIncrease:
            case Stat.Type.KingMountLaserCount:
            case Stat.Type.KingMountCreature:
                title.SetText(Language.Get("specialstat_1_name", SHEET));
                // Placeholder indexes 0 to 5 must match the localized "specialstat_1_desc" format
                // string; a missing placeholder makes string.Format throw a FormatException.
                number.SetText(string.Format(Language.Get("specialstat_1_desc", SHEET),
                    /* 0 */NumberUtils.ToGameDisplayString(PlayerCreatureSystem.Instance.AverageDamage),
                    /* 1 */MonoSingleton<KingMountManager>.Instance.SkillDuration,
                    /* 2 */NumberUtils.ToGameDisplayString(MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureDamage),
                    /* 3 */MonoSingleton<KingMountManager>.Instance.SkillCooldown,
                    /* 4 */specialAltColor.ToTk2dTextColorCode(),
                    /* 5 */Color.white.ToTk2dTextColorCode()));
                break;
            case Stat.Type.IdleAutoAdvanceProgress:
                title.SetText(Language.Get("specialstat_2_name", SHEET));
                number.SetText(string.Format(Language.Get("specialstat_2_desc", SHEET), specialAltColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
                break;
            case Stat.Type.EcdysisDnaBonus:
            case Stat.Type.SuperEcdysisDnaBonus:
                title.SetText(stat.GetName());
                // Both DNA bonus types show the same text, filled with the monthly amounts of
                // each, whichever type this item holds.
                number.SetText(string.Format(Stat.GetDescriptionFormat(stat.type),
                    /* 0 */GetStatDescription(Stat.Type.EcdysisDnaBonus),
                    /* 1 */GetStatDescription(Stat.Type.SuperEcdysisDnaBonus),
                    /* 2 */MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(),
                    /* 3 */Color.white.ToTk2dTextColorCode()));
                break;
            case Stat.Type.TournamentLeap:
                // This re-reads the same amount already stored in statDescriptionNumber above.
                statDescriptionNumber = GetStatDescription();
                title.SetText(stat.GetName());
                number.SetText(string.Format(Stat.GetDescriptionFormat(stat.type), statDescriptionNumber, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
                break;
            default:
                UpdateNormal(stat);
                break;
        }
    }

    //! Wrapper function for MonthlySkillManager's GetDictionaryAmount(Stat.Type type);
    //! Gets amount of stat in MonthlySkillManager dictionary for this stat.type
    private int GetStatDescription()
    {
        return MonoSingleton<MonthlySkillManager>.Instance.GetDictionaryAmount(stat.type);
    }

    //! Wrapper function for MonthlySkillManager's GetDictionaryAmount(Stat.Type type);
    //! Gets amount of stat in MonthlySkillManager dictionary for inputted stat.type
    private int GetStatDescription(Stat.Type type)
    {
        return MonoSingleton<MonthlySkillManager>.Instance.GetDictionaryAmount(type);
    }

    //! Sets title and number gameobject's activeself
    //! @see GameObjectExtension's SetActiveWithCheck
    private void ToggleText(bool isActive)
    {
        title.gameObject.SetActiveWithCheck(isActive);
        number.gameObject.SetActiveWithCheck(isActive);
    }

    //! Sets gameObject's activeself based on visibility and sets the layout's bounds height if a layout exists
    //! @see GameObjectExtension's SetActiveWithCheck
    //! @see Tk2dExtension's SetBoundHeight
    public void SetActive(bool isVisible)
    {
        if (isVisible)
        {
            gameObject.SetActiveWithCheck(true);
            if (uiLayout != null)
                uiLayout.SetBoundsHeight(layoutHeight);
        }
        else
        {
            gameObject.SetActiveWithCheck(false);
            // A negative height of -5 is given to hidden items, which pulls the next visible items
            // slightly upward when the container lays them out.
            if (uiLayout != null)
                uiLayout.SetBoundsHeight(-5f);
        }
    }
}
