using System;
using UnityEngine;

/// <summary>
/// Details of the selected skill lab upgrade: name, level, bonus and description, its cost, and an
/// upgrade button that is enabled only while the player can pay (ToggleUpgradeButton).
/// </summary>
public class SkillLabUpgradeUI : MonoBehaviour
{
    public tk2dBaseSprite iconSprite;
    public tk2dTextMesh nameText;
    public tk2dTextMesh levelText;
    public tk2dTextMesh descriptionText;
    public tk2dTextMesh costText;
    public SpriteButton upgradeButton;

    public event Action OnUpgradeButtonClick;

    private bool isInit;

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        if (isInit)
        {
            return;
        }
        isInit = true;
        upgradeButton.OnClick += UpgradeButtonClickHandler;
    }

    public void UpdateUI(SkillManager.UpgradeSkill upgradeSkill)
    {
        Init();
        if (upgradeSkill == null)
        {
            return;
        }
        UpgradeSkillSettings settings = upgradeSkill.settings;
        iconSprite.SetSprite(settings.icon);
        nameText.SetText(settings.Name);
        levelText.SetText(string.Format(Evmevan.Language.Get("ui_textformat_level", "Game"), upgradeSkill.Level));
        // The description format takes the bonus per level.
        descriptionText.SetText(string.Format(settings.DescriptionFormat, settings.BonusPerLevel));
        costText.SetText(upgradeSkill.CostPerLevel.ToString());
    }

    public void ToggleUpgradeButton(bool isEnabled)
    {
        Init();
        upgradeButton.IsEnabled = isEnabled;
    }

    private void UpgradeButtonClickHandler()
    {
        if (OnUpgradeButtonClick != null)
        {
            OnUpgradeButtonClick();
        }
    }
}
