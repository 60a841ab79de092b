using System;
using UnityEngine;

/// <summary>
/// One upgrade skill in the skill lab list: its icon and level, and a highlight while selected.
/// A tap raises OnClick with the item.
/// </summary>
public class SkillLabUpgradeItem : MonoBehaviour
{
    public tk2dUIItem uiItem;
    public tk2dBaseSprite iconSprite;
    public tk2dTextMesh levelText;
    public GameObject selectedHighlight;

    public event Action<SkillLabUpgradeItem> OnClick;

    private SkillManager.UpgradeSkill currentUpgradeSkill;

    public SkillManager.UpgradeSkill CurrentUpgradeSkill { get { return currentUpgradeSkill; } }

    private void Awake()
    {
        uiItem.OnClick += UIItemClickHandler;
    }

    public void SetUpgradeSkill(SkillManager.UpgradeSkill upgradeSkill)
    {
        currentUpgradeSkill = upgradeSkill;
        UpdateUI();
    }

    public void UpdateUI()
    {
        if (currentUpgradeSkill == null)
        {
            return;
        }
        iconSprite.SetSprite(currentUpgradeSkill.settings.icon);
        if (levelText != null)
        {
            levelText.SetText(currentUpgradeSkill.Level.ToString());
        }
    }

    public void ToggleSelect(bool isSelected)
    {
        if (selectedHighlight != null)
        {
            selectedHighlight.SetActiveWithCheck(isSelected);
        }
        // The level may have changed while another item was selected.
        UpdateUI();
    }

    private void UIItemClickHandler()
    {
        if (OnClick != null)
        {
            OnClick(this);
        }
    }
}
