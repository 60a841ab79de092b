using System;
using UnityEngine;
using Evmevan;

/// <summary>
/// The co-op main screen (PopUpType.COOP_MAIN): player rank and exp, the tier buttons and the level
/// selectors (one selected at a time; locked levels can't be picked), the normal/boss choice and
/// the start button, which spends the free entry or the gem cost through CoopManager.StartBattle.
/// It also opens the allies (claiming waiting thanks first), the chests (the event chests while
/// any are held) and the creature collection, with alert icons on those buttons.
/// </summary>
public class CoopMainPopUp : PopUp
{
    [Header("Player")]
    public tk2dTextMesh rankText;
    public tk2dTextMesh expText;

    [Header("Levels")]
    public TierButtonGroup tierButtonGroup;
    public CoopLevelSelector[] levelSelectors;
    public ToggleSpriteButton normalButton;
    public ToggleSpriteButton bossButton;

    [Header("Battle")]
    public BuyButton startButton;
    public tk2dTextMesh freeEntryTimeText;

    [Header("Sub pop-ups")]
    public SpriteButton alliesButton;
    public CoopAlliesPopUp alliesPopUp;
    public AlertIcon alliesAlertIcon;
    public SpriteButton chestButton;
    public CoopChestPopUp chestPopUp;
    /// <summary>Opens the event chests; the chest button shows it while any are held.</summary>
    public CoopEventChestPopUp eventChestPopUp;
    public AlertIcon chestAlertIcon;
    public SpriteButton collectionButton;
    /// <summary>Lights while the creature collection has new parts (CollectionTabUI adds its icon).</summary>
    public AlertIcon newCreaturePartAlertIcon;

    private int selectedLevel = 1;
    private bool isBoss;
    private bool isClaimingThanks;

    private static CoopManager Coop { get { return MonoSingleton<CoopManager>.Instance; } }

    public override bool Init()
    {
        if (base.Init())
        {
            for (int i = 0; i < levelSelectors.Length; i++)
            {
                CoopLevelSelector selector = levelSelectors[i];
                selector.Init(i + 1);
                selector.OnClick += () => SelectLevel(selector.SelectorLevel);
            }
            if (tierButtonGroup != null)
            {
                for (int i = 0; i < tierButtonGroup.tierButtons.Length; i++)
                {
                    TierButton tierButton = tierButtonGroup.tierButtons[i];
                    tierButton.OnClick += () => SelectTier(tierButton.tierNum);
                }
            }
            if (normalButton != null) { normalButton.OnClick += () => SetBoss(false); }
            if (bossButton != null) { bossButton.OnClick += () => SetBoss(true); }
            startButton.OnClick += StartButtonClickHandler;
            if (alliesButton != null) { alliesButton.OnClick += AlliesButtonClickHandler; }
            if (chestButton != null) { chestButton.OnClick += ChestButtonClickHandler; }
            if (collectionButton != null) { collectionButton.OnClick += CollectionButtonClickHandler; }
            Coop.OnChestsChanged += UpdateAlertIcons;
            Coop.OnThanksClaimed += UpdateAlertIcons;
            return true;
        }
        return false;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        if (!Coop.IsLevelUnlocked(selectedLevel))
        {
            selectedLevel = Mathf.Clamp(Coop.UnlockedLevel, 1, Mathf.Max(1, levelSelectors.Length));
        }
        UpdatePlayerInfo();
        UpdateTierButtons();
        UpdateLevelSelectors();
        UpdateStartButton();
        UpdateAlertIcons();
    }

    private void Update()
    {
        UpdateStartButton();
    }

    #region Selection
    /// <summary>Selects an unlocked level; a locked one is refused.</summary>
    public bool SelectLevel(int level)
    {
        if (!Coop.IsLevelUnlocked(level))
        {
            return false;
        }
        selectedLevel = level;
        UpdateLevelSelectors();
        return true;
    }

    public void SetBoss(bool boss)
    {
        isBoss = boss;
        UpdateLevelSelectors();
    }

    public void SelectTier(int tier)
    {
        if (tier <= 0)
        {
            return;
        }
        Coop.SelectTier(tier);
        if (!Coop.IsLevelUnlocked(selectedLevel))
        {
            selectedLevel = Mathf.Max(1, Coop.UnlockedLevel);
        }
        UpdateTierButtons();
        UpdateLevelSelectors();
    }
    #endregion

    #region Handlers
    private void StartButtonClickHandler()
    {
        StartBattle();
    }

    /// <summary>
    /// Starts the selected battle: the free entry when ready, else the gem cost (a short purse
    /// opens the not-enough-gems pop-up). The pop-up closes when the battle starts.
    /// </summary>
    public bool StartBattle()
    {
        bool free = Coop.IsFreeEntryAvailable;
        if (!free && (int)PlayerSystem.Instance.Gems < Coop.entryGemCost)
        {
            MonoSingleton<UIManager>.Instance.ShowNotEnoughGemPopUp(Coop.entryGemCost);
            return false;
        }
        if (!Coop.StartBattle(selectedLevel, isBoss, !free))
        {
            return false;
        }
        HidePopUp(true);
        return true;
    }

    private void AlliesButtonClickHandler()
    {
        if (isClaimingThanks)
        {
            return;
        }
        if (!Coop.HasNotification)
        {
            alliesPopUp.ShowPopUp();
            return;
        }
        // Waiting thanks are claimed first so the pop-up shows them.
        isClaimingThanks = true;
        Coop.ClaimThanks(success =>
        {
            isClaimingThanks = false;
            UpdatePlayerInfo();
            UpdateAlertIcons();
            alliesPopUp.ShowPopUp();
        });
    }

    private void ChestButtonClickHandler()
    {
        (Coop.UnopenedEventChests > 0 ? eventChestPopUp : chestPopUp).ShowPopUp();
    }

    private void CollectionButtonClickHandler()
    {
        MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.CUSTOM_CREATURE_DETAILS);
    }
    #endregion

    #region Display
    private void UpdatePlayerInfo()
    {
        int level = Coop.PlayerLevel;
        if (rankText != null)
        {
            rankText.SetText(level.ToString());
        }
        if (expText != null)
        {
            int from = Coop.GetExpForLevel(level);
            int to = Coop.GetExpForLevel(level + 1);
            expText.SetText(string.Format("{0}/{1}", Coop.Exp - from, to - from));
        }
    }

    private void UpdateTierButtons()
    {
        if (tierButtonGroup == null)
        {
            return;
        }
        for (int i = 0; i < tierButtonGroup.tierButtons.Length; i++)
        {
            TierButton tierButton = tierButtonGroup.tierButtons[i];
            // Only reached tiers are shown (a tier of 0 hides the button); re-enabling refreshes
            // its text and selection graphic.
            tierButton.tierNum = i + 1 <= Coop.CoopTier ? i + 1 : 0;
            tierButton.gameObject.SetActive(false);
            tierButton.gameObject.SetActive(true);
        }
    }

    private void UpdateLevelSelectors()
    {
        int tier = Coop.SelectedTier;
        for (int i = 0; i < levelSelectors.Length; i++)
        {
            CoopLevelSelector selector = levelSelectors[i];
            int level = selector.SelectorLevel;
            // A battle of tier n fights the monster of tier n - 1's levels (CoopGameManager), so its selector shows that one.
            selector.UpdateMonster(isBoss, tier - 1);
            selector.SetLocked(!Coop.IsLevelUnlocked(level));
            // A selector shows its selection frame while disabled.
            selector.IsEnabled = level != selectedLevel;
            selector.SetRecommended(tier == Coop.CoopTier && level == Coop.UnlockedLevel);
        }
        if (normalButton != null) { normalButton.IsEnabled = isBoss; }
        if (bossButton != null) { bossButton.IsEnabled = !isBoss; }
    }

    private void UpdateStartButton()
    {
        bool free = Coop.IsFreeEntryAvailable;
        if (free)
        {
            startButton.UpdateZeroCostText(Language.Get("ui_text_free", GameMessageCategory.Game));
        }
        else
        {
            startButton.UpdateCostText(Coop.entryGemCost);
        }
        if (freeEntryTimeText != null)
        {
            freeEntryTimeText.gameObject.SetActiveWithCheck(!free);
            if (!free)
            {
                TimeSpan left = Coop.FreeEntryTimeRemaining;
                freeEntryTimeText.SetText(string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds));
            }
        }
    }

    private void UpdateAlertIcons()
    {
        if (chestAlertIcon != null) { chestAlertIcon.SetActive(Coop.HasNewChests); }
        if (alliesAlertIcon != null) { alliesAlertIcon.SetActive(Coop.HasNotification); }
    }
    #endregion

    private void OnDestroy()
    {
        if (MonoSingleton<CoopManager>.isInstanceReady)
        {
            Coop.OnChestsChanged -= UpdateAlertIcons;
            Coop.OnThanksClaimed -= UpdateAlertIcons;
        }
    }
}
