using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The monthly event's screen, the skill tree's twin (UIManager pauses the game behind it): the
/// rune card, a BingoItemUI per cell of MonthlySkillManager's card and the final rune's
/// UpgradeBingoItemUI, the stats the lit runes give, the jade bar of the monthly level and the jade
/// lootbox. The activate button spends a rune point on the next rune; the lootbox acknowledges the
/// jade levels gained and opens a chest of the card's completed lines. Shown to a player who has
/// collected rune points, it awakens the king mount.
/// </summary>
public class MonthlyTreeManager : MonoSingleton<MonthlyTreeManager>
{
    public GameObject monthlyTreeObject;

    [Header("Rune card")]
    public BingoItemUI bingoItemPrefab;
    public Transform bingoItemsContainer;
    public float bingoItemSpacing = 64f;
    public UpgradeBingoItemUI upgradeBingoItem;
    public AttributesUI attributesUI;
    public SpriteButton activateButton;
    public tk2dTextMesh skillPointsText;

    [Header("Jade")]
    public AncientJadeProgressBarUi jadeProgressBar;
    public AncientJadeLootbox jadeLootbox;

    public SpriteButton closeButton;

    public event Action OnShown;

    public event Action OnHidden;

    readonly List<BingoItemUI> bingoItems = new List<BingoItemUI>();

    void Start()
    {
        closeButton.OnClick += Hide;
        activateButton.OnClick += ActivateButtonClickHandler;
        jadeLootbox.button.OnClick += LootboxClickHandler;
        // The scarab's alert counts the rune points as they are earned and spent.
        MonoSingleton<MonthlySkillManager>.Instance.OnSkillPointsUpdated += MonoSingleton<UIManager>.Instance.ancientScarabButton.UpdateAlertText;
    }

    public void Show()
    {
        BingoCard<MonthlySkillManager.MonthlySkill> card = MonoSingleton<MonthlySkillManager>.Instance.MonthlyBingoCard;
        // Before the month's card is dealt (the MONTHLY_GENE preparation) there is nothing to show.
        if (card == null)
        {
            return;
        }
        // Each month brings a new card, so the cells take its runes on every showing.
        for (int i = 0; i < card.ItemCount; i++)
        {
            if (i == bingoItems.Count)
            {
                bingoItems.Add(Instantiate(bingoItemPrefab, bingoItemsContainer));
                bingoItems[i].transform.localPosition = new Vector3(i % card.Width, -(i / card.Width), 0f) * bingoItemSpacing;
            }
            bingoItems[i].AssignMonthlySkill(card.GetItem(i));
            bingoItems[i].Init();
        }
        upgradeBingoItem.Init();
        attributesUI.Init();
        jadeProgressBar.InitProgressBar();
        UpdateUI();

        monthlyTreeObject.SetActive(true);
        AwakenKingMount();

        OnShown?.Invoke();
    }

    public void Hide()
    {
        monthlyTreeObject.SetActive(false);

        OnHidden?.Invoke();
    }

    void ActivateButtonClickHandler()
    {
        if (MonoSingleton<MonthlySkillManager>.Instance.ActivateNextSkill() == null)
        {
            return;
        }

        // A boosting rune raises the runes of its line too, so every cell is redrawn.
        for (int i = 0; i < bingoItems.Count; i++)
        {
            bingoItems[i].UpdateUI();
        }
        upgradeBingoItem.UpdateUI();
        UpdateUI();
    }

    void LootboxClickHandler()
    {
        jadeProgressBar.ClearNewLevels();

        RewardItemData reward = MonoSingleton<MonthlySkillManager>.Instance.OpenChest();
        if (reward != null)
        {
            MonoSingleton<RewardManager>.Instance.GiveReward(reward);
            PlayerSystem.Instance.SyncDisplayedGems();
            jadeLootbox.PlayOpenChestEffect(() => jadeLootbox.PlayCloseChestEffect());
        }
        UpdateUI();
    }

    void UpdateUI()
    {
        MonthlySkillManager monthly = MonoSingleton<MonthlySkillManager>.Instance;

        skillPointsText.SetText(monthly.SkillPoints.ToString());
        activateButton.IsEnabled = monthly.SkillPoints > 0;
        attributesUI.UpdateItems();

        jadeLootbox.ToggleAlertIcon(monthly.ChestsAvailable > 0);
        jadeLootbox.SetAlertText(monthly.ChestsAvailable.ToString());
    }

    /// <summary>
    /// The king mount comes to a player who has collected rune points this month and owns none yet,
    /// once CheckMount holds. It is owned before CheckMount raises the eligibility stat, so the
    /// scarab's reminder, which that stat refreshes, stops asking for the awakening.
    /// </summary>
    void AwakenKingMount()
    {
        KingMountManager kingMount = MonoSingleton<KingMountManager>.Instance;
        if (kingMount.HasKingMount || MonoSingleton<MonthlySkillManager>.Instance.MonthlyCollectedSkillPoints == 0)
        {
            return;
        }

        kingMount.HasKingMount = true;
        kingMount.HasKingMount = kingMount.IsKingMountActive = kingMount.CheckMount();
        if (kingMount.HasKingMount)
        {
            kingMount.LandSequence();
        }
    }
}
