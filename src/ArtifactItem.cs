/*
 * Displays one artifact row. An owned artifact shows its icon, level, stat lines and upgrade cost;
 * at Level 0 the row shows a disabled layout with only the name. AssignArtifact must run before
 * UpdateDisplay, and it hooks artifact, stat and relic events that refresh the row. A long press
 * or double click opens extra bulk-upgrade buttons whose counts and costs
 * UpdateExtraUpgradeButtons derives from the relic balance. Update hides those buttons
 * extraButtonVisibleTime seconds after the last open or purchase. Purchases are checked against
 * both the displayed and the actual relics and are deducted from both.
 */
using UnityEngine;
using System;

public class ArtifactItem : MonoBehaviour 
{
    public tk2dUIItem listItem;
    public tk2dBaseSprite thumbnailIcon;
    public tk2dBaseSprite frameBackground;
    public tk2dTextMesh nameText;
    public tk2dTextMesh nameTextDisabled;
    public tk2dTextMesh levelText;
    public tk2dTextMesh[] statsTextList;
    public BuyButton upgradeButton;
    public BuyButton[] extraUpgradeButtons;
    public GameObject extraUpgradeButtonsContainer;
    public tk2dUIItemEx upgradeButtonUiItemEx;

    public tk2dUILayout uiLayout;
    public tk2dUILayout enabledLayerLayout;
    public tk2dUILayout disabledLayerLayout;

    public GameObject levelMaxedPanel;

    public float extraButtonVisibleTime = 3f;
    /// <summary>
    /// Starts far in the past, so the extra buttons count as expired until they are first shown.
    /// </summary>
    private float previousUpgradeButtonClickTime = -999f;

    private Artifact assignedArtifact;

    public Artifact AssignedArtifact
    {
        get { return assignedArtifact; }
    }

    private void Awake()
    {
        listItem.OnClickUIItem += ItemClickHandler;
        upgradeButton.OnClickUIItem += UpgradeButtonClickHandler;
        upgradeButtonUiItemEx.OnDoubleClickUIItem += UpgradeButtonDoubleClickHandler;
        upgradeButtonUiItemEx.OnLongPressUIItem += UpgradeButtonLongPressHandler;

        // Every extra button shares the click handler, which reads the level count from the
        // clicked BuyButton.
        for (int i = 0; i < extraUpgradeButtons.Length; i++)
        {
            extraUpgradeButtons[i].OnClickUIItem += UpgradeButtonClickHandler;
        }
    }

    private void Start()
    {
        extraUpgradeButtonsContainer.SetActive(false);
    }

    private void Update()
    {
        // Hides the extra buttons once extraButtonVisibleTime seconds have passed since they were
        // opened or last used.
        if (extraUpgradeButtonsContainer.activeSelf == true && previousUpgradeButtonClickTime + extraButtonVisibleTime <= Time.time)
        {
            extraUpgradeButtonsContainer.SetActive(false);
        }
    }

    private void ItemClickHandler(tk2dUIItem obj)
    {
        // Unowned artifacts do not open the detail view.
        if (assignedArtifact.Level > 0)
        {
            MonoSingleton<UIManager>.Instance.DisplayArtifact(assignedArtifact);
        }
    }

    public void AssignArtifact(Artifact artifact)
    {
        this.assignedArtifact = artifact;
        this.assignedArtifact.OnUpdated += ArtifactUpdatedHandler;
        MonoSingleton<GlobalStatSystem>.Instance.OnStatsChanged += GlobalStatSystemStatsChangedHandler;
        PlayerSystem.Instance.OnDisplayedRelicsUpdated += RelicUpdatedHandler;
    }

    private void RelicUpdatedHandler() 
    {
        UpdateUpgradeButton();
    }

    private void OnDestroy()
    {
        this.assignedArtifact.OnUpdated -= ArtifactUpdatedHandler;
        // The singletons are checked first because they may already be torn down when this row is
        // destroyed.
        if (PlayerSystem.IsInstanceReady) {
            PlayerSystem.Instance.OnDisplayedRelicsUpdated -= RelicUpdatedHandler;
        }
        if (MonoSingleton<GlobalStatSystem>.isInstanceReady) {
            MonoSingleton<GlobalStatSystem>.Instance.OnStatsChanged -= GlobalStatSystemStatsChangedHandler;
        }
    }

    private void ArtifactUpdatedHandler()
    {
        UpdateDisplay();
    }

    public void UpdateDisplay()
    {
        if (this.assignedArtifact != null)
        {
            if (this.assignedArtifact.Level > 0)
            {
                thumbnailIcon.gameObject.SetActive(true);
                thumbnailIcon.SetSprite(this.assignedArtifact.Icon);
                // The frame sprite follows the family of the artifact's parent set.
                frameBackground.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.GetArtifactItemFrameSprite(this.assignedArtifact.parentSet.data.family));
                this.nameText.SetText(this.assignedArtifact.Name);
                string levelString;

                if (this.assignedArtifact.IsLevelMaxed)
                {
                    levelString = string.Format(Evmevan.Language.Get("ui_textformat_level_max_colored", "Game"), this.assignedArtifact.Level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());
                }
                else
                {
                    levelString = string.Format(Evmevan.Language.Get("ui_textformat_level_colored", "Game"), this.assignedArtifact.Level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());
                }

                this.levelText.SetText(levelString);
                Stat[] statList = this.assignedArtifact.GetStats(true);
                // Labels beyond the stat count keep their previous text: with 3 labels and 2
                // stats, the third is not touched.
                for (int i = 0; i < this.statsTextList.Length; i++)
                {
                    if (statList.Length > i)
                    {
                        this.statsTextList[i].SetText(statList[i].GetDescription(true, true));
                    }
                }

                UpdateUpgradeButton();

                this.SetActive(true);
            }
            else
            {
                this.nameTextDisabled.SetText(this.assignedArtifact.Name);
                this.SetActive(false);
            }
        }
    }

    public void UpdateUpgradeButton()
    {
        if (assignedArtifact != null)
        {
            // A maxed artifact swaps the button for the maxed panel; Level 0 matches neither
            // branch and leaves both as they are.
            if (assignedArtifact.IsLevelMaxed)
            {
                levelMaxedPanel.SetActive(true);
                upgradeButton.gameObject.SetActive(false);
            }
            else if (assignedArtifact.Level > 0)
            {
                levelMaxedPanel.SetActive(false);
                upgradeButton.gameObject.SetActive(true);
                BigNumber nextUpgradeCost = FormulaCalculations.CalculateUpgradeArtifactCost(assignedArtifact);
                upgradeButton.UpdateCostText(nextUpgradeCost);
                // Enabled only when the next level is affordable from the displayed relics and the
                // artifact is below its cap; MaxLevel 0 means no cap.
                if (nextUpgradeCost <= PlayerSystem.Instance.DisplayedRelics && (assignedArtifact.MaxLevel == 0 || assignedArtifact.MaxLevel > assignedArtifact.Level))
                {
                    upgradeButton.IsEnabled = true;
                }
                else
                {
                    upgradeButton.IsEnabled = false;
                }
            }

            // Open extra buttons are recomputed so their costs follow the new balance.
            if (extraUpgradeButtonsContainer.activeSelf == true)
            {
                UpdateExtraUpgradeButtons();
            }
        }
    }

    /// <summary>
    /// Fills up to three bulk-upgrade slots, aiming at 10, 100 and 1000 levels, by adding level
    /// costs one at a time against the displayed relics. Reaching a milestone while still
    /// affordable records it and moves to the next slot. The first unaffordable level ends the scan
    /// and may add a partial option. Reaching MaxLevel puts an upgrade-to-max option in a slot.
    /// </summary>
    private void UpdateExtraUpgradeButtons()
    {
        int validIndex = 0;
        BigNumber validTotalCost = new BigNumber(0);
        int validUpgradeLevels = 0;
        BigNumber lastTotalCost = new BigNumber();
        int numValidOptions = 0;
        int maxLevelDifference;
        // -1 means no slot holds the upgrade-to-max option.
        int maxLevelDifferenceOptionIndex = -1;

        maxLevelDifference = assignedArtifact.MaxLevel - assignedArtifact.Level;

        const int MAX_OPTIONS = 3;
        int[] upgradeLevels = new int[MAX_OPTIONS];
        BigNumber[] totalCosts = new BigNumber[MAX_OPTIONS];
        for (int i = 0; i < MAX_OPTIONS; i++)
        {
            // Milestones 10, 100 and 1000; a slot that never gets a cost keeps zero and is dropped
            // later.
            upgradeLevels[i] = Mathf.RoundToInt(Mathf.Pow(10, i + 1));
            totalCosts[i] = new BigNumber();
        }

        for (int i = 0; i < upgradeLevels[MAX_OPTIONS - 1]; i++)
        {
            // After step i, lastTotalCost is the rounded cost of i + 1 levels starting at the
            // current level.
            lastTotalCost = BigNumber.Round(lastTotalCost + FormulaCalculations.CalculateUpgradeArtifactCost(assignedArtifact.Level + i, assignedArtifact.CostFactorX, assignedArtifact.CostFactorY));

            if (PlayerSystem.Instance.DisplayedRelics < lastTotalCost)
            {
                // The affordable count i becomes an option if it is at least half the pending
                // milestone or is 2 to 4. After +10, affording 57 levels gives +57 (57 >= 50) and
                // affording 30 adds nothing; with no milestone yet, affording 3 gives +3 and
                // affording 1 gives no option.
                if (i >= Mathf.RoundToInt(upgradeLevels[validIndex] * 0.5f) || (i > 1 && i < 5))
                {
                    upgradeLevels[validIndex] = i;
                    // Subtracting the unaffordable level's cost leaves the cost of exactly i
                    // levels.
                    totalCosts[validIndex] = BigNumber.Round(lastTotalCost - FormulaCalculations.CalculateUpgradeArtifactCost(assignedArtifact.Level + i, assignedArtifact.CostFactorX, assignedArtifact.CostFactorY));
                    maxLevelDifferenceOptionIndex = validIndex;
                }

                break;
            }
            else
            {
                validTotalCost = lastTotalCost;
                validUpgradeLevels = i + 1;
                // A milestone reached while still affordable: record its cost and move on to the
                // next slot.
                if (validUpgradeLevels == upgradeLevels[validIndex])
                {
                    totalCosts[validIndex] = validTotalCost;
                    validIndex++;
                }

                // adjust current valid options if upgrading to max level is a valid upgrade
                if (i == maxLevelDifference && assignedArtifact.MaxLevel != 0)
                {
                    // Steps back onto a slot recorded on this same step (the +10 slot at i = 9, or
                    // the last slot) so the max option overwrites it; otherwise the max option
                    // fills the next free slot. For example, Level 5 and MaxLevel 12 make slot 0
                    // an upgrade-to-max of +7 at i = 7.
                    if ((i < 10 && validIndex > 0) || validIndex == MAX_OPTIONS)
                    {
                        validIndex--;
                    }

                    upgradeLevels[validIndex] = i;
                    totalCosts[validIndex] = BigNumber.Round(lastTotalCost - FormulaCalculations.CalculateUpgradeArtifactCost(assignedArtifact.Level + i, assignedArtifact.CostFactorX, assignedArtifact.CostFactorY));
                    maxLevelDifferenceOptionIndex = validIndex;

                    break;
                }
            }
        }

        for (int i = 0; i < MAX_OPTIONS; i++)
        {
            // Slots still at zero cost were never filled; their counts are cleared, and the filled
            // slots, which run contiguously from 0, are counted.
            if (totalCosts[i] == BigNumber.ZERO)
            {
                upgradeLevels[i] = 0;
            }
            else
            {
                numValidOptions++;
            }
        }

        // With no options at all, the container is closed instead of showing empty buttons.
        if (numValidOptions < 1)
        {
            extraUpgradeButtonsContainer.SetActive(false);
        }

        for (int i = 0; i < extraUpgradeButtons.Length; i++)
        {
            if (i < numValidOptions)
            {
                // With more options than buttons, the lowest options are skipped: 3 options on 2
                // buttons show slots 1 and 2.
                int padding = Mathf.Max(numValidOptions - extraUpgradeButtons.Length, 0);
                extraUpgradeButtons[i].upgradeLevels = upgradeLevels[i + padding];
                // The upgrade-to-max slot uses the max format; the others read like "+10".
                if ((i + padding) == maxLevelDifferenceOptionIndex)
                {
                    extraUpgradeButtons[i].UpdateButtonText1(string.Format(Evmevan.Language.Get("ui_textformat_maxincrease", "Game"), extraUpgradeButtons[i].upgradeLevels));
                }
                else
                {
                    extraUpgradeButtons[i].UpdateButtonText1("+" + extraUpgradeButtons[i].upgradeLevels);
                }
                BigNumber totalCost = totalCosts[i + padding];
                extraUpgradeButtons[i].UpdateCostText(totalCost);

                extraUpgradeButtons[i].gameObject.SetActive(true);
            }
            else
            {
                extraUpgradeButtons[i].gameObject.SetActive(false);
            }
        }
    }

    private void UpgradeButtonClickHandler(tk2dUIItem uiItem)
    {
        BigNumber totalCost = 0;
        int upgradeLevels = uiItem.GetComponent<BuyButton>().upgradeLevels;

        // Sums the per-level costs for the clicked button's level count and rounds once at the
        // end.
        for (int i = 0; i < upgradeLevels; i++)
        {
            totalCost += FormulaCalculations.CalculateUpgradeArtifactCost(assignedArtifact.Level + i, assignedArtifact.CostFactorX, assignedArtifact.CostFactorY);
        }
        totalCost = BigNumber.Round(totalCost);

        // Requires both the displayed and the real relic balances to cover the cost, and the
        // artifact to be under its cap (MaxLevel 0 means none).
        if (totalCost <= PlayerSystem.Instance.DisplayedRelics && totalCost <= PlayerSystem.Instance.Relics && (assignedArtifact.MaxLevel == 0 || assignedArtifact.MaxLevel > assignedArtifact.Level))
        {
            // Both balances are reduced by the same amount so they stay in step.
            PlayerSystem.Instance.AddRelics(-totalCost);
            PlayerSystem.Instance.AddDisplayedRelics(-totalCost);

            MonoSingleton<ArtifactManager>.Instance.UpgradeArtifact(assignedArtifact, totalCost, upgradeLevels);

            UpdateDisplay();

            // The level-up effect is placed 67.5 units below the frame.
            Vector3 effectPosition = frameBackground.transform.position + new Vector3(0, -67.5f, 0);
            MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Artifact_LevelUp2, effectPosition, null, null, transform);
            // Counts as a use, so open extra buttons stay up for another extraButtonVisibleTime
            // seconds.
            previousUpgradeButtonClickTime = Time.time;
        }
    }

    private void UpgradeButtonLongPressHandler(tk2dUIItem uiItem)
    {
        if (uiItem.GetComponent<SpriteButton>().IsEnabled)
        {
            // Ends the pressed state on the item before the options open.
            uiItem.Exit();
            uiItem.Release();
            ShowExtraUpgradeButtons();
        }
    }

    private void UpgradeButtonDoubleClickHandler(tk2dUIItem uiItem)
    {
        if (uiItem.GetComponent<SpriteButton>().IsEnabled)
        {
            ShowExtraUpgradeButtons();
        }
    }

    private void ShowExtraUpgradeButtons()
    {
        UpdateExtraUpgradeButtons();
        extraUpgradeButtonsContainer.SetActive(true);
        previousUpgradeButtonClickTime = Time.time;
    }

    /// <summary>
    /// Swaps the enabled and disabled layers and sizes the row's bounds to the visible one, so the
    /// layout height matches what is shown.
    /// </summary>
    public void SetActive(bool active)
    {
        if (active)
        {
            enabledLayerLayout.gameObject.SetActive(true);
            disabledLayerLayout.gameObject.SetActive(false);
            uiLayout.SetBoundsHeight(enabledLayerLayout.GetBoundsHeight());
        }
        else
        {
            enabledLayerLayout.gameObject.SetActive(false);
            disabledLayerLayout.gameObject.SetActive(true);
            uiLayout.SetBoundsHeight(disabledLayerLayout.GetBoundsHeight());
        }
    }
    private void GlobalStatSystemStatsChangedHandler(Stat.Type statType)
    {
        // A change to the artifact damage percentage alters the stat descriptions, so the whole
        // row is redrawn.
        if (statType == Stat.Type.ArtifactDamageIncrease)
        {
            UpdateDisplay();
        }
    }
}
