/*
 * Drives one queen row in the upgrade list. AssignCreatureSlot subscribes to the slot's stats,
 * creature and unlock events and draws the row at once. Those events and displayed-gold changes
 * only set isRequireUpdate, so several in one frame lead to a single UpdateItem in LateUpdate.
 * Button taps buy directly and then redraw immediately. OnDestroy drops the gold and slot
 * subscriptions so a destroyed row no longer receives them.
 */
using UnityEngine;

/// <summary>
/// One auto creature (queen) in the upgrade list: name, level, DPS, an upgrade button (buys
/// upgradeLevels levels, unlocking a locked slot with its first level) and a button to learn her
/// next skill once her level allows it. Its alert icon, under the queen tab's, lights while the next
/// skill can be learned. Slot events only mark the row dirty; LateUpdate redraws once.
/// </summary>
public class AutoCreatureUpgradeListItem : MonoBehaviour
{
    public AutoCreatureUpgradeList parentList;
    public tk2dUILayout uiLayout;
    public tk2dUIItem listItem;

    public tk2dTextMesh nameText;
    public tk2dTextMesh levelText;
    public tk2dTextMesh dpsText;
    public tk2dSprite creatureThumbnailSprite;

    public UpgradeButton upgradeButton;
    public SpriteButton skillButton;
    public tk2dTextMesh skillCostText;
    public AlertIcon alertIcon;
    public Transform upgradeEffectPosition;

    /// <summary>
    /// Null until AssignCreatureSlot; UpdateItem and UpgradeButtonInternal return early while it is
    /// null.
    /// </summary>
    private AutoCreatureSlot ownerSlot;
    /// <summary>
    /// Set by the event handlers and cleared at the start of UpdateItem, so a redraw from any path
    /// also satisfies a pending one.
    /// </summary>
    private bool isRequireUpdate;

    private void Awake()
    {
        listItem.OnClickUIItem += ListItemClickHandler;
        upgradeButton.OnClickUIItem += UpgradeButtonClickHandler;
        if (skillButton != null)
        {
            skillButton.OnClick += SkillButtonClickHandler;
        }
        if (alertIcon != null)
        {
            // The row's icon is added under the queen tab's icon and starts hidden until
            // UpdateItem finds a learnable skill.
            MonoSingleton<UIManager>.Instance.queenTabAlertIcon.AddChild(alertIcon);
            alertIcon.SetActive(false);
        }
        PlayerSystem.Instance.OnDisplayedGoldUpdated += GoldUpdatedHandler;
    }

    private void OnDestroy()
    {
        // Guards teardown, where the player system may already be gone.
        if (PlayerSystem.Instance != null)
        {
            PlayerSystem.Instance.OnDisplayedGoldUpdated -= GoldUpdatedHandler;
        }
        Unsubscribe();
    }

    private void LateUpdate()
    {
        if (isRequireUpdate)
        {
            UpdateItem();
        }
    }

    public void AssignCreatureSlot(AutoCreatureSlot slot)
    {
        // The previous slot is unsubscribed before being replaced; the new slot must not be null,
        // since it is dereferenced right away.
        Unsubscribe();
        ownerSlot = slot;
        ownerSlot.OnStatsRecalculated += SlotChangedHandler;
        ownerSlot.OnCreatureChanged += SlotChangedHandler;
        ownerSlot.OnUnlocked += SlotChangedHandler;
        UpdateItem();
    }

    /// <summary>
    /// Buys up to count levels with the gold there is (UpgradeSystem stops at the first level it
    /// can't pay); a locked slot is first unlocked if its first level is affordable.
    /// </summary>
    public void UpgradeButtonInternal(int count)
    {
        if (ownerSlot == null || count <= 0)
        {
            return;
        }
        if (ownerSlot.IsLocked)
        {
            // For a locked slot, the cost of its current level acts as the unlock price; it must
            // be covered by both displayed and real gold, or nothing is bought.
            BigNumber unlockCost = FormulaCalculations.CalculateAutoCreatureUpgradeCost(ownerSlot, (int)ownerSlot.Level, false);
            if (unlockCost > PlayerSystem.Instance.DisplayedGold || unlockCost > PlayerSystem.Instance.Gold)
            {
                return;
            }
            AutoCreatureSystem.Instance.UnlockCreatureSlot(ownerSlot);
        }
        // Captured so the level-up effect plays only when at least one level was actually bought.
        int levelBefore = (int)ownerSlot.Level;
        UpgradeSystem.UpgradeCreature(ownerSlot, count);
        if ((int)ownerSlot.Level > levelBefore)
        {
            // Falls back to the row's own position when no effect anchor is assigned.
            Vector3 position = upgradeEffectPosition != null ? upgradeEffectPosition.position : transform.position;
            MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.AutoCreature_LevelUp, position, null, null, transform);
        }
        UpdateItem();
    }

    public void UpdateItem()
    {
        isRequireUpdate = false;
        if (ownerSlot == null)
        {
            return;
        }
        nameText.SetText(ownerSlot.CreatureName);
        levelText.SetText(((int)ownerSlot.Level).ToString());
        dpsText.SetText(ownerSlot.FinalDPS.ToGameDisplayString(true));
        if (creatureThumbnailSprite != null && ownerSlot.CreatureThumbnailSprite != null)
        {
            creatureThumbnailSprite.SetSprite(ownerSlot.CreatureThumbnailSprite);
        }

        // The shown cost is the sum over upgradeLevels levels starting at the current one: at
        // level 10 with upgradeLevels 3, it adds the costs of levels 10, 11 and 12, then rounds.
        int levels = Mathf.Max(1, upgradeButton.upgradeLevels);
        BigNumber cost = GetUpgradeCost(levels);
        upgradeButton.UpdateGoldText(cost);
        if (ownerSlot.IsLocked)
        {
            upgradeButton.ShowUnlockText();
        }
        else
        {
            upgradeButton.ShowUpgradeText();
        }
        // Enabled as soon as the next single level is affordable with displayed gold, even when
        // the shown total for several levels is higher.
        upgradeButton.IsEnabled = FormulaCalculations.CalculateAutoCreatureUpgradeCost(ownerSlot, (int)ownerSlot.Level, false) <= PlayerSystem.Instance.DisplayedGold;

        bool canLearn = CanLearnNextSkill();
        if (skillButton != null)
        {
            // Visible only while an unlocked queen has a skill left; greyed unless that skill's
            // level is reached and its cost is affordable.
            skillButton.gameObject.SetActiveWithCheck(ownerSlot.NextSkill != null && !ownerSlot.IsLocked);
            skillButton.IsEnabled = canLearn;
            if (skillCostText != null && ownerSlot.NextSkill != null)
            {
                skillCostText.SetText(GetSkillCost().ToGameDisplayString());
            }
        }
        if (alertIcon != null)
        {
            alertIcon.SetActive(canLearn);
        }
    }

    private BigNumber GetUpgradeCost(int levels)
    {
        BigNumber total = new BigNumber();
        int level = (int)ownerSlot.Level;
        for (int i = 0; i < levels; i++)
        {
            total = total + FormulaCalculations.CalculateAutoCreatureUpgradeCost(ownerSlot, level + i, false);
        }
        return BigNumber.Round(total);
    }

    private BigNumber GetSkillCost()
    {
        // Priced from the level the next skill requires, not her current level; callers make sure
        // NextSkill is non-null first.
        return FormulaCalculations.CalculateAutoCreatureSkillCost(ownerSlot, ownerSlot.NextSkill.levelRequirement, false);
    }

    private bool CanLearnNextSkill()
    {
        if (ownerSlot.IsLocked || !ownerSlot.IsNextSkillLevelRequirementMet)
        {
            return false;
        }
        BigNumber cost = GetSkillCost();
        // Both the displayed gold and the real gold must cover the cost.
        return cost <= PlayerSystem.Instance.DisplayedGold && cost <= PlayerSystem.Instance.Gold;
    }

    private void SkillButtonClickHandler()
    {
        if (!CanLearnNextSkill())
        {
            return;
        }
        BigNumber cost = GetSkillCost();
        // Real and displayed gold are reduced by the same amount before the skill is learned, so
        // the two totals stay in step.
        PlayerSystem.Instance.AddGold(-cost);
        PlayerSystem.Instance.AddDisplayedGold(-cost);
        AutoCreatureSystem.Instance.LearnNextSkill(ownerSlot);
        UpdateItem();
    }

    private void UpgradeButtonClickHandler(tk2dUIItem uiItem)
    {
        // The level count comes from the tapped button's UpgradeButton component and is raised to
        // at least 1.
        UpgradeButtonInternal(Mathf.Max(1, uiItem.GetComponent<UpgradeButton>().upgradeLevels));
    }

    private void ListItemClickHandler(tk2dUIItem uiItem)
    {
        // Opens the details pop-up for this row's slot.
        MonoSingleton<UIManager>.Instance.ShowAutoCreatureDetailsPopUp(ownerSlot);
    }

    private void SlotChangedHandler(CreatureSlot slot)
    {
        isRequireUpdate = true;
    }

    private void GoldUpdatedHandler()
    {
        isRequireUpdate = true;
    }

    private void Unsubscribe()
    {
        if (ownerSlot != null)
        {
            ownerSlot.OnStatsRecalculated -= SlotChangedHandler;
            ownerSlot.OnCreatureChanged -= SlotChangedHandler;
            ownerSlot.OnUnlocked -= SlotChangedHandler;
        }
    }
}
