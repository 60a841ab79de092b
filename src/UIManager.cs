/*
 * Runs the game's HUD, bottom menu and side buttons as a scene singleton. Start binds button
 * clicks and system events. LoadAsyncCoroutine then fetches the object pools and initialises each
 * menu list, one frame apart. Other systems keep currency, damage, timer and monster readouts
 * current through the event handlers and the public Update* methods. Left-side offer and event
 * buttons and right-side buttons are tracked in private lists, and a button's position in its list
 * decides its Y slot; the Show/Hide helpers edit those lists and re-lay out the rest with DOTween.
 * The side panels slide out on demand and retract after five seconds, using timers that Update
 * advances, and Escape is routed to the topmost open layer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using Evmevan;


/// <summary>
/// Other code reaches this component through MonoSingleton&lt;UIManager&gt;.Instance, and
/// ShowGemExplosionEffect below does the same on itself.
/// </summary>
public class UIManager : MonoSingleton<UIManager>
{
    //=========================================================================
    // Member variables
    //=========================================================================

    // Reference Assignment
    public Camera uiCamera;
    public ObjectLayer uiLayer;
    public GameObject uiContainer;

    // HUD
    [Header("HUD")]
    public IconText playerGoldText;
    public IconText playerGemText;
    public IconText playerRelicText;
    /// <summary>
    /// Number of seconds after the last ShowPlayerGemText or ShowPlayerRelicText call before Update
    /// hides both HUD texts and uiGemMask again.
    /// </summary>
    public float playerGemTextShowDuration;
    public tk2dUIProgressBar monsterHealthBar;
    public tk2dTextMesh monsterHealthText;
    public tk2dUIMultipleProgressBar monsterCooldownBar;
    public tk2dTextMesh monsterTimerText;
    public Transform bossObstacle;
    public ProgressRuler progressRuler;
    public tk2dSprite goldIcon;
    public tk2dTextMesh prestigeText;
    public SpriteButton leaveBossButton;
    public SpriteButton fightBossButton;
    public SpriteButton leaveDungeonButton;
    public SpriteButton reconnectTournamentButton;
    public BurrowCrabLaunchButton launchBurrowCrabButton;
    public AncientScarabButton ancientScarabButton;

    // Menu
    [Header("Menu")]
    public Transform uiMenu;
    public Transform uiMenuButtonIcon;
    public SpriteButton settingsMenuButton;
    public tk2dSprite settingsMenuButtonIconSprite;
    public SpriteButton upgradeMenuButton;
    public tk2dUILayout uiLayoutMenuBar;
    public Transform layoutSkillBarTransform;
    public tk2dUILayout layoutMenuContent;
    public GameObject menuContentObject;
    public MenuTabButton[] uiMenuTabButtons;
    public GameObject uiOuter;
    public GameObject uiPlayerCreatureList;
    public GameObject uiAutoCreatureList;
    public GameObject uiPowerUpList;
    public GameObject uiArtifactList;
    public GameObject uiShop;
    public GameObject uiGemMask;
    public IconText playerGemText2;
    public IconText playerRelicsText2;
    public BuyArtifactButton buyArtifactButton;
    public tk2dTextMesh queenDpsText;
    public tk2dTextMesh crabDamageText;
    public tk2dTextMesh totalDpsText;
    /// <summary>
    /// Local Y that ShowMenu gives uiMenu. Start also uses it as the base height when it sizes
    /// layoutMenuContent.
    /// </summary>
    public float menuHeight;
    public UnityEngine.UI.Text playerNameText;
    public CustomCreatureUI playerCustomCreatureUI;

    public SpriteButton skillTreeButton;
    public SkillTreeManager skillTreeManager;
    public MonthlyTreeManager monthlyTreeManager;

    // Side Buttons
    [Header("Side Buttons")]
    public SpriteButton dailyDungeonButton;
    public SpriteButton monsterGoldBoostButton;
    public EvmevanCrabOfferButton evmevanCrabOfferButton;
    public PearlValuePackOfferButton pearlValuePackOfferButton;
    public TournamentSideButton joinTournamentButton;
    public SpriteButton garnetGemsPackOfferButton;
    public VipSubscriptionOfferButton vipSubscriptionOfferButton;
    public ButterflyEventButton butterflyEventButton;
    public SpriteButton coopButton;
    public SpriteButton gemsPackOfferButton;
    public SpriteButton idolQuestButton;
    public SpriteButton superBundleOfferButton;
    public ValuePackOfferButton valuePackOfferButton;
    public ValuePackOfferButton firstGeneValuePackOfferButton;
    public ValuePackOfferButton firstConchValuePackOfferButton;
    public SpriteButton leftShowMoreButton;
    public SpriteButton rightShowMoreButton;
    public Transform offerButtonParent;
    public Transform rightSideButtonContainer;
    public Transform rightSideEventButtonParent;
    /// <summary>
    /// Offer buttons currently placed in the left column. A button's index is its slot counted
    /// below the event buttons, so removing or inserting an entry means the later entries must be
    /// moved.
    /// </summary>
    private List<Transform> leftSideOfferButtonsList = new List<Transform>();
    /// <summary>
    /// Event buttons in the left column, stacked above the offer buttons. When the idol quest and
    /// scarab buttons are both enabled they share the top row, and the layout code subtracts one
    /// from the event count.
    /// </summary>
    private List<Transform> leftSideEventButtonsList = new List<Transform>();
    /// <summary>
    /// Right-column buttons, newest first. ShowRightSideButton inserts at index 0 and then places
    /// entry i at Y -325 - 120*i.
    /// </summary>
    private List<Transform> rightSideButtonsList = new List<Transform>();
    /// <summary>
    /// Offer buttons that arrived while the left column was at capacity. HideLeftSideOfferButton
    /// dequeues them one at a time as slots free up.
    /// </summary>
    private Queue<Transform> offerButtonsFullQueue = new Queue<Transform>();
    /// <summary>
    /// Set to true only when the offer panel's slide-in tween completes, and set to false by
    /// HideOfferButtons. Click handlers use it to decide whether a tap only reveals the panel or
    /// opens a pop-up.
    /// </summary>
    private bool offerButtonState = false;
    private bool isOfferCounting = false;
    /// <summary>
    /// Seconds the offer panel has stayed out while isOfferCounting is true. Update retracts the
    /// panel once this passes 5.
    /// </summary>
    private float offerTimer = 0f;
    /// <summary>
    /// Counterpart of offerButtonState for the right-side panel. It is set in the slide-in
    /// OnComplete and cleared by HideRightSideEventButtons.
    /// </summary>
    private bool rightEventButtonState = false;
    private bool isEventCounting = false;
    /// <summary>
    /// Update advances this while isEventCounting is true and retracts the right panel after 5
    /// seconds.
    /// </summary>
    private float eventTimer = 0f;

    // Camera Anchors
    [Header("Camera Anchors")]
    public tk2dCameraAnchor topCameraAnchor;
    public tk2dCameraAnchor bottomCameraAnchor;
    public tk2dCameraAnchor leftCameraAnchor;
    public tk2dCameraAnchor rightCameraAnchor;
    public tk2dCameraAnchor progressRulerCameraAnchor;
    /// <summary>
    /// Resting anchor offsets, captured in Awake. ToggleUI tweens each anchor to one of these plus
    /// a hide delta, so repeated toggles return to the same place instead of drifting.
    /// </summary>
    private Vector2 topCameraInitialOffset;
    private Vector2 bottomCameraInitialOffset;
    private Vector2 leftCameraInitialOffset;
    private Vector2 rightCameraInitialOffset;
    private Vector2 progressRulerCameraInitialOffset;

    // Alert Icons
    [Header("Alert Icons")]
    public AlertIcon menuButtonAlertIcon;
    public AlertIcon crabTabAlertIcon;
    public AlertIcon queenTabAlertIcon;
    public AlertIcon powerupTabAlertIcon;
    public AlertIcon settingsButtonAlertIcon;
    public AlertIcon skillTreeAlertIcon;
    public AlertIcon vipSubscriptionAlertIcon;
    public AlertIcon newCreaturePartAlertIcon;

    /// <summary>
    /// ShowMenu shows every icon in this array and HideMenu hides them all.
    /// </summary>
    public AlertIcon[] menuTabButtonAlertIcons;

    // Others
    [Header("Others")]
    public tk2dBaseSprite whiteOverlay;
    public tk2dBaseSprite blackOverlay;
    public CrabUnlockedMessage crabUnlockedMessage;
    public BossMessage bossMessage;
    public GameObject processingOverlay;
    public SlidingMessage slidingMessage;
    public SlidingMessage slidingMessage2;
    public NewArtifactEffect newArtifactEffect;
    public ClaimAchievementGemEffect gemExplosionEffect;
    public OfflineGoldEffect offlineGoldEffect;
    public ReceiveGemEffect receiveGemEffect;
    public ReceiveRewardEffect receiveRewardEffect;
    public ReceiveTournamentRewardEffect receiveTournamentRewardEffect;
    public CrystalExplosionEffect crystalExplosionEffect;
    public SkillPointExplosionEffect skillPointExplosionEffect;
    public ReceiveTournamentRewardEffect receiveRewardGravityEffect;
    public ConchExplosionEffect conchExplosionEffect;
    public Transform displayTextContainerWhenMenuClosed;
    public Transform displayTextContainerWhenMenuOpened;
    /// <summary>
    /// HideMenu and ShowMenu reparent this container between the two holders above, so the stacked
    /// display texts follow the menu's state.
    /// </summary>
    public Transform displayTextContainer;
    /// <summary>
    /// Gate checked at the top of every Display* floating-text method; ToggleEffects sets it.
    /// </summary>
    public bool showFloatingText;
    bool isMenuOpen = false;
    /// <summary>
    /// Index into uiMenuTabButtons that ShowMenu re-clicks so the menu reopens on the same tab.
    /// Index 4 is the shop tab, which HideAllMenuList checks.
    /// </summary>
    int lastOpenedMenuIndex = 0;

    // Member variables
    ObjectPool displayTextObjectPool;
    /// <summary>
    /// Time.time of the latest gem or relic reveal; Update compares it against
    /// playerGemTextShowDuration.
    /// </summary>
    float playerGemTextLastShowTime = 0;
    ObjectPool damageTextPool;
    ObjectPool criticalDamageTextPool;
    ObjectPool dodgeTextPool;
    ObjectPool blockTextPool;
    ObjectPool coinAmountPool;
    /// <summary>
    /// Active display-text entries in stacking order. Entry i sits at local Y i*75, and
    /// CheckDisplayText drops entries that have deactivated.
    /// </summary>
    List<DisplayTextWithTimer> displayTextList = new List<DisplayTextWithTimer>();


    //=========================================================================
    // Public methods
    //=========================================================================
    public bool IsBackButtonEnabled { get; set; }

    //-------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();

        // The offsets are read here, before any ToggleUI tween can move the anchors, so they hold
        // the layout's designed positions.
        topCameraInitialOffset = topCameraAnchor.AnchorOffsetPixels;
        bottomCameraInitialOffset = bottomCameraAnchor.AnchorOffsetPixels;
        leftCameraInitialOffset = leftCameraAnchor.AnchorOffsetPixels;
        rightCameraInitialOffset = rightCameraAnchor.AnchorOffsetPixels;
        progressRulerCameraInitialOffset = progressRulerCameraAnchor.AnchorOffsetPixels;
    }

    //-------------------------------------------------------------------------
    void Start()
    {
        #region Bindings
        // Escape handling starts enabled. Only the processing overlay methods change this flag
        // afterwards.
        IsBackButtonEnabled = true;

        // Setup Menu Tab Selection
        uiMenuTabButtons[0].OnClick += ShowPlayerCreatureUpgradeList;
        uiMenuTabButtons[1].OnClick += ShowAutoCreatureUpgradeList;
        uiMenuTabButtons[2].OnClick += ShowPowerUpUpgradeList;
        uiMenuTabButtons[3].OnClick += ShowArtifactUpgradeList;
        uiMenuTabButtons[4].OnClick += ShowShopList;

        // Setup Buttons
        settingsMenuButton.OnClick += ShowMenuPopUp;
        upgradeMenuButton.OnClick += ToggleMenu;
        skillTreeButton.OnClick += SkillTreeButtonClickHandler;
        ancientScarabButton.OnClick += AncientScarabButtonClickHandler;

        // Setup Player
        PlayerSystem.Instance.OnDisplayedGoldUpdated += GoldUpdatedHandler;
        PlayerSystem.Instance.OnDisplayedGemsUpdated += GemUpdatedHandler;
        PlayerSystem.Instance.OnDisplayedRelicsUpdated += RelicsUpdatedHandler;
        PlayerSystem.Instance.OnNameChanged += PlayerNameChangedHandler;

        MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureUpdated += PlayerCustomCreatureUpdatedHandler;

        // Setup Player Creature
        PlayerCreatureSystem.Instance.OnAverageStatsRecalculated += CrabDamageRecalculatedHandler;

        // Setup AutoCreature
        AutoCreatureSystem.Instance.OnTotalAutoCreatureDPSRecalculated += QueenDPSRecalculatedHandler;

        // Setup Game Manager
        GameManager.Instance.OnGamePaused += GameManagerGamePausedHandler;
        GameManager.Instance.OnGameResumed += GameManagerResumedHandler;

        skillTreeManager.OnShown += SkillTreeManagerShownHandler;
        skillTreeManager.OnHidden += SkillTreeManagerHiddenHandler;
        monthlyTreeManager.OnShown += MonthlyTreeManagerShowHandler;
        monthlyTreeManager.OnHidden += MonthlyTreeManagerHiddenHandler;
        // A premium spawn slides the whole right-side container out to X 150 and brings it back to
        // X 0 when the spawn ends.
        MonoSingleton<EventBugManager>.Instance.OnPremiumSpawnBegin += () => { MinimizeRightSideIcons(true); };
        MonoSingleton<EventBugManager>.Instance.OnPremiumSpawnEnded += () => { MaximizeRightSideIcons(true); };

        // Setup game mode buttons
        leaveBossButton.OnClick += LeaveBossButtonClickHandler;
        fightBossButton.OnClick += FightBossButtonClickHandler;
        leaveDungeonButton.OnClick += LeaveDungeonButtonClickHandler;
        reconnectTournamentButton.OnClick += ReconnectTournamentButton_OnClick;

        // Bind side buttons
        dailyDungeonButton.OnClick += DailyDungeonButtonClickHandler;
        // Offer-button taps go through OfferButtonParentClickHandler. If the panel is retracted,
        // the first tap only slides it out, and a tap on a button that is already out opens that
        // button's pop-up.
        evmevanCrabOfferButton.OnClick += () => { OfferButtonParentClickHandler(PopUpManager.PopUpType.EVMEVAN_CRAB_LIMITED_OFFER_PROMO); };
        vipSubscriptionOfferButton.OnClick += () => { OfferButtonParentClickHandler(PopUpManager.PopUpType.VIP_PACK_OFFER_PROMO); };
        joinTournamentButton.OnClick += TournamentButtonClickHandler;
        coopButton.OnClick += CoopButtonClickHandler;
        monsterGoldBoostButton.OnClick += MonsterGoldBoostButtonClickHandler;
        pearlValuePackOfferButton.OnClick += () => { OfferButtonParentClickHandler(PopUpManager.PopUpType.PEARL_VALUE_PACK_LIMITED_OFFER); };
        garnetGemsPackOfferButton.OnClick += () => { OfferButtonParentClickHandler(PopUpManager.PopUpType.GARNET_GEMS_PACK_LIMITED_OFFER); };
        gemsPackOfferButton.OnClick += () => { OfferButtonParentClickHandler(PopUpManager.PopUpType.GEMS_PACK_LIMITED_OFFER); };
        // The idol quest button skips the panel logic and opens its pop-up directly.
        idolQuestButton.OnClick += () => { MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.IDOLQUEST); };
        superBundleOfferButton.OnClick += () => { OfferButtonParentClickHandler(PopUpManager.PopUpType.SUPER_BUNDLE_OFFER); };
        // With isShowMore set to true, a tap while the panel is out only restarts the auto-hide
        // timer, so the pop-up type given here is not shown. A tap while the panel is retracted
        // slides it out.
        leftShowMoreButton.OnClick += () => { OfferButtonParentClickHandler(PopUpManager.PopUpType.EVMEVAN_CRAB_LIMITED_OFFER, true); };
        rightShowMoreButton.OnClick += () => { ShowRightSideEventButtons(); };
        // The generic value-pack button passes isFirstGeneOrConch as false. The pop-up type
        // actually shown is then chosen in ValuePackOfferButtonClickHandler from the active
        // promotion's product id.
        valuePackOfferButton.OnClick += () => { OfferButtonParentClickHandler(PopUpManager.PopUpType.VALUEPACK_GENE1, false, false, true); };
        firstGeneValuePackOfferButton.OnClick += () => { OfferButtonParentClickHandler(PopUpManager.PopUpType.VALUEPACK_GENE1, false, true, true); };
        firstConchValuePackOfferButton.OnClick += () => { OfferButtonParentClickHandler(PopUpManager.PopUpType.VALUEPACK_CONCH1, false, true, true); };
        butterflyEventButton.OnClick += EventButtonClickHandler;

        // This is a one-shot subscription: OnProgressUpdatedEventAlert unsubscribes itself once
        // progress reaches 150.
        PlayerSystem.Instance.OnProgressUpdated += OnProgressUpdatedEventAlert;
        #endregion

        // Setup
        var cameraRect = uiCamera.GetViewportRect2D();

        uiLayoutMenuBar.FitToCamera(uiCamera, Tk2dExtensions.CameraFitMode.StretchHorizontal);
        layoutMenuContent.FitToCamera(uiCamera, Tk2dExtensions.CameraFitMode.StretchHorizontal);

        // The menu height is menuHeight plus the gap between the content's top edge and the
        // viewport bottom, clamped to 0..110. For example, menuHeight 600 and a gap of 150 clamp
        // to 600 + 110 = 710, and the content bottom is set 710 below its top. A negative gap adds
        // 0.
        var menuBottom = menuHeight + Mathf.Clamp(layoutMenuContent.GetBoundsTop() - cameraRect.yMin, 0, 110);
        layoutMenuContent.SetBoundsBottom(layoutMenuContent.GetBoundsTop() - menuBottom);

        //HUD
        whiteOverlay.gameObject.SetActive(false);
        blackOverlay.gameObject.SetActive(false);
        crabTabAlertIcon.SetActive(false);

        //Side Buttons
        vipSubscriptionAlertIcon.SetActive(false);

        // The method is invoked by name every 0.5 seconds, starting after 0.5 seconds. Renaming
        // CheckDisplayText would stop the display texts from restacking and no compiler error
        // would report it.
        InvokeRepeating("CheckDisplayText", 0.5f, 0.5f);
    } // end Start

    //-------------------------------------------------------------------------
    public IEnumerator LoadAsyncCoroutine()
    {
        displayTextObjectPool = ObjectPoolManager.Instance.GetPool("DisplayText");
        damageTextPool = ObjectPoolManager.Instance.GetPool("DamageNumber");
        criticalDamageTextPool = ObjectPoolManager.Instance.GetPool("CriticalDamageNumber");
        dodgeTextPool = ObjectPoolManager.Instance.GetPool("DodgeText");
        blockTextPool = ObjectPoolManager.Instance.GetPool("BlockText");
        coinAmountPool = ObjectPoolManager.Instance.GetPool("CoinAmount");

        yield return null;

        uiPlayerCreatureList.GetComponent<PlayerCreatureUpgradeList>().Init();

        yield return null;

        uiAutoCreatureList.GetComponent<AutoCreatureUpgradeList>().Init();

        yield return null;

        uiPowerUpList.GetComponent<PowerUpUpgradeList>().Init();

        yield return null;

        uiArtifactList.GetComponent<ArtifactUpgradeList>().Init();

        yield return null;

        uiShop.GetComponent<ShopMenuList>().Init();

        yield return null;

        idolQuestButton.GetComponent<IdolQuestSpriteButton>().Init();

        yield return null;

        ancientScarabButton.GetComponent<AncientScarabButton>().Init();

        yield return null;

        butterflyEventButton.Init();

        yield return null;

        skillTreeManager.Load();

        // Misc setup
        ShowPlayerCreatureUpgradeList();
        HideMenu();
        // Passing false snaps the right-side container to X 0 with no tween.
        MaximizeRightSideIcons(false);
    } // end LoadAsyncCoroutine

    //-------------------------------------------------------------------------
    void Update()
    {
        // Player Gem Text
        if (playerGemTextLastShowTime + playerGemTextShowDuration < Time.time)
        {
            playerGemText.gameObject.SetActiveWithCheck(false);
            playerRelicText.gameObject.SetActiveWithCheck(false);
            uiGemMask.SetActiveWithCheck(false);
        }

        // The timer only runs while the offer panel is out. HideOfferButtons resets it and clears
        // isOfferCounting, so the retract is triggered once per reveal.
        if (isOfferCounting)
        {
            offerTimer += Time.deltaTime;
            if (offerTimer > 5f)
            {
                HideOfferButtons();
            }
        }

        if (isEventCounting)
        {
            eventTimer += Time.deltaTime;
            if (eventTimer > 5f)
            {
                HideRightSideEventButtons();
            }
        }

        // Escape is resolved by priority: the skill tree first, then the share preview, then the
        // topmost pop-up, then the open menu, and finally the quit dialog. Each press handles one
        // layer only.
        if (IsBackButtonEnabled && Input.GetKeyDown(KeyCode.Escape))
        {
            if(MonoSingleton<SkillTreeManager>.Instance.IsSkillTreeActive)
            {
                MonoSingleton<SkillTreeManager>.Instance.Hide();
            }
            // Only cancel the share object when its preview camera is active in the scene,
            //      otherwise a null reference error is raised.
            else if (GameManager.Instance.facebookShareObject != null && GameManager.Instance.facebookShareObject.previewCamera.gameObject.activeInHierarchy)
            {
                GameManager.Instance.facebookShareObject.CancelPopUp();
            }
            else if (PopUpManager.Instance.StackCount > 0)
            {
                var popUp = PopUpManager.Instance.PeekStack();
                // A pop-up that cannot be cancelled absorbs the press, and the menu and quit
                // checks below are not reached.
                if (popUp.isCancellable)
                {
                    popUp.CancelPopUp();
                }
            }
            else if (CheckIsMenuOpen())
            {
                HideMenu();
            }
            else
            {
                // Shows a native two-button dialog, and the result goes to onQuitReturned.
                PluginAgent.Instance.callDialogBox("", Language.Get("ui_text_quitmessage", "Game"), Language.Get("ui_text_ok", "Game"), Language.Get("ui_text_cancel", "Game"), onQuitReturned, true);
            }
        }
    } //end Update

    /// <summary>
    /// Only a confirmed dialog saves the game before quitting; cancelling does nothing.
    /// </summary>
    private void onQuitReturned(bool _yes)
    {
        if (_yes)
        {
            GameManager.Instance.SaveGame(false);
            Application.Quit();
        }
    }

    /// <summary>
    /// Pushes every HUD value again from the current system state. PrestigeReset uses it after
    /// clearing the UI.
    /// </summary>
    public void RefreshAllUI()
    {
        UpdateProgress((int)PlayerSystem.Instance.Progress);
        UpdatePlayerGoldText(PlayerSystem.Instance.DisplayedGold);
        UpdatePlayerGemText(PlayerSystem.Instance.DisplayedGems);
        UpdatePlayerRelicsText(PlayerSystem.Instance.DisplayedRelics);
        UpdateBuyArtifactButton();
        UpdatePlayerCreatureAverageDamage();
        UpdateAutoCreatureTotalDPS();
        UpdatePlayerName(PlayerSystem.Instance.Name);
        UpdatePrestigeText(PlayerSystem.Instance.PrestigeCount);
        UpdatePlayerCustomCreatureUI();
        // UpdatePlayerGemText and UpdatePlayerRelicsText above each reveal their HUD text, so
        // these three lines hide the texts and the mask again straight away.
        playerGemText.gameObject.SetActiveWithCheck(false);
        playerRelicText.gameObject.SetActiveWithCheck(false);
        uiGemMask.SetActiveWithCheck(false);
        UpdateLaunchBurrowCrabButton();
        // ShowOfferButtons returns early when no offer buttons are listed, and
        // ShowRightSideEventButtons does the same for an empty right column.
        ShowOfferButtons();
        ShowRightSideEventButtons(true);
    } // end RefreshAllUI

    //-------------------------------------------------------------------------
    public void UpdateProgress(int progress)
    {
        progressRuler.SetProgress(progress);
    } //end UpdateProgress

    public void MoveProgressRuler(int moveProgress = 1, float tweenDuration = 1.0f)
    {
        progressRuler.MoveRulerForward(moveProgress, tweenDuration);
    } // end MoveProgressRuler

    public void UpdatePlayerGoldText(BigNumber gold)
    {
        playerGoldText.SetText(gold.ToGameDisplayString(true));
    } //end UpdatePlayerGoldText

    /// <summary>
    /// Writes the value to both the HUD text and the menu copy (playerGemText2). The HUD reveal
    /// also restarts the timeout that Update enforces.
    /// </summary>
    public void UpdatePlayerGemText(int gem)
    {
        playerGemText.SetText(gem.ToString());
        ShowPlayerGemText();
        playerGemText2.SetText(gem.ToString());
    } //end UpdatePlayerGemText

    /// <summary>
    /// Gems and relics share one HUD slot under uiGemMask, so showing one turns the other off.
    /// </summary>
    public void ShowPlayerGemText()
    {
        uiGemMask.SetActiveWithCheck(true);
        playerRelicText.gameObject.SetActiveWithCheck(false);
        playerGemText.gameObject.SetActiveWithCheck(true);
        playerGemTextLastShowTime = Time.time;
    } // end ShowPlayerGemText

    public void UpdatePlayerRelicsText(BigNumber relic)
    {
        playerRelicText.SetText(relic.ToGameDisplayString(true));
        ShowPlayerRelicText();
        playerRelicsText2.SetText(relic.ToGameDisplayString(true));
    } //end UpdatePlayerRelicsText

    public void ShowPlayerRelicText()
    {
        uiGemMask.SetActiveWithCheck(true);
        playerGemText.gameObject.SetActiveWithCheck(false);
        playerRelicText.gameObject.SetActiveWithCheck(true);
        playerGemTextLastShowTime = Time.time;
    } // end ShowPlayerRelicText

    public void PlayGoldReceivedAnimation()
    {
        // The tween's id is goldIcon itself. The IsTweening check therefore lets a burst of gold
        // pickups start only one pulse at a time instead of stacking scales.
        if (!DOTween.IsTweening(goldIcon))
        {
            // Scales up to 1.2 in 0.2 seconds and yoyos back. Two loops give a 0.4-second pulse
            // that ends at the original scale.
            goldIcon.DOToScale(new Vector3(1.2f, 1.2f, 1.0f), 0.2f).SetLoops(2, LoopType.Yoyo).SetRecyclable(true).SetId(goldIcon);
        }
    } // end PlayGoldReceivedAnimation

    private void GoldUpdatedHandler()
    {
        UpdatePlayerGoldText(PlayerSystem.Instance.DisplayedGold);
    } // end GoldUpdatedHandler

    private void GemUpdatedHandler()
    {
        UpdatePlayerGemText(PlayerSystem.Instance.DisplayedGems);
    } // end GemUpdatedHandler

    private void RelicsUpdatedHandler()
    {
        UpdatePlayerRelicsText(PlayerSystem.Instance.DisplayedRelics);
    } // end RelicsUpdatedHandler

    private void CrabDamageRecalculatedHandler()
    {
        UpdatePlayerCreatureAverageDamage();
    } // end CrabDamageRecalculatedHandler

    private void QueenDPSRecalculatedHandler()
    {
        UpdateAutoCreatureTotalDPS();
    } // end QueenDPSRecalculatedHandler

    public void UpdatePlayerCreatureAverageDamage()
    {
        // The localised format receives the average damage already converted by
        // ToGameDisplayString.
        string damageString = string.Format(Language.Get("ui_textformat_crabdamage", "Game"), PlayerCreatureSystem.Instance.AverageDamage.ToGameDisplayString(true));

        crabDamageText.SetText(damageString, true);
    } // end UpdatePlayerCreatureAverageDamage

    public void UpdateAutoCreatureTotalDPS()
    {
        string damageString = string.Format(Language.Get("ui_textformat_queendps", "Game"), AutoCreatureSystem.Instance.TotalAutoCreatureDPS.ToGameDisplayString(true));

        queenDpsText.SetText(damageString, true);
    } // end UpdateAutoCreatureTotalDPS

    public void UpdateTotalDPS(BigNumber dps)
    {
        // The DPS value is rounded before formatting, so fractional DPS is not shown.
        totalDpsText.SetText(BigNumber.Round(dps).ToGameDisplayString(true));
    } // end UpdateTotalDPS

    public void UpdateMonsterHealthUI(Monster monster)
    {
        monsterHealthBar.Value = monster.GetHealthRatio();
        monsterHealthText.SetText(string.Format(Language.Get("ui_textformat_hp", "Game"), monster.CurrentHealth.ToGameDisplayString(true)));
    } // end UpdateMonsterHealthUI

    public void UpdateMonsterTimerBar(float ratio)
    {
        // The ratio is the elapsed fraction and the bar shows what remains. For example, 0.25
        // gives 0.75, and ratios above 1 or below 0 are clamped into 0..1.
        monsterCooldownBar.Value = Mathf.Clamp01(1.0f - ratio);
    } // end UpdateMonsterTimerBar

    public void UpdateMonsterTimerText(float seconds)
    {
        // Always prints one decimal place, for example 4.56 becomes "4.6" and 3 becomes "3.0".
        monsterTimerText.SetText(seconds.ToString("0.0"));
    } // end UpdateMonsterTimerText

    public void ToggleMonsterTimerUI(bool isVisible)
    {
        monsterCooldownBar.gameObject.SetActiveWithCheck(isVisible);
        monsterTimerText.gameObject.SetActiveWithCheck(isVisible);
    } // end ToggleMonsterTimerUI

    public bool CheckIsMenuOpen()
    {
        return isMenuOpen;
    }

    /// <summary>
    /// Opens the bottom menu. It hides the outer HUD group, raises uiMenu to menuHeight, turns the
    /// toggle icon upright, hides the skill bar, moves the display texts to their menu-open holder
    /// and then re-clicks the last tab.
    /// </summary>
    public void ShowMenu()
    {
        uiOuter.SetActiveWithCheck(false);
        menuContentObject.SetActiveWithCheck(true);

        uiMenu.SetLocalPositionY(menuHeight);
        uiMenuButtonIcon.eulerAngles = new Vector3(0, 0, 0);
        for (int i = 0; i < menuTabButtonAlertIcons.Length; i++)
        {
            menuTabButtonAlertIcons[i].Show();
        }

        // The flag must be true before TriggerClick below. The tab's Show*List method only calls
        // ShowMenu when the menu is closed, so setting it first prevents re-entry.
        isMenuOpen = true;

        layoutSkillBarTransform.SetLocalPositionZ(0);
        layoutSkillBarTransform.gameObject.SetActiveWithCheck(false);

        menuButtonAlertIcon.SetActive(false);

        displayTextContainer.SetParent(displayTextContainerWhenMenuOpened, false);

        // The guard keeps an out-of-range stored index from throwing; in that case no tab is
        // selected.
        if (uiMenuTabButtons.HasIndex(lastOpenedMenuIndex))
        {
            uiMenuTabButtons[lastOpenedMenuIndex].TriggerClick();
        }
        CheckToHideSideButtons();
    }

    /// <summary>
    /// Reverses ShowMenu: it clears every list, lowers uiMenu to 0, flips the icon by 180 degrees,
    /// restores the skill bar at Z -2 and moves the display texts to their menu-closed holder.
    /// </summary>
    public void HideMenu()
    {
        HideAllMenuList();

        uiOuter.SetActiveWithCheck(true);

        uiMenu.SetLocalPositionY(0);
        uiMenuButtonIcon.eulerAngles = new Vector3(0, 0, 180);
        for (int i = 0; i < menuTabButtonAlertIcons.Length; i++)
        {
            menuTabButtonAlertIcons[i].Hide();
        }

        isMenuOpen = false;

        layoutSkillBarTransform.SetLocalPositionZ(-2);
        layoutSkillBarTransform.gameObject.SetActiveWithCheck(true);
        menuContentObject.SetActiveWithCheck(false);

        menuButtonAlertIcon.SetActive(true);

        displayTextContainer.SetParent(displayTextContainerWhenMenuClosed, false);

        CheckToHideSideButtons();
    }

    public void ToggleMenu()
    {
        if (isMenuOpen)
        {
            HideMenu();
        }
        else
        {
            ShowMenu();
        }
    } // end ToggleMenu()

    /// <summary>
    /// Sets the local Z of the left-column buttons after any change to the column or the menu. Any
    /// button whose world Z is exactly -110 is left alone.
    /// </summary>
    private void CheckToHideSideButtons()
    {
        // Check offer buttons position
        int leftOfferCount = leftSideOfferButtonsList.Count;
        int leftEventCount = leftSideEventButtonsList.Count;
        int leftCount = leftOfferCount + leftEventCount;
        float initialPos = -2f;
        float menuPos = 20;


        float outOfScreenPos = -110;


        //  If side buttons are more than 2, move the rest behind the first 2
        if (leftCount > 2)
        {
            for (int i = 1; i < leftOfferCount; i++)
            {
                var newPos = leftSideOfferButtonsList[i].transform.position.z;
                if (newPos.Equals(outOfScreenPos)) continue;
                if (i < 2)
                {
                    leftSideOfferButtonsList[i].transform.SetLocalPositionZ(initialPos);
                }
                else
                {
                    leftSideOfferButtonsList[i].transform.SetLocalPositionZ(menuPos);
                }
            }
        }
        else
        {
            for (int i = 0; i < leftOfferCount; i++)
            {
                var newPos = leftSideOfferButtonsList[i].transform.position.z;
                if (newPos.Equals(outOfScreenPos)) continue;
                leftSideOfferButtonsList[i].transform.SetLocalPositionZ(initialPos);
            }

            for (int i = 0; i < leftEventCount; i++)
            {
                var newPos = leftSideEventButtonsList[i].transform.position.z;
                if (newPos.Equals(outOfScreenPos)) continue;
                leftSideEventButtonsList[i].transform.SetLocalPositionZ(initialPos);
            }
        }
    }

    // Player Creatures
    public void ShowPlayerCreatureUpgradeList()
    {
        // If the menu is closed, ShowMenu first re-clicks the previously open tab. HideAllMenuList
        // below then clears that list, so only this tab's list stays active.
        if (!isMenuOpen)
        {
            ShowMenu();
        }

        HideAllMenuList();
        uiPlayerCreatureList.SetActiveWithCheck(true);
        // Disabling the selected tab turns a repeat click into a no-op. HideAllMenuList enables
        // every tab again when the selection changes.
        uiMenuTabButtons[0].IsEnabled = false;
        lastOpenedMenuIndex = 0;
    } // end ShowPlayerCreatureUpgradeList

    // Auto Creatures
    public void ShowAutoCreatureUpgradeList()
    {
        if (!isMenuOpen)
        {
            ShowMenu();
        }

        HideAllMenuList();
        uiAutoCreatureList.SetActiveWithCheck(true);
        uiMenuTabButtons[1].IsEnabled = false;
        lastOpenedMenuIndex = 1;
    } // end ShowAutoCreatureUpgradeList

    // Power Ups
    public void ShowPowerUpUpgradeList()
    {
        if (!isMenuOpen)
        {
            ShowMenu();
        }

        HideAllMenuList();
        uiPowerUpList.SetActiveWithCheck(true);
        uiMenuTabButtons[2].IsEnabled = false;
        lastOpenedMenuIndex = 2;
    } // end ShowPowerUpUpgradeList

    // Artifacts
    public void ShowArtifactUpgradeList()
    {
        if (!isMenuOpen)
        {
            ShowMenu();
        }

        HideAllMenuList();
        uiArtifactList.SetActiveWithCheck(true);
        uiMenuTabButtons[3].IsEnabled = false;
        lastOpenedMenuIndex = 3;
    } //end ShowArtifactUpgradeList

    // Shop List
    public void ShowShopList()
    {
        if (!isMenuOpen)
        {
            ShowMenu();
        }

        HideAllMenuList();
        uiShop.SetActiveWithCheck(true);
        uiMenuTabButtons[4].IsEnabled = false;
        lastOpenedMenuIndex = 4;
    } // end ShowShopList

    private void HideAllMenuList()
    {
        uiOuter.SetActiveWithCheck(false);
        uiPlayerCreatureList.SetActiveWithCheck(false);
        uiAutoCreatureList.SetActiveWithCheck(false);
        uiPowerUpList.SetActiveWithCheck(false);
        uiArtifactList.SetActiveWithCheck(false);
        uiShop.SetActiveWithCheck(false);
        for (int i = 0; i < uiMenuTabButtons.Length; i++)
        {
            uiMenuTabButtons[i].IsEnabled = true;
        }
        // Leaving the shop tab clears the VIP subscription alert icon.
        if (lastOpenedMenuIndex == 4) vipSubscriptionAlertIcon.SetActive(false);
    } // end HideAllMenuList

    // Game Mode Buttons
    private void LeaveBossButtonClickHandler()
    {
        // The button is disabled before GameManager acts, so a second tap during the transition
        // has no effect. Show*Button enables it again.
        leaveBossButton.IsEnabled = false;
        GameManager.Instance.LeaveBoss();
    } // end LeaveBossButtonClickHandler

    private void FightBossButtonClickHandler()
    {
        fightBossButton.IsEnabled = false;
        GameManager.Instance.FightBoss();
    } // end FightBossButtonClickHandler

    private void LeaveDungeonButtonClickHandler()
    {
        leaveDungeonButton.IsEnabled = false;
        GameManager.Instance.LeaveDailyDungeon();
    } //end LeaveDungeonButtonClickHandler

    private void ReconnectTournamentButton_OnClick()
    {
        GameManager.Instance.ReconnectTournament();
    }

    /// <summary>
    /// Snaps all four mode buttons to their hidden position with no animation, because the default
    /// argument is false.
    /// </summary>
    public void HideAllGameModeButton()
    {
        HideLeaveBossButton();
        HideFightBossButton();
        HideLeaveDungeonButton();
        HideReconnectTournamentButton();
    }

    public void ShowLeaveBossButton(bool showAnimation = false)
    {
        // Every Show/Hide mode-button method follows the same pattern. DOComplete first jumps any
        // running move to its end, so the old tween cannot overwrite the new position. The button
        // then goes to Y -10 when shown or Y 478 when hidden.
        leaveBossButton.IsEnabled = true;
        leaveBossButton.transform.DOComplete();
        if (showAnimation)
        {
            leaveBossButton.transform.DOLocalMoveY(-10f, 0.5f).SetEase(Ease.InOutCirc);
        }
        else
        {
            leaveBossButton.transform.SetLocalPositionY(-10f);
        }
    } // end ShowLeaveBossButton

    public void HideLeaveBossButton(bool showAnimation = false)
    {
        leaveBossButton.IsEnabled = false;
        leaveBossButton.transform.DOComplete();
        if (showAnimation)
        {
            leaveBossButton.transform.DOLocalMoveY(478f, 0.5f).SetEase(Ease.InOutCirc);
        }
        else
        {
            leaveBossButton.transform.SetLocalPositionY(478f);
        }
    } // end HideLeaveBossButton

    public void ShowFightBossButton(bool showAnimation = false)
    {
        fightBossButton.IsEnabled = true;
        fightBossButton.transform.DOComplete();
        if (showAnimation)
        {
            fightBossButton.transform.DOLocalMoveY(-10f, 0.5f).SetEase(Ease.InOutCirc);
        }
        else
        {
            fightBossButton.transform.SetLocalPositionY(-10f);
        }
    } //end ShowFightBossButton

    public void HideFightBossButton(bool showAnimation = false)
    {
        fightBossButton.IsEnabled = false;
        fightBossButton.transform.DOComplete();
        if (showAnimation)
        {
            fightBossButton.transform.DOLocalMoveY(478f, 0.5f).SetEase(Ease.InOutCirc);
        }
        else
        {
            fightBossButton.transform.SetLocalPositionY(478f);
        }
    } // end HideFightBossButton

    public void ShowLeaveDungeonButton(bool showAnimation = false)
    {
        leaveDungeonButton.IsEnabled = true;
        leaveDungeonButton.transform.DOComplete();
        if (showAnimation)
        {
            leaveDungeonButton.transform.DOLocalMoveY(-10f, 0.5f).SetEase(Ease.InOutCirc);
        }
        else
        {
            leaveDungeonButton.transform.SetLocalPositionY(-10f);
        }
    } //end ShowLeaveDungeonButton

    public void HideLeaveDungeonButton(bool showAnimation = false)
    {
        leaveDungeonButton.IsEnabled = false;
        leaveDungeonButton.transform.DOComplete();
        if (showAnimation)
        {
            leaveDungeonButton.transform.DOLocalMoveY(478f, 0.5f).SetEase(Ease.InOutCirc);
        }
        else
        {
            leaveDungeonButton.transform.SetLocalPositionY(478f);
        }
    } // end HideLeaveDungeonButton

    public void ShowReconnectTournamentButton(bool showAnimation = false)
    {
        reconnectTournamentButton.IsEnabled = true;
        reconnectTournamentButton.transform.DOComplete();
        if (showAnimation)
        {
            reconnectTournamentButton.transform.DOLocalMoveY(-10f, 0.5f).SetEase(Ease.InOutCirc);
        }
        else
        {
            reconnectTournamentButton.transform.SetLocalPositionY(-10f);
        }
    }

    public void HideReconnectTournamentButton(bool showAnimation = false)
    {
        reconnectTournamentButton.IsEnabled = false;
        reconnectTournamentButton.transform.DOComplete();
        if (showAnimation)
        {
            reconnectTournamentButton.transform.DOLocalMoveY(478f, 0.5f).SetEase(Ease.InOutCirc);
        }
        else
        {
            reconnectTournamentButton.transform.SetLocalPositionY(478f);
        }
    }

    /// <summary>
    /// Takes a display-text object from the pool and stacks it below the current entries. With two
    /// entries already listed, the new one is placed at Y 150. Set shouldRemainPrestige to true to
    /// keep the text through PrestigeReset.
    /// </summary>
    public void ShowDisplayText(string text, tk2dSpriteData iconSpriteData, Func<float> timerDelegate = default(Func<float>), bool shouldRemainPrestige = false)
    {
        GameObject displayTextObject = displayTextObjectPool.RequestObject();
        var displayTextWithTimer = displayTextObject.GetComponent<DisplayTextWithTimer>();
        displayTextWithTimer.Init();
        displayTextWithTimer.UpdateDisplayText(text);
        displayTextWithTimer.UpdateIconSprite(iconSpriteData);
        displayTextWithTimer.transform.SetLocalPositionY(displayTextList.Count * 75);
        displayTextWithTimer.Show(timerDelegate);
        displayTextWithTimer.shouldRemainPrestige = shouldRemainPrestige;
        displayTextList.Add(displayTextWithTimer);
    } // end ShowDisplayText

    /// <summary>
    /// Same as the overload above, but the icon is given by sprite name and specialTimer is passed
    /// on to Show.
    /// </summary>
    public void ShowDisplayText(string text, string iconName, Func<float> timerDelegate = default(Func<float>), bool shouldRemainPrestige = false, bool specialTimer=false)
    {
        GameObject displayTextObject = displayTextObjectPool.RequestObject();
        var displayTextWithTimer = displayTextObject.GetComponent<DisplayTextWithTimer>();
        displayTextWithTimer.Init();
        displayTextWithTimer.UpdateDisplayText(text);
        displayTextWithTimer.UpdateIconSprite(iconName);
        displayTextWithTimer.transform.SetLocalPositionY(displayTextList.Count * 75);
        displayTextWithTimer.Show(timerDelegate, specialTimer);
        displayTextWithTimer.shouldRemainPrestige = shouldRemainPrestige;
        displayTextList.Add(displayTextWithTimer);
    } // end ShowDisplayText

    public void CheckDisplayText()
    {
        // The loop advances i only when it keeps an entry, so after a removal the next entry moves
        // into index i and is restacked. For example, with A, an inactive B and C, A stays at 0, B
        // is removed and C moves up to 75.
        for (int i = 0; i < displayTextList.Count; )
        {
            displayTextList[i].transform.SetLocalPositionY(i * 75);
            if (!displayTextList[i].gameObject.activeSelf)
            {
                displayTextList.Remove(displayTextList[i]);
            }
            else
            {
                ++i;
            }
        }
    } // end CheckDisplayText

    public void ShowBlackOverlay()
    {
        // A half-transparent dim. FadeInBlackOverlay tweens to the same 0.5 alpha, while the white
        // overlay fades to full opacity.
        blackOverlay.SetAlpha(0.5f);
        blackOverlay.gameObject.SetActiveWithCheck(true);
    } // end ShowBlackOverlay

    public void HideBlackOverlay()
    {
        blackOverlay.gameObject.SetActiveWithCheck(false);
    } // end HideBlackOverlay

    public Tween FadeInBlackOverlay(float duration)
    {
        // Resets the alpha to 0 before activating, so the fade starts from clear even if the last
        // fade-out was interrupted.
        blackOverlay.SetAlpha(0.0f);
        blackOverlay.gameObject.SetActiveWithCheck(true);

        return blackOverlay.DOToAlpha(0.5f, duration);
    } // end FadeInBlackOverlay

    public Tween FadeOutBlackOverlay(float duration)
    {
        // Deactivation happens in OnComplete, so the overlay stays active for the whole fade. The
        // returned Tween lets callers chain or wait on the fade.
        return blackOverlay.DOToAlpha(0.0f, duration).OnComplete(() =>
        {
            blackOverlay.gameObject.SetActiveWithCheck(false);
        });
    } // end FadeOutBlackOverlay

    public Tween FadeInWhiteOverlay(float duration)
    {
        whiteOverlay.SetAlpha(0.0f);
        whiteOverlay.gameObject.SetActiveWithCheck(true);

        return whiteOverlay.DOToAlpha(1.0f, duration);
    } // end FadeInWhiteOverlay

    public Tween FadeOutWhiteOverlay(float duration)
    {
        return whiteOverlay.DOToAlpha(0.0f, duration).OnComplete(() =>
        {
            whiteOverlay.gameObject.SetActiveWithCheck(false);
        });
    } // end FadeOutWhiteOverlay

    /// <summary>
    /// Clears the UI for a prestige. It closes the menu and mode buttons, resets the upgrade lists,
    /// hides the obstacle, drops the display texts that are not marked to survive, closes the
    /// listed pop-ups and then refreshes the HUD.
    /// </summary>
    public void PrestigeReset()
    {
        HideMenu();
        HideAllGameModeButton();

        uiPlayerCreatureList.GetComponent<PlayerCreatureUpgradeList>().PrestigeReset();
        uiAutoCreatureList.GetComponent<AutoCreatureUpgradeList>().PrestigeReset();
        uiPowerUpList.GetComponent<PowerUpUpgradeList>().PrestigeReset();
        uiShop.GetComponent<ShopMenuList>().PrestigeReset();

        HideBossObstacle(0.1f);

        for (int i = 0; i < displayTextList.Count; ++i)
        {
            // This only deactivates the texts. CheckDisplayText removes them from displayTextList
            // on its next tick and restacks the ones that remain.
            if (!displayTextList[i].shouldRemainPrestige) displayTextList[i].gameObject.SetActive(false);
        }
        PopUpManager.Instance.HidePopUp(PopUpManager.PopUpType.DAILY_DUNGEON);
        PopUpManager.Instance.HidePopUp(PopUpManager.PopUpType.OFFLINE_GOLD);
        PopUpManager.Instance.HidePopUp(PopUpManager.PopUpType.PRESTIGE);
        PopUpManager.Instance.HidePopUp(PopUpManager.PopUpType.MENU);
        PopUpManager.Instance.HidePopUp(PopUpManager.PopUpType.AUTO_CREATURE_DETAILS);

        RefreshAllUI();
    }

    // Artifacts
    public void UpdateBuyArtifactButton()
    {
        buyArtifactButton.UpdateArtifactCost();
    } // end UpdateBuyArtifactButton

    public void DisplayArtifact(Artifact artifact)
    {
        // GetPopUp returns the pop-up instance, which is cast and configured before ShowPopUp
        // displays it. If the type registered under this key is different, the cast throws
        // InvalidCastException.
        var artifactPopUp = (ArtifactPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.ARTIFACT_DETAILS);

        artifactPopUp.SetArtifact(artifact);

        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ARTIFACT_DETAILS);
    } // end DisplayArtifact

    // Obstacle
    public void ShowBossObstacle(float tweenDuration)
    {
        // The obstacle shown belongs to BackgroundManager; the bossObstacle field is not used
        // here.
        BackgroundManager.Instance.Obstacle.Show(tweenDuration);
    } // end ShowBossObstacle

    public void HideBossObstacle(float tweenDuration)
    {
        BackgroundManager.Instance.Obstacle.Hide();
    } // end HideBossObstacle

    // Daily Dungeon
    private void DailyDungeonButtonClickHandler()
    {
        // The first tap on a retracted right panel only slides it out. A tap while the panel is
        // out stops its auto-hide timer and opens the daily dungeon pop-up.
        if (!rightEventButtonState)
        {
            ShowRightSideEventButtons();
        }
        else
        {
            isEventCounting = false;
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.DAILY_DUNGEON);
        }
    } // end DailyDungeonButtonClickHandler

    public void ShowDailyDungeonButton(bool showAnimation = false)
    {
        // Routes the button through the right-column list so that it takes a slot in the stack.
        ShowRightSideButton(dailyDungeonButton, showAnimation);
    } // end ShowDailyDungeonButton

    public void HideDailyDungeonButton(bool showAnimation = false)
    {
        HideRightSideButton(dailyDungeonButton, showAnimation);
    } // end HideDailyDungeonButton

    // Tournament
    public void ShowTournamentButton(bool showAnimation = false)
    {
        ShowRightSideButton(joinTournamentButton, showAnimation);
    } //end ShowTournamentButton

    public void HideTournamentButton(bool showAnimation = false)
    {
        HideRightSideButton(joinTournamentButton, showAnimation);
    } //end HideTournamentButton

    public void SetTournamentSideButtonAvailable()
    {
        // The four status setters pass straight to the tournament side button, which draws its own
        // state.
        joinTournamentButton.SetStatusAvailable();
    }

    public void SetTournamentSideButtonInProgress()
    {
        joinTournamentButton.SetStatusInProgress();
    }

    public void SetTournamentSideButtonEnded()
    {
        joinTournamentButton.SetStatusEnded();
    }

    public void SetTournamentSideButtonNotAvailable()
    {
        joinTournamentButton.SetStatusNotAvailable();
    }

    public void ShowDailyDungeonRewardsPopUp()
    {
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.DAILY_DUNGEON_REWARD);
    } // end ShowDailyDungeonRewardsPopUp

    // UI

    public void DisplayGeneralMessagePopUp(string title, string message, tk2dSpriteData icon)
    {
        var generalMessagePopUp = (GeneralMessagePopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.GENERAL_MESSAGE);

        generalMessagePopUp.SetIcon(icon);
        generalMessagePopUp.SetTitle(title);
        generalMessagePopUp.SetMessage(message);

        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.GENERAL_MESSAGE);
    } // end DisplayGeneralMessagePopUp

    /// <summary>
    /// An empty buttonText is passed unchanged to the pop-up's SetMessage.
    /// </summary>
    public void DisplayAutoSizeMessagePopUp(string title, string message, string buttonText = "")
    {
        var autoSizeMessagePopUp = (AutoSizeMessagePopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.AUTOSIZE_MESSAGE);
        autoSizeMessagePopUp.SetMessage(title, message, buttonText);
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.AUTOSIZE_MESSAGE);
    }

    public void ShowMenuPopUp()
    {
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.MENU);
    } //end ShowMenuPopUp


    public void ShowCrabUnlockedMessage(CreatureSlot slot)
    {
        // The message text's current colour is captured so it can be passed into the format as a
        // tk2d colour code.
        Color originalColor = crabUnlockedMessage.messageText.color;

        // The format receives the crab name, the family's colour code and the original colour
        // code. This lets the localised text colour part of the message and then return to the
        // message's own colour.
        string messageString = string.Format(
            Language.Get("ui_messageformat_crabunlocked", "Game"), 
            slot.CreatureName,
            MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(slot.CreatureFamily).ToTk2dTextColorCode(),
            originalColor.ToTk2dTextColorCode());

        crabUnlockedMessage.Show(messageString, slot.CreatureThumbnailSprite);
    } // end ShowCrabUnlockedMessage

    public void ShowBossMessage()
    {
        bossMessage.Show();
    } // end ShowBossMessage

    public void ShowAutoCreatureDetailsPopUp(AutoCreatureSlot slot)
    {
        var popUp = (AutoCreatureDetailsPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.AUTO_CREATURE_DETAILS);
        popUp.SetCreatureSlot(slot);
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.AUTO_CREATURE_DETAILS);
    } // end ShowAutoCreatureDetailsPopUp()

    public void ShowPlayerCreatureDetailsPopUp(PlayerCreatureSlot slot)
    {
        var popUp = (PlayerCreatureDetailsPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.PLAYER_CREATURE_DETAILS);
        popUp.SetCreatureSlot(slot);
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.PLAYER_CREATURE_DETAILS);
    } // end ShowPlayerCreatureDetailsPopUp()

    public void ShowSpecialCreatureDetailsPopUp(SpecialCreatureSlot slot)
    {
        var popUp = (SpecialCreatureDetailsPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.SPECIAL_CREATURE_DETAILS);
        popUp.SetCreatureSlot(slot);
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.SPECIAL_CREATURE_DETAILS);
    }

    public void ShowPowerUpDetailsPopUp(PowerUp powerUp)
    {
        var popUp = (PowerUpDetailsPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.POWERUP_DETAILS);
        popUp.SetPowerUp(powerUp);
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.POWERUP_DETAILS);
    } // end ShowPowerUpDetailsPopUp

    public void ShowFairyAdPopUp(Fairy.Bonus bonus, Action onOptionYesCallback)
    {
        // Only a yes callback is registered; the no callback is null.
        var fairyAdPopUp = (FairyAdPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.FAIRY_AD);
        fairyAdPopUp.SetFairyBonus(bonus);
        fairyAdPopUp.SetCallbacks(onOptionYesCallback, null);
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.FAIRY_AD);
    } // end ShowFairyAdPopUp

    /// <summary>
    /// Does not call ShowPopUp. It switches the fairy ad pop-up that is already configured to its
    /// collect button.
    /// </summary>
    public void ShowFairyCollectPopUp(Action onCollectCallback)
    {
        var fairyAdPopUp = (FairyAdPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.FAIRY_AD);
        fairyAdPopUp.ShowCollectButton(onCollectCallback);
    } // end ShowFairyCollectPopUp

    public void ShowFairyOfferPopUp(Fairy.Offer offer, PopUpManager.PopUpType popUpType)
    {
        // The caller picks the pop-up type, which must hold a FairyOfferPopUp, otherwise the cast
        // throws.
        var fairyAdPopUp = (FairyOfferPopUp)PopUpManager.Instance.GetPopUp(popUpType);
        fairyAdPopUp.SetFairyOffer(offer);
        PopUpManager.Instance.ShowPopUp(popUpType);
    } // end ShowFairyOfferPopUp

    public void ShowProcessingOverlay()
    {
        // While the overlay is up, Escape is ignored so that no pop-up or menu can be dismissed
        // behind it.
        processingOverlay.SetActiveWithCheck(true);
        IsBackButtonEnabled = false;
    }

    public void HideProcessingOverlay()
    {
        processingOverlay.SetActiveWithCheck(false);
        IsBackButtonEnabled = true;
    }

    public void ShowNotEnoughGemPopUp(int gemsNeeded)
    {
        var popUp = (NotEnoughGemPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.NOT_ENOUGH_GEM);
        popUp.UpdateListItems(gemsNeeded);
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.NOT_ENOUGH_GEM);
    } // end ShowNotEnoughGemPopUp

    public void ShowNewArtifact(Artifact newArtifact)
    {
        newArtifactEffect.AssignArtifact(newArtifact);
        newArtifactEffect.gameObject.SetActiveWithCheck(true);
    } // end ShowNewArtifact

    public void UpdatePlayerName(string name)
    {
        playerNameText.text = name;
    } // end UpdatePlayerName

    public void UpdatePlayerCustomCreatureUI()
    {
        // The creature preview is shown only when the custom creature is unlocked and its data is
        // present; otherwise it is hidden.
        if (MonoSingleton<CustomCreatureManager>.Instance.HasUnlockedCustomCreature && MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureData != null)
        {
            playerCustomCreatureUI.SetActive(true);
            playerCustomCreatureUI.AssembleCustomCreatureUI(MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureData);
        }
        else
        {
            playerCustomCreatureUI.SetActive(false);
        }
    } // end UpdatePlayerCustomCreatureUI


    public SlidingMessage ShowSlidingMessage(string message, tk2dSpriteData iconSpriteData, bool autoHide=true)
    {
        slidingMessage.SetMessage(message, iconSpriteData);
        // Passes 10 to ShowMessage when autoHide is true and 0 otherwise. The message is returned
        // so callers can hold on to it.
        slidingMessage.ShowMessage(autoHide ? 10 : 0);

        return slidingMessage;
    } // end ShowSlidingMessage

    public void HideSlidingMessage()
    {
        slidingMessage.HideMessage();
    } // end HideSlidingMessage

    /// <summary>
    /// A second, independent sliding message, so two messages can be up at once.
    /// </summary>
    public SlidingMessage ShowSlidingMessage2(string message, tk2dSpriteData iconSpriteData, bool autoHide = true)
    {
        slidingMessage2.SetMessage(message, iconSpriteData);
        slidingMessage2.ShowMessage(autoHide ? 10 : 0);

        return slidingMessage2;
    } // end ShowSlidingMessage2

    public void HideSlidingMessage2()
    {
        slidingMessage2.HideMessage();
    } // end HideSlidingMessage2

    // Monster Gold Boost
    public void ShowMonsterGoldBoostButton(bool showAnimation=false)
    {
        // The gold boost flag keeps this button out of rightSideButtonsList. It only slides on X
        // and does not move the other right-side slots.
        ShowRightSideButton(monsterGoldBoostButton, showAnimation, true);
    } // end ShowMonsterGoldBoostButton

    public void HideMonsterGoldBoostButton(bool showAnimation=false)
    {
        HideRightSideButton(monsterGoldBoostButton, showAnimation, true);
    } // end HideMonsterGoldBoostButton

    private void MonsterGoldBoostButtonClickHandler()
    {
        // Players who have prestiged at least once get the abyss variant of the boost pop-up.
        if (PlayerSystem.Instance.PrestigeCount > 0)
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.MONSTER_GOLD_ABYSS_BOOST);
        else
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.MONSTER_GOLD_BOOST);

    } // end MonsterGoldBoostButtonClickHandler

    // Offer Buttons
    private void OfferButtonParentClickHandler(PopUpManager.PopUpType type, bool isShowMore = false, bool isFirstGeneOrConch = false, bool isValuePack = false)
    {
        if (!offerButtonState)
        {
            ShowOfferButtons();
        }
        else
        {
            if (isShowMore)
            {
                offerTimer = 0f;
            }
            else
            {
                // Stops the auto-hide while a pop-up is open. ResumeCountingOfferButtons starts it
                // again from 0.
                isOfferCounting = false;
                if (type == PopUpManager.PopUpType.EVMEVAN_CRAB_LIMITED_OFFER_PROMO)
                {
                    EvmevanCrabOfferButtonClickHandler();
                }
                else if (type == PopUpManager.PopUpType.VIP_PACK_OFFER_PROMO)
                {
                    ShowVipSubscriptionOfferPopUp();
                }
                else if (isValuePack)
                {
                    if (isFirstGeneOrConch)
                    {
                        (PopUpManager.Instance.GetPopUp(type) as ValuePackPopUp).promoId = type == PopUpManager.PopUpType.VALUEPACK_GENE1 ? "VALUEPACKGENE1" : "VALUEPACKCONCH1";
                        PopUpManager.Instance.ShowPopUp(type);
                    }  
                    else ValuePackOfferButtonClickHandler(valuePackOfferButton);
                }
                else
                {
                    PopUpManager.Instance.ShowPopUp(type);
                }
            }
        }
        
    }

    // Events
    public void EventButtonClickHandler()
    {
        // Refreshes the alert text on every tap, before the pop-up is chosen.
        butterflyEventButton.UpdateAlertText();
        // While the faction event is active, players without a faction get the selection pop-up
        // and the others get the faction pop-up. If the event is still in the future, the notice
        // is shown; otherwise the milestone pop-up opens.
        if (MonoSingleton<EventsManager>.Instance.CheckIsEventActive("TRADEWAR2019", true))
        {
            if (!PlayerSystem.Instance.IsFirstFaction && !PlayerSystem.Instance.IsSecondFaction)
            {
                PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.FACTION_SELECT, false, true);
            }
            else
            {
                PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.FACTION, false, true);
            }
        }
        else if (MonoSingleton<EventsManager>.Instance.CheckIsEventFromTheFuture("TRADEWAR2019_BFLY", false))
        {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.EVENTNOTICE, false, true);
        }
        else
        {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.MILESTONEEVENT, false, true);
        }
    }

    private void EvmevanCrabOfferButtonClickHandler()
    {
        // Chooses the promo version of the crab offer pop-up while that promotion is active, and
        // the regular one otherwise.
        if (MonoSingleton<PromotionManager>.Instance.GetIsEvmevanPackPromoActive())
        {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.EVMEVAN_CRAB_LIMITED_OFFER_PROMO);
        }
        else
        {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.EVMEVAN_CRAB_LIMITED_OFFER);
        }
    }

    // Evmevan Crab Offer Button
    public void ShowEvmevanCrabOfferButton(bool showAnimation = false)
    {
        // Placement comes first, then the button is enabled, and CheckRemainingTime refreshes its
        // countdown.
        ShowLeftSideOfferButton(evmevanCrabOfferButton.transform, showAnimation);

        evmevanCrabOfferButton.IsEnabled = true;
        evmevanCrabOfferButton.CheckRemainingTime();
    } // end ShowEvmevanCrabOfferButton

    public void HideEvmevanCrabOfferButton(bool showAnimation = false)
    {
        HideLeftSideOfferButton(evmevanCrabOfferButton.transform, showAnimation);

        evmevanCrabOfferButton.IsEnabled = false;
    } // end HideEvmevanCrabOfferButton

    /// <summary>
    /// Plays a drop-in animation for the crab offer button. It appends the button straight to the
    /// offer list without the capacity check and aims it at the first offer slot below the event
    /// buttons.
    /// </summary>
    public void ShowEvmevanCrabOfferButtonDrop()
    {
        Transform buttonTransform = evmevanCrabOfferButton.transform;
        leftSideOfferButtonsList.Add(buttonTransform);

        int newLeftEventCount = leftSideEventButtonsList.Count;
        // The idol quest and scarab buttons share the top row, so the two of them count as one
        // slot.
        if (idolQuestButton.IsEnabled && ancientScarabButton.IsEnabled && newLeftEventCount > 1)
        {
            newLeftEventCount = newLeftEventCount - 1;
        }

        leftShowMoreButton.gameObject.SetActive(false);

        // For example, with one event button the target is (80, -371).
        Vector3 toPos = new Vector3(80f, -171f - 200f * (newLeftEventCount), buttonTransform.localPosition.z);

        buttonTransform.DOKill();

        buttonTransform.localPosition = new Vector3(540f, -110f, toPos.z);
        buttonTransform.localScale = Vector3.zero;

        // The button is disabled for the whole animation so taps cannot land mid-flight. The
        // OnComplete callback enables it again.
        evmevanCrabOfferButton.IsEnabled = false;

        evmevanCrabOfferButton.gameObject.SetActiveWithCheck(true);

        // The sequence drops from (540,-110) to (540,-500) while growing from scale 0 to 1 over
        // 0.5 seconds, holds for 0.5 seconds and then glides to the slot over 1 second. When it
        // finishes, the panel is revealed.
        DOTween.Sequence().Append(buttonTransform.DOLocalMove(new Vector3(540f, -500f, toPos.z), 0.5f).SetEase(Ease.InOutQuad)).Join(buttonTransform.DOScale(1, 0.5f).SetEase(Ease.InOutQuad)).AppendInterval(0.5f).Append(buttonTransform.DOLocalMove(toPos, 1f).SetEase(Ease.InOutQuad)).OnComplete(() =>
          {
              evmevanCrabOfferButton.IsEnabled = true;
              evmevanCrabOfferButton.CheckRemainingTime();
              leftShowMoreButton.gameObject.SetActive(true);
              ShowOfferButtons();
          }).SetId(buttonTransform);
    } // end ShowEvmevanCrabOfferButtonDrop

    // Pearl Value Pack Offer Button
    public void ShowPearlValuePackOfferButton(bool showAnimation = false)
    {
        // Placement comes first, then the button is enabled and its remaining-time display is
        // refreshed.
        ShowLeftSideOfferButton(pearlValuePackOfferButton.transform, showAnimation);

        // Logic
        pearlValuePackOfferButton.IsEnabled = true;
        pearlValuePackOfferButton.CheckRemainingTime();
    } // end ShowPearlValuePackOfferButton

    public void HidePearlValuePackOfferButton(bool showAnimation = false)
    {
        HideLeftSideOfferButton(pearlValuePackOfferButton.transform, showAnimation);

        // Logic
        pearlValuePackOfferButton.IsEnabled = false;
    } // end HidePearlValuePackOfferButton

    // Garnet Gems Pack Offer
    public void ShowGarnetGemsPackOfferButton(bool showAnimation = false)
    {
        ShowLeftSideOfferButton(garnetGemsPackOfferButton.transform, showAnimation);

        // Logic
        garnetGemsPackOfferButton.IsEnabled = true;
    } // end ShowGarnetGemsPackOfferButton

    public void HideGarnetGemsPackOfferButton(bool showAnimation = false)
    {
        HideLeftSideOfferButton(garnetGemsPackOfferButton.transform, showAnimation);

        // Logic
        garnetGemsPackOfferButton.IsEnabled = false;
    } // end HideGarnetGemsPackOfferButton

    // VIP Subscription Offer
    public void ShowVipSubscriptionOfferButton(bool showAnimation = false)
    {
        // The sprite is refreshed before the button is placed, so it slides in with the current
        // artwork.
        vipSubscriptionOfferButton.RefreshSprite();
        ShowLeftSideOfferButton(vipSubscriptionOfferButton.transform, showAnimation);

        vipSubscriptionOfferButton.IsEnabled = true;
    }

    public void HideVipSubscriptionOfferButton(bool showAnimation = false)
    {
        HideLeftSideOfferButton(vipSubscriptionOfferButton.transform, showAnimation);

        vipSubscriptionOfferButton.IsEnabled = false;
    }

    // Event Button
    public void ShowButterflyEventButton(bool showAnimation = false)
    {
        // The butterfly button is appended to the event list. Unlike the idol quest and scarab
        // buttons, it is not inserted at the top.
        ShowLeftSideEventButton(butterflyEventButton.transform, showAnimation);

        butterflyEventButton.IsEnabled = true;
    }

    public void HideButterflyEventButton(bool showAnimation = false)
    {
        HideLeftSideEventButton(butterflyEventButton.transform, showAnimation);

        butterflyEventButton.IsEnabled = false;
    }


    // Gems Pack Offer
    public void ShowGemsPackOfferButton(bool showAnimation = false)
    {
        ShowLeftSideOfferButton(gemsPackOfferButton.transform, showAnimation);

        gemsPackOfferButton.IsEnabled = true;
    } // end ShowGemsPackOfferButton

    public void HideGemsPackOfferButton(bool showAnimation = false)
    {
        HideLeftSideOfferButton(gemsPackOfferButton.transform, showAnimation);

        gemsPackOfferButton.IsEnabled = false;
    } // end HideGemsPackOfferButton

    // Idol Quest Offer
    public void ShowIdolQuestButton(bool showAnimation = false)
    {
        // The idol quest button is inserted at the top of the event list.
        InsertLeftSideEventButton(idolQuestButton.transform, 0, showAnimation);

        idolQuestButton.IsEnabled = true;
    }

    public void HideIdolQuestButton(bool showAnimation = false)
    {
        HideLeftSideEventButton(idolQuestButton.transform, showAnimation);

        idolQuestButton.IsEnabled = false;
    }

    public void ShowJadeButton(bool showAnimation = false)
    {
        // The jade flag makes InsertLeftSideEventButton put the scarab button first and move an
        // enabled idol quest button sideways to X 250, so the two share the top row.
        InsertLeftSideEventButton(ancientScarabButton.transform, 0, showAnimation, true);

        ancientScarabButton.IsEnabled = true;
    }

    public void HideJadeButton(bool showAnimation = false)
    {
        HideLeftSideEventButton(ancientScarabButton.transform, showAnimation);

        ancientScarabButton.IsEnabled = false;
    }


    // Super Bundle Offer
    public void ShowSuperBundleOfferButton(bool showAnimation = false)
    {
        ShowLeftSideOfferButton(superBundleOfferButton.transform, showAnimation);

        superBundleOfferButton.IsEnabled = true;
    }

    public void HideSuperBundleOfferButton(bool showAnimation = false)
    {
        HideLeftSideOfferButton(superBundleOfferButton.transform, showAnimation);

        superBundleOfferButton.IsEnabled = false;
    }

    // Value Pack Offer
    public void ShowValuePackOfferButton(string sprite, bool showAnimation = false)
    {
        ShowLeftSideOfferButton(valuePackOfferButton.transform, showAnimation);
        // The sprite is set after placement because the generic value-pack button's artwork
        // depends on which pack is on offer.
        valuePackOfferButton.SetSprite(sprite);

        valuePackOfferButton.IsEnabled = true;
    } // end ShowValuePackOfferButton

    public void HideValuePackOfferButton(bool showAnimation = false)
    {
        HideLeftSideOfferButton(valuePackOfferButton.transform, showAnimation);

        valuePackOfferButton.IsEnabled = false;
    } // end HideValuePackOfferButton

    // First Gene Value Pack Offer
    public void ShowFirstGeneValuePackOfferButton(bool showAnimation = false)
    {
        ShowLeftSideOfferButton(firstGeneValuePackOfferButton.transform, showAnimation);

        firstGeneValuePackOfferButton.IsEnabled = true;
    } // end ShowFirstGeneValuePackOfferButton

    public void HideFirstGeneValuePackOfferButton(bool showAnimation = false)
    {
        HideLeftSideOfferButton(firstGeneValuePackOfferButton.transform, showAnimation);

        firstGeneValuePackOfferButton.IsEnabled = false;
    } // end HideFirstGeneValuePackOfferButton

    // First Conch Value Pack Offer
    public void ShowFirstConchValuePackOfferButton(bool showAnimation = false)
    {
        ShowLeftSideOfferButton(firstConchValuePackOfferButton.transform, showAnimation);

        firstConchValuePackOfferButton.IsEnabled = true;
    }

    public void HideFirstConchValuePackOfferButton(bool showAnimation = false)
    {
        HideLeftSideOfferButton(firstConchValuePackOfferButton.transform, showAnimation);

        firstConchValuePackOfferButton.IsEnabled = false;
    }

    /// <summary>
    /// Looks up the active generic value-pack promotion and shows the pop-up for its product. Each
    /// known product id selects its own VALUEPACK_* type, and an unrecognised id keeps the GENE1
    /// default. With no promotion, nothing is shown.
    /// </summary>
    private void ValuePackOfferButtonClickHandler(ValuePackOfferButton btn)
    {
        var promo = MonoSingleton<PromotionManager>.Instance.GetPromotionByPromotionId("VALUEPACK");
        if(promo != null)
        {
            PopUpManager.PopUpType type = PopUpManager.PopUpType.VALUEPACK_GENE1;
            switch (promo.productId)
            {
                case "com.evmevan.crabwar.bundle.genepack1":
                    type = PopUpManager.PopUpType.VALUEPACK_GENE1;
                    break;
                case "com.evmevan.crabwar.bundle.genepack2":
                    type = PopUpManager.PopUpType.VALUEPACK_GENE2;
                    break;
                case "com.evmevan.crabwar.bundle.genepack3":
                    type = PopUpManager.PopUpType.VALUEPACK_GENE3;
                    break;
                case "com.evmevan.crabwar.bundle.conchpack1":
                    type = PopUpManager.PopUpType.VALUEPACK_CONCH1;
                    break;
                case "com.evmevan.crabwar.bundle.conchpack2":
                    type = PopUpManager.PopUpType.VALUEPACK_CONCH2;
                    break;
                case "com.evmevan.crabwar.bundle.conchpack3":
                    type = PopUpManager.PopUpType.VALUEPACK_CONCH3;
                    break;
                case "com.evmevan.crabwar.bundle.legendarypack":
                    type = PopUpManager.PopUpType.VALUEPACK_LEGENDARY;
                    break;
                case "com.evmevan.crabwar.bundle.burrowpack":
                    type = PopUpManager.PopUpType.VALUEPACK_BURROW;
                    break;
                case "com.evmevan.crabwar.bundle.gempack":
                    type = PopUpManager.PopUpType.VALUEPACK_GEM;
                    break;
                case "com.evmevan.crabwar.bundle.beginnerpack":
                    type = PopUpManager.PopUpType.VALUEPACK_BEGINNER;
                    break;
                case "com.evmevan.crabwar.bundle.goldenraypack":
                    type = PopUpManager.PopUpType.VALUEPACK_GOLDENRAY;
                    break;
            }
            var popUp = PopUpManager.Instance.GetPopUp(type) as ValuePackPopUp;
            // The generic promo id separates this path from the first-gene and first-conch path,
            // which tags the same pop-up types with their own ids.
            popUp.promoId = "VALUEPACK";
            PopUpManager.Instance.ShowPopUp(type);
        }
    }

    // Button state resume/stop/hide
    private void ShowOfferButtons(bool isFirstBtn = false)
    {
        if (leftSideOfferButtonsList.Count == 0 && !isFirstBtn)
        {
            return;
        }

        // The state flags change only when the 0.5-second slide completes. A tap during the slide
        // still sees the panel as retracted and starts the reveal again.
        offerButtonParent.DOLocalMoveX(0, 0.5f).SetEase(Ease.InOutSine).OnComplete(() =>
        {
            offerButtonState = true;
            isOfferCounting = true;
            offerTimer = 0f;
        });
        leftShowMoreButton.GetComponent<Transform>().DOLocalMoveX(70f, 0.5f).SetEase(Ease.InOutSine);
    }

    private void HideOfferButtons()
    {
        if (leftSideOfferButtonsList.Count == 0)
        {
            return;
        }

        // Slides the panel to X -90 and moves show-more to X 150. Unlike the reveal, the flags are
        // cleared immediately, not on completion.
        offerButtonParent.DOLocalMoveX(-90, 0.5f).SetEase(Ease.InOutSine);
        offerButtonState = false;
        isOfferCounting = false;
        offerTimer = 0f;
        leftShowMoreButton.GetComponent<Transform>().DOLocalMoveX(150f, 0.5f).SetEase(Ease.InOutSine);
    }

    public void ResumeCountingOfferButtons()
    {
        // Does nothing while the panel is retracted, so a pop-up closing cannot start a countdown
        // for a hidden panel.
        if (!offerButtonState)
        {
            return;
        }

        isOfferCounting = true;
        offerTimer = 0f;
    }

    public void ShowRightSideEventButtons(bool isCounting = true)
    {
        if (rightSideButtonsList.Count == 0)
        {
            return;
        }

        // If the panel is already out, a call with false can stop the auto-hide, but a call with
        // true does not restart it. Use ResumeCountingEventButtons to restart it.
        if (rightEventButtonState)
        {
            if (!isCounting)
            {
                isEventCounting = isCounting;
            }
            return;
        }

        // Slides the panel to X 0 and show-more to X -100. RefreshAllUI passes true, so the panel
        // retracts again after 5 seconds.
        rightSideEventButtonParent.DOLocalMoveX(0, 0.5f).SetEase(Ease.InOutSine).OnComplete(() =>
        {
            rightEventButtonState = true;
            isEventCounting = isCounting;
            eventTimer = 0f;
        });
        rightShowMoreButton.GetComponent<Transform>().DOComplete();
        rightShowMoreButton.GetComponent<Transform>().DOLocalMoveX(-100f, 0.5f).SetEase(Ease.InOutSine);
    }

    private void HideRightSideEventButtons()
    {
        if (rightSideButtonsList.Count == 0)
        {
            return;
        }

        // Slides the panel to X 150 and show-more to X -210. The state is cleared at once so that
        // the next button tap reveals instead of opening a pop-up.
        rightSideEventButtonParent.DOLocalMoveX(150, 0.5f).SetEase(Ease.InOutSine);
        rightEventButtonState = false;
        isEventCounting = false;
        eventTimer = 0f;
        rightShowMoreButton.GetComponent<Transform>().DOComplete();
        rightShowMoreButton.GetComponent<Transform>().DOLocalMoveX(-210f, 0.5f).SetEase(Ease.InOutSine);
    }

    public void ResumeCountingEventButtons()
    {
        if (!rightEventButtonState)
        {
            return;
        }

        // Resets the timer to 0, so after a pop-up closes the panel gets a full 5 seconds again.
        isEventCounting = true;
        eventTimer = 0f;
    }

    // More Games
    public void ShowMoreGames()
    {
        AdManager.Instance.ShowMoreGames();
    }

    #region Floating Text
    // Damage
    public void DisplayDamageNumber(BigNumber damage, Vector3 position, bool isCriticalHit)
    {
        if (!showFloatingText) return;
        GameObject damageTextObject;

        // Critical hits take objects from their own pool, so the two kinds can be styled
        // differently.
        if (isCriticalHit)
        {
            damageTextObject = criticalDamageTextPool.RequestObject();
        }
        else
        {
            damageTextObject = damageTextPool.RequestObject();
        }

        // Position and text are set before activation, so the number first appears at the hit
        // point with the right value.
        damageTextObject.transform.position = position;
        damageTextObject.GetComponent<tk2dTextMesh>().SetText(damage.ToGameDisplayString(true));
        damageTextObject.SetActiveWithCheck(true);
    } // end DisplayDamageNumber

    // Dodge Text
    public void DisplayDodgeText(Vector3 position)
    {
        if (!showFloatingText) return;
        var dodgeText = dodgeTextPool.RequestObject();

        dodgeText.transform.position = position;
        dodgeText.SetActiveWithCheck(true);
    } // end DisplayDodgeText

    // Block Text
    public void DisplayBlockText(Vector3 position)
    {
        if (!showFloatingText) return;
        var blockText = blockTextPool.RequestObject();

        blockText.transform.position = position;
        blockText.SetActiveWithCheck(true);
    } // end DisplayBlockText

    // Gold Amount
    public void DisplayGoldText(Vector3 position, BigNumber amount)
    {
        if (!showFloatingText) return;
        var coinAmount = coinAmountPool.RequestObject();

        coinAmount.transform.position = position;
        coinAmount.GetComponent<tk2dTextMesh>().SetText(amount.ToGameDisplayString(true));
        coinAmount.SetActiveWithCheck(true);
    } // end DisplayGoldText

    #endregion

    public void UpdatePrestigeText(int level)
    {
        // The prestige count is formatted into the localised rank text.
        prestigeText.SetText(string.Format(Language.Get("ui_textformat_prestigerank", "Game"), level.ToString()), true);
    } // end UpdatePrestigeText

    /// <summary>
    /// Each flag tweens one camera anchor from its current offset to its resting offset, or to the
    /// resting offset plus a hide delta. Flags left false leave that edge alone. The hide deltas
    /// are top +500 Y, bottom -1500 Y, left -820 X, right +300 X and ruler -200 X.
    /// </summary>
    public void ToggleUI(bool show, float duration = 0.5f, bool top = false, bool bottom = false, bool left = false, bool right = false, bool progressRuler = false)
    {
        if (top)
        {
            DOTween.To(
                () => { return topCameraAnchor.AnchorOffsetPixels; },
                x =>
                {
                    topCameraAnchor.AnchorOffsetPixels = x;
                    // The anchor is forced to update on every tween step so the attached UI moves
                    // frame by frame, not only when the anchor next updates on its own.
                    topCameraAnchor.ForceUpdateTransform();
                }, topCameraInitialOffset + (show ? new Vector2(0, 0) : new Vector2(0, 500f)), duration);
        }
        if (bottom)
        {
            DOTween.To(
                () => { return bottomCameraAnchor.AnchorOffsetPixels; },
                x =>
                {
                    bottomCameraAnchor.AnchorOffsetPixels = x;
                    bottomCameraAnchor.ForceUpdateTransform();
                }, bottomCameraInitialOffset + (show ? new Vector2(0, 0) : new Vector2(0, -1500f)), duration);
        }
        if (left)
        {
            DOTween.To(
                () => { return leftCameraAnchor.AnchorOffsetPixels; },
                x =>
                {
                    leftCameraAnchor.AnchorOffsetPixels = x;
                    leftCameraAnchor.ForceUpdateTransform();
                }, leftCameraInitialOffset + (show ? new Vector2(0, 0) : new Vector2(-820f, 0)), duration);

            // Hiding the left edge pauses the offer panel's auto-hide, and showing it resumes
            // counting from the current timer value.
            isOfferCounting = show;
        }
        if (right)
        {
            DOTween.To(
                () => { return rightCameraAnchor.AnchorOffsetPixels; },
                x =>
                {
                    rightCameraAnchor.AnchorOffsetPixels = x;
                    rightCameraAnchor.ForceUpdateTransform();
                }, rightCameraInitialOffset + (show ? new Vector2(0, 0) : new Vector2(300f, 0)), duration);

            // The same is done for the right panel's auto-hide timer.
            isEventCounting = show;
        }
        if (progressRuler)
        {
            DOTween.To(
                () => { return progressRulerCameraAnchor.AnchorOffsetPixels; },
                x =>
                {
                    progressRulerCameraAnchor.AnchorOffsetPixels = x;
                    progressRulerCameraAnchor.ForceUpdateTransform();
                }, progressRulerCameraInitialOffset + (show ? new Vector2(0, 0) : new Vector2(-200, 0)), duration);
        }
    }

    public void ToggleEffects(bool value)
    {
        // Switches the particle effects on or off for all nine offer buttons and gates floating
        // text. Three buttons are typed SpriteButton, so their particles are reached through the
        // RotateLoopParticleButton component.
        evmevanCrabOfferButton.particleSystemContainer.gameObject.SetActive(value);
        pearlValuePackOfferButton.particleSystemContainer.gameObject.SetActive(value);
        garnetGemsPackOfferButton.GetComponent<RotateLoopParticleButton>().particleSystemContainer.gameObject.SetActive(value);
        vipSubscriptionOfferButton.particleSystemContainer.gameObject.SetActive(value);
        gemsPackOfferButton.GetComponent<RotateLoopParticleButton>().particleSystemContainer.gameObject.SetActive(value);
        superBundleOfferButton.GetComponent<RotateLoopParticleButton>().particleSystemContainer.gameObject.SetActive(value);
        valuePackOfferButton.particleSystemContainer.gameObject.SetActive(value);
        firstGeneValuePackOfferButton.particleSystemContainer.gameObject.SetActive(value);
        firstConchValuePackOfferButton.particleSystemContainer.gameObject.SetActive(value);
        this.showFloatingText = value;
    } // end ToggleEffects

    public void OpenRateAppUrl()
    {
        // Each Open*Url method passes a fixed address to Application.OpenURL, which hands it to
        // the platform's handler.
        Application.OpenURL("market://details?id=com.evmevan.crabwar");
    } // end OpenRateAppUrl

    public void OpenFacebookUrl() {
        Application.OpenURL("https://www.facebook.com/crabwar");
    } // end OpenFacebookUrl

    public void OpenTwitterUrl() {
        Application.OpenURL("https://twitter.com/evmevan");
    } // end OpenTwitterUrl

    public void OpenYoutubeUrl() {
        Application.OpenURL("http://www.youtube.com/user/Evmevan");
    } // end OpenYoutubeUrl

    public void OpenInstagramUrl() {
        Application.OpenURL("https://www.instagram.com/evmevan/");
    } // end OpenInstagramUrl

    public void OpenRedditUrl() {
        Application.OpenURL("https://reddit.com/r/crabwar");
    }

    public void OpenFacebookGroupUrl() {
        Application.OpenURL("https://www.facebook.com/groups/1881600898532473/about/");
    } //end OpenFacebookGroupUrl

    public void OpenDiscordUrl() {
        Application.OpenURL("https://discordapp.com/invite/SdenGpA");
    }// end OpenDiscordUrl

    public void ShowChangeAccountPopUp(Action onYesCallback, Action onNoCallback = null)
    {
        var changeAccountPopUp = (ChangeAccountPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.CHANGE_ACCOUNT);
        // Only the yes callback is required; the no callback defaults to null.
        changeAccountPopUp.SetCallbacks(onYesCallback, onNoCallback);

        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.CHANGE_ACCOUNT);
    }

    public void ShowGameServiceAchievementUI()
    {
        GameAgent.Instance.showAchievementUI();
    } // end ShowGameServiceAchievementUI

    public void ShowGemExplosionEffect(int gemAmount, int gemCount, Vector3? origin = null, float? zPosition = null)
    {
        // The origin falls back to Vector3.zero, and zPosition replaces only Z. For example,
        // origin (1,2,0) with z -5 places the effect at (1,2,-5). The same pattern is used in the
        // crystal, skill point and conch methods below.
        var effectOrigin = Vector3.zero;
        if (origin.HasValue)
        {
            effectOrigin = origin.Value;
        }

        if (zPosition.HasValue)
        {
            effectOrigin.z = zPosition.Value;
        }

        gemExplosionEffect.gemAmount = gemAmount;
        gemExplosionEffect.gemCount = gemCount;
        // A 0 to 360 degree range spreads the effect in a full circle. The other explosion methods
        // set the same range.
        gemExplosionEffect.startAngle = 0f;
        gemExplosionEffect.endAngle = 360f;

        gemExplosionEffect.transform.position = effectOrigin;
        gemExplosionEffect.gameObject.SetActive(true);

        // The HUD gem text is revealed so the arriving gems have a visible target, which restarts
        // its timeout in Update.
        MonoSingleton<UIManager>.Instance.ShowPlayerGemText();
    } // end ShowGemExplosionEffect

    public void ShowCrystalExplosionEffect(List<CrystalData> crystalDataList, Vector3? origin = null, float? zPosition = null)
    {
        var effectOrigin = Vector3.zero;
        if (origin.HasValue)
        {
            effectOrigin = origin.Value;
        }

        if (zPosition.HasValue)
        {
            effectOrigin.z = zPosition.Value;
        }

        // The list reference itself is assigned to the effect.
        crystalExplosionEffect.crystalDataList= crystalDataList;
        crystalExplosionEffect.startAngle = 0f;
        crystalExplosionEffect.endAngle = 360f;

        crystalExplosionEffect.transform.position = effectOrigin;
        crystalExplosionEffect.gameObject.SetActive(true);
    } // end ShowCrystalExplosionEffect

    public void ShowSkillPointExplosionEffect(int skillPointAmount, Vector3? origin = null, float? zPosition = null)
    {
        var effectOrigin = Vector3.zero;
        if (origin.HasValue)
        {
            effectOrigin = origin.Value;
        }

        if(zPosition.HasValue)
        {
            effectOrigin.z = zPosition.Value;
        }

        skillPointExplosionEffect.skillPointAmount = skillPointAmount;
        skillPointExplosionEffect.startAngle = 0f;
        skillPointExplosionEffect.endAngle = 360f;

        skillPointExplosionEffect.transform.position = effectOrigin;
        skillPointExplosionEffect.gameObject.SetActive(true);
    } // end ShowSkillPointExplosionEffect

    public void ShowConchExplosionEffect(int conchAmount, bool isLegendary, Vector3? origin = null, float? zPosition = null)
    {
        var effectOrigin = Vector3.zero;
        if (origin.HasValue)
        {
            effectOrigin = origin.Value;
        }

        if (zPosition.HasValue)
        {
            effectOrigin.z = zPosition.Value;
        }

        conchExplosionEffect.conchAmount = conchAmount;
        conchExplosionEffect.isLegendary = isLegendary;
        conchExplosionEffect.startAngle = 0f;
        conchExplosionEffect.endAngle = 360f;

        conchExplosionEffect.transform.position = effectOrigin;
        conchExplosionEffect.gameObject.SetActive(true);
    } // end ShowConchExplosionEffect

    public void ShowOfflineGoldEffect(BigNumber offlineGoldAmount)
    {
        // The amount must be set on the effect object before EffectsManager plays it.
        offlineGoldEffect.totalAmount = offlineGoldAmount;

        EffectsManager.Instance.PlayEffect(EffectsManager.Effects.Offline_Gold);
    } // end ShowOfflineGoldEffect

    public void ShowReceiveGemEffect(int gemAmount, int gemCount)
    {
        receiveGemEffect.gemAmount = gemAmount;
        receiveGemEffect.gemCount = gemCount;

        receiveGemEffect.PlayEffect();
    } // end ShowReceiveGemEffect

    public void ShowReceiveRewardEffect(RewardData rewardData, Action onTriggerCallback = null, Action onCompleteCallback = null)
    {
        receiveRewardEffect.rewardData = rewardData;
        // PlayEffect takes the completion callback first and the trigger callback second, the
        // reverse of this method's parameter order.
        receiveRewardEffect.PlayEffect(onCompleteCallback, onTriggerCallback);
    } // end ShowReceiveRewardEffect

    public void HideReceiveRewardEffect(bool hasAnimation = true)
    {
        // With hasAnimation set to false, the effect object is also deactivated immediately
        // instead of being left to finish.
        receiveRewardEffect.StopEffect();
        if (!hasAnimation)
        {
            receiveRewardEffect.gameObject.SetActive(false);
        }
    } // end HideReceiveRewardEffect

    public void ShowReceiveTournamentRewardEffect(int gemAmount, int gemCount, List<CrystalData> crystalDataList = null, int skillPointAmount = 0, int trophies = 0, Action onCompleteCallback = null)
    {
        // Split into Set and Play so callers can set the amounts now and start the effect later.
        SetReceiveTournamentRewardEffect(gemAmount, gemCount, crystalDataList, skillPointAmount, trophies);
        PlayReceiveTournamentRewardEffect(onCompleteCallback);
    }

    public void SetReceiveTournamentRewardEffect(int gemAmount, int gemCount, List<CrystalData> crystalDataList, int skillPointAmount, int trophies)
    {
        receiveTournamentRewardEffect.gemAmount = gemAmount;
        receiveTournamentRewardEffect.gemCount = gemCount;
        receiveTournamentRewardEffect.crystalDataList = crystalDataList;
        receiveTournamentRewardEffect.skillPointAmount = skillPointAmount;
        receiveTournamentRewardEffect.trophyAmount = trophies;
    }

    public void PlayReceiveTournamentRewardEffect(Action onCompleteCallback = null)
    {
        receiveTournamentRewardEffect.PlayEffect(onCompleteCallback, null);
    }

    public void ShowReceiveRewardGravityEffect(int gemAmount, int gemCount, List<CrystalData> crystalDataList = null, int skillPointAmount = 0, int trophies = 0, int chestAmount = 0, Action onCompleteCallback = null, Vector3 pos = default(Vector3), int eventChest=0, int burrowCrabAmount=0)
    {
        receiveRewardGravityEffect.gemAmount = gemAmount;
        receiveRewardGravityEffect.gemCount = gemCount;
        receiveRewardGravityEffect.crystalDataList = crystalDataList;
        receiveRewardGravityEffect.skillPointAmount = skillPointAmount;
        receiveRewardGravityEffect.trophyAmount = trophies;
        receiveRewardGravityEffect.chestAmount = chestAmount;
        receiveRewardGravityEffect.eventChestAmount = eventChest;
        receiveRewardGravityEffect.burrowCrabAmount = burrowCrabAmount;

        // Passing the default Vector3.zero selects the normal PlayEffect. Any other position plays
        // the sprite-less variant starting from that point.
        if (pos != default(Vector3))
        {
            receiveRewardGravityEffect.PlayEffectWithNoSprite(onCompleteCallback, null, pos);
        }
        else
        {
            receiveRewardGravityEffect.PlayEffect(onCompleteCallback, null);
        }
    }

    // Event Alert
    public void OnProgressUpdatedEventAlert()
    {
        // Below progress 150 the handler stays subscribed and waits. From 150 on it unsubscribes
        // in both branches, so the check runs at most once after the threshold.
        if ((int)PlayerSystem.Instance.Progress < 150)
            return;
        // For example, at progress 150 with a faction already chosen, or with the event inactive,
        // the handler unsubscribes without an alert.
        if (!MonoSingleton<EventsManager>.Instance.CheckIsEventActive("TRADEWAR2019", true)
            || PlayerSystem.Instance.IsFirstFaction || PlayerSystem.Instance.IsSecondFaction)
        {
            PlayerSystem.Instance.OnProgressUpdated -= OnProgressUpdatedEventAlert;
            return;
        }
        butterflyEventButton.EventRequirementFulfilledAlert();
        PlayerSystem.Instance.OnProgressUpdated -= OnProgressUpdatedEventAlert;
    }

    private void PlayerNameChangedHandler()
    {
        UpdatePlayerName(PlayerSystem.Instance.Name);
    } // end PlayerNameChangedHandler

    private void PlayerCustomCreatureUpdatedHandler()
    {
        UpdatePlayerCustomCreatureUI();
    } // end PlayerCustomCreatureUpdatedHandler

    private void SkillTreeButtonClickHandler()
    {
        skillTreeManager.Show();
    } // end SkillTreeButtonClickHandler

    private void SkillTreeManagerHiddenHandler()
    {
        // Restores both cameras and resumes the game when the skill tree closes, undoing
        // SkillTreeManagerShownHandler.
        uiCamera.gameObject.SetActive(true);
        GameManager.Instance.gameCamera.gameObject.SetActive(true);
        GameManager.Instance.ResumeGame();
    } // end SkillTreeManagerHiddenHandler

    private void SkillTreeManagerShownHandler()
    {
        // The full-screen skill tree turns off the UI and game cameras and pauses the game while
        // it is open.
        uiCamera.gameObject.SetActive(false);
        GameManager.Instance.gameCamera.gameObject.SetActive(false);
        GameManager.Instance.PauseGame();
    } // end SkillTreeManagerShownHandler

    private void AncientScarabButtonClickHandler()
    {
        // Shows the scarab pop-up only when it is not already active, so repeat taps do not call
        // ShowPopUp again.
        if (PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.ANCIENT_SCARAB_POPUP).gameObject.activeSelf == false)
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ANCIENT_SCARAB_POPUP);
    }

    private void MonthlyTreeManagerHiddenHandler()
    {
        // The monthly tree uses the same camera and pause handling as the skill tree.
        uiCamera.gameObject.SetActive(true);
        GameManager.Instance.gameCamera.gameObject.SetActive(true);
        GameManager.Instance.ResumeGame();
    } // end MonthlyTreeManagerHiddenHandler

    private void MonthlyTreeManagerShowHandler()
    {
        uiCamera.gameObject.SetActive(false);
        GameManager.Instance.gameCamera.gameObject.SetActive(false);
        GameManager.Instance.PauseGame();
    } // end MonthlyTreeManagerShowHandler

    private void GameManagerResumedHandler()
    {
        // Resuming shows the UI container and restarts the offer countdown from the current timer
        // value.
        uiContainer.SetActive(true);
        isOfferCounting = true;

    } // end GameManagerResumedHandler

    private void GameManagerGamePausedHandler()
    {
        // Pausing hides the whole UI container and freezes the offer panel's auto-hide.
        uiContainer.SetActive(false);
        isOfferCounting = false;

    } // end GameManagerGamePausedHandler

    private void TournamentButtonClickHandler()
    {
        // Uses the same reveal-then-open pattern as the daily dungeon button.
        if(!rightEventButtonState)
        {
            ShowRightSideEventButtons();
        }
        else
        {
            isEventCounting = false;
            if (!TournamentManager.Instance.IsConnectionReachable)
            {
                PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.TOURNAMENT_INTERNET_REQUIRED);
                // Without a connection the pop-up explains the requirement, and counting resumes
                // because no tournament pop-up will be open.
                isEventCounting = true;
            }
            else
            {
                // A player below the default tier who has Joined or Left is sent to the old-reward
                // claim pop-up first; everyone else gets the main tournament pop-up.
                if (TournamentManager.Instance.PlayerTier < TournamentManager.Instance.GetDefaultTierSettings().tier &&
                (TournamentManager.Instance.CurrentPlayerStatus == TournamentManager.PlayerStatus.Joined || TournamentManager.Instance.CurrentPlayerStatus == TournamentManager.PlayerStatus.Left))
                {
                    PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.TOURNAMENT_CLAIM_OLD);
                }
                else
                {
                    PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.TOURNAMENT);
                }
            }
        }

    }

    public void DisplayErrorCodePopUp(string title = "", string message = "", int code = -1)
    {
        // A null or empty title or message is replaced by the localised generic error text. The
        // code, -1 by default, is passed to SetMessage unchanged.
        if (String.IsNullOrEmpty(title))
        {
            title = Language.Get("ui_text_genericerror_title", "Game");
        }

        if (String.IsNullOrEmpty(message))
        {
            message = Language.Get("ui_text_genericerror_desc", "Game");
        }

        var popup = (ErrorCodePopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.ERROR_CODE);
        popup.SetTitle(title);
        popup.SetMessage(message, code);

        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR_CODE);
    }

    private void ShowLeftSideOfferButton(Transform buttonTransform, bool showAnimation)
    {
        // A negative index means the button is new to the column; otherwise it is repositioned in
        // its existing slot.
        int indexOf = leftSideOfferButtonsList.IndexOf(buttonTransform);

        // Full buttons, wait for spot available
        if (indexOf < 0)
        {
            // The capacity is 6 buttons when there are at most 2 event buttons and 7 otherwise.
            // For example, 2 events plus 5 offers make 7, which is above 6, so the button is
            // queued. 3 events plus 5 offers make 8, which is above 7, so it is queued too.
            if (leftSideEventButtonsList.Count + leftSideOfferButtonsList.Count > 6 && leftSideEventButtonsList.Count <= 2 ||
                leftSideEventButtonsList.Count + leftSideOfferButtonsList.Count > 7 && leftSideEventButtonsList.Count > 2)
            {
                offerButtonsFullQueue.Enqueue(buttonTransform);
                return;
            }
        }

        if (indexOf < 0)
        {

            indexOf = leftSideOfferButtonsList.Count;
            leftSideOfferButtonsList.Add(buttonTransform);

            // A new button starts parked at Y 350 so that the animated path slides it down into
            // its slot.
            buttonTransform.SetLocalPositionY(350f);

            // The first offer button also brings the show-more button in at X 160. Show-more
            // always sits at the first offer slot.
            if (indexOf == 0)
            {
                Transform moreBtnTransform = leftShowMoreButton.GetComponent<Transform>();
                moreBtnTransform.SetLocalPositionX(160f);
                moreBtnTransform.SetLocalPositionY(350f);
            }

            isOfferCounting = true;
            offerTimer = 0f;
            ShowOfferButtons(true);
        }

        buttonTransform.SetLocalPositionX(80f);

        buttonTransform.DOKill();

        int newLeftEventCount = leftSideEventButtonsList.Count;
        if (idolQuestButton.IsEnabled && ancientScarabButton.IsEnabled && newLeftEventCount > 1)
        {
            newLeftEventCount = newLeftEventCount - 1;
        }

        if (showAnimation)
        {
            buttonTransform.gameObject.SetActiveWithCheck(true);

            // Slot Y is -171 - 200*(index + adjusted event count). For example, index 1 with 2
            // event buttons in separate rows gives -171 - 600 = -771.
            buttonTransform.DOLocalMoveY(-171f - 200f * (indexOf + newLeftEventCount), 0.5f).SetEase(Ease.InOutCirc);
            if (indexOf == 0)
            {
                leftShowMoreButton.GetComponent<Transform>().DOLocalMoveY(-171f - 200f * (newLeftEventCount), 0.5f).SetEase(Ease.InOutCirc);
                leftShowMoreButton.IsEnabled = true;
            }
        }
        else
        {
            buttonTransform.gameObject.SetActiveWithCheck(true);

            buttonTransform.SetLocalPositionY(-171f - 200f * (indexOf + newLeftEventCount));
            if (indexOf == 0)
            {
                leftShowMoreButton.GetComponent<Transform>().SetLocalPositionY(-171f - 200f * (newLeftEventCount));
                leftShowMoreButton.IsEnabled = true;
            }
        }
        // Z ordering is recomputed because the column count has changed.
        CheckToHideSideButtons();
    }

    private void HideLeftSideOfferButton(Transform buttonTransform, bool showAnimation)
    {
        // The index is taken before removal, so the slide-out target is 1500 - 200*index. A button
        // that is not in the list gets -1 and targets Y 1700.
        int indexOf = leftSideOfferButtonsList.IndexOf(buttonTransform);

        buttonTransform.DOKill();

        if (showAnimation)
        {
            buttonTransform.DOLocalMoveY(1500f - 200f * indexOf, 0.5f).SetEase(Ease.InOutCirc).OnComplete(() =>
            {
                buttonTransform.gameObject.SetActiveWithCheck(false);
            });
        }
        else
        {
            buttonTransform.SetLocalPositionY(1500f - 200f * indexOf);
            buttonTransform.gameObject.SetActiveWithCheck(false);
        }

        // Buttons that are not in the list are only moved and hidden; the list and the queue are
        // left alone.
        if (indexOf < 0) return;

        int newLeftEventCount = leftSideEventButtonsList.Count;
        if (idolQuestButton.IsEnabled && ancientScarabButton.IsEnabled && newLeftEventCount > 1)
        {
            newLeftEventCount = newLeftEventCount - 1;
        }

        leftSideOfferButtonsList.Remove(buttonTransform);

        // Each later button moves up one slot. For example, removing index 1 of 3 sends the old
        // index 2 to -171 - 200*(1 + event count).
        for (int i = indexOf; i < leftSideOfferButtonsList.Count; i++)
        {
            if (showAnimation)
            {
                leftSideOfferButtonsList[i].DOKill();
                leftSideOfferButtonsList[i].DOLocalMoveY(-171f - 200f * (i + newLeftEventCount), 0.5f).SetEase(Ease.InOutCirc);
            }
            else
            {
                leftSideOfferButtonsList[i].DOKill();
                leftSideOfferButtonsList[i].SetLocalPositionY(-171f - 200f * (i + newLeftEventCount));
            }
        }

        // Hide More Button
        if (leftSideOfferButtonsList.Count == 0)
        {
            // An empty offer list also takes show-more off to X -300 and disables it.
            if (showAnimation)
            {
                leftShowMoreButton.GetComponent<Transform>().DOLocalMoveX(-300f, 0.5f).SetEase(Ease.InOutSine);
            }
            else
            {
                leftShowMoreButton.GetComponent<Transform>().SetLocalPositionX(-300f);
            }

            leftShowMoreButton.IsEnabled = false;
        }

        if (offerButtonsFullQueue.Count > 0)
        {
            // These thresholds mirror the capacity check in ShowLeftSideOfferButton, one below the
            // queueing limits.
            if ((leftSideEventButtonsList.Count + leftSideOfferButtonsList.Count) < 7 && leftSideEventButtonsList.Count <= 2 ||
                (leftSideEventButtonsList.Count + leftSideOfferButtonsList.Count) < 8 && leftSideEventButtonsList.Count > 2)
            {
                // Waits 0.5 seconds for the slide-out and checks the queue again, because another
                // call may have emptied it in the meantime. The queued button is placed with no
                // animation.
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    if (offerButtonsFullQueue.Count > 0)
                    {
                        ShowLeftSideOfferButton(offerButtonsFullQueue.Dequeue(), false);
                    }
                });
            }
        }
    }

    private void ShowLeftSideEventButton(Transform buttonTransform, bool showAnimation)
    {
        int indexOf = leftSideEventButtonsList.IndexOf(buttonTransform);

        if (indexOf < 0)
        {
            // A new event button is appended and parked at Y 350, and every offer button moves
            // down one slot to make room.
            indexOf = leftSideEventButtonsList.Count;
            leftSideEventButtonsList.Add(buttonTransform);

            buttonTransform.SetLocalPositionY(350f);

            ShiftLeftSideOfferButtons(showAnimation);
        }

        buttonTransform.SetLocalPositionX(80f);

        buttonTransform.DOKill();

        // Past the second entry, the slot index is reduced by one while the idol quest and scarab
        // buttons share the top row.
        if (idolQuestButton.IsEnabled && ancientScarabButton.IsEnabled && indexOf > 1)
        {
            indexOf = indexOf - 1;
        }

        if (showAnimation)
        {
            buttonTransform.DOLocalMoveY(-171f - 200f * indexOf, 0.5f).SetEase(Ease.InOutCirc);
        }
        else
        {
            buttonTransform.SetLocalPositionY(-171f - 200f * indexOf);
        }

        CheckToHideSideButtons();
    }

    private void HideLeftSideEventButton(Transform buttonTransform, bool showAnimation)
    {
        // Unlike HideLeftSideOfferButton, this only moves the button to 1500 - 200*index and
        // leaves it active.
        int indexOf = leftSideEventButtonsList.IndexOf(buttonTransform);

        buttonTransform.DOKill();

        if (showAnimation)
        {
            buttonTransform.DOLocalMoveY(1500f - 200f * indexOf, 0.5f).SetEase(Ease.InOutCirc);
        }
        else
        {
            buttonTransform.SetLocalPositionY(1500f - 200f * indexOf);
        }

        if (indexOf < 0) return;

        int newLeftEventCount = leftSideEventButtonsList.Count;
        if (idolQuestButton.IsEnabled && ancientScarabButton.IsEnabled && newLeftEventCount > 1)
        {
            newLeftEventCount = newLeftEventCount - 1;
        }

        // Later event buttons move to slot newLeftEventCount - 1. That count is taken before this
        // button is removed and includes the shared-row adjustment.
        for (int i = indexOf + 1; i < leftSideEventButtonsList.Count; i++)
        {
            if (showAnimation)
            {
                leftSideEventButtonsList[i].DOKill();
                leftSideEventButtonsList[i].DOLocalMoveY(-171f - 200f * (newLeftEventCount - 1), 0.5f).SetEase(Ease.InOutCirc);
            }
            else
            {
                leftSideEventButtonsList[i].DOKill();
                leftSideEventButtonsList[i].SetLocalPositionY(-171f - 200f * (newLeftEventCount - 1));
            }
        }

        leftSideEventButtonsList.Remove(buttonTransform);

        // After removal, the offer buttons are repositioned using the new event count.
        ShiftLeftSideOfferButtons(showAnimation);

        CheckToHideSideButtons();
    }

    private void InsertLeftSideOfferButton(Transform buttonTransform, int index, bool showAnimation)
    {
        // Inserts at a given slot when the index already exists in the list, shifting later
        // buttons down one slot; otherwise it falls back to appending. The Y here uses the slot
        // index alone, without the event-button offset that ShowLeftSideOfferButton adds.
        if (leftSideOfferButtonsList.HasIndex(index))
        {
            int indexOf = leftSideOfferButtonsList.IndexOf(buttonTransform);

            if (indexOf < 0 || indexOf != index)
            {
                for (int i = index; i < leftSideOfferButtonsList.Count; i++)
                {
                    if (showAnimation)
                    {
                        leftSideOfferButtonsList[i].DOKill();
                        leftSideOfferButtonsList[i].DOLocalMoveY(-171f - 200f * (i + 1), 0.5f).SetEase(Ease.InOutCirc);
                    }
                    else
                    {
                        leftSideOfferButtonsList[i].DOKill();
                        leftSideOfferButtonsList[i].SetLocalPositionY(-171f - 200f * (i + 1));
                    }
                }

                leftSideOfferButtonsList.Insert(index, buttonTransform);
                buttonTransform.SetLocalPositionY(350f);

                if (leftSideOfferButtonsList.Count == 0)
                {
                    Transform moreBtnTransform = leftShowMoreButton.GetComponent<Transform>();
                    moreBtnTransform.SetLocalPositionX(150f);
                    moreBtnTransform.SetLocalPositionY(350f);
                }

                indexOf = index;
            }

            buttonTransform.SetLocalPositionX(80f);

            buttonTransform.DOKill();

            if (showAnimation)
            {
                buttonTransform.gameObject.SetActiveWithCheck(true);

                buttonTransform.DOLocalMoveY(-171f - 200f * indexOf, 0.5f).SetEase(Ease.InOutCirc);
                if (leftSideOfferButtonsList.Count == 0)
                {
                    leftShowMoreButton.GetComponent<Transform>().DOLocalMoveY(-171f - 200f * indexOf, 0.5f).SetEase(Ease.InOutCirc);

                    leftShowMoreButton.IsEnabled = true;
                }
            }
            else
            {
                buttonTransform.gameObject.SetActiveWithCheck(true);

                buttonTransform.SetLocalPositionY(-171f - 200f * indexOf);
                if (leftSideOfferButtonsList.Count == 0)
                {
                    leftShowMoreButton.GetComponent<Transform>().SetLocalPositionY(-171f - 200f * indexOf);

                    leftShowMoreButton.IsEnabled = true;
                }
            }
        }
        else
        {
            ShowLeftSideOfferButton(buttonTransform, showAnimation);
        }

        CheckToHideSideButtons();
    }

    private void InsertLeftSideEventButton(Transform buttonTransform, int index, bool showAnimation, bool isJadeBtn = false)
    {
        // A button that is already listed is ignored, so repeated Show calls do not duplicate it.
        if (leftSideEventButtonsList.Contains(buttonTransform)) return;

        if (leftSideEventButtonsList.HasIndex(index))
        {
            int indexOf = leftSideEventButtonsList.IndexOf(buttonTransform);

            // Idol Quest button is already shown, move it aside and insert jade button at first place
            if (isJadeBtn && idolQuestButton.IsEnabled)
            {
                if (showAnimation)
                {
                    idolQuestButton.transform.DOKill();
                    idolQuestButton.transform.DOLocalMoveX(250f, 0.5f).SetEase(Ease.InOutCirc);
                }
                else
                {
                    idolQuestButton.transform.DOKill();
                    idolQuestButton.transform.SetLocalPositionX(250f);
                }
                leftSideEventButtonsList.Insert(index, buttonTransform);
                indexOf = index;
            }
            else if (indexOf < 0)
            {
                // Later buttons are shifted down only when neither top-row button is enabled.
                // Otherwise the new button shares the top row and the stack keeps its slots.
                if (!ancientScarabButton.IsEnabled && !idolQuestButton.IsEnabled)
                {
                    for (int i = index; i < leftSideEventButtonsList.Count; i++)
                    {
                        if (showAnimation)
                        {
                            leftSideEventButtonsList[i].DOKill();
                            leftSideEventButtonsList[i].DOLocalMoveY(-171f - 200f * (i + 1), 0.5f).SetEase(Ease.InOutCirc);
                        }
                        else
                        {
                            leftSideEventButtonsList[i].DOKill();
                            leftSideEventButtonsList[i].SetLocalPositionY(-171f - 200f * (i + 1));
                        }
                    }
                }

                leftSideEventButtonsList.Insert(index, buttonTransform);
                buttonTransform.SetLocalPositionY(350f);
                // Offer buttons are shifted only while there are fewer than 3 event buttons.
                if (leftSideEventButtonsList.Count < 3)
                {
                    ShiftLeftSideOfferButtons(showAnimation);
                }
                indexOf = index;
            }

            buttonTransform.gameObject.SetActiveWithCheck(true);
            buttonTransform.SetLocalPositionX(80f);
            // A non-scarab button goes to X 250 when the scarab is enabled, leaving X 80 to the
            // scarab.
            if (!isJadeBtn && ancientScarabButton.IsEnabled)
            {
                buttonTransform.SetLocalPositionX(250f);
            }
            buttonTransform.DOKill();

            if (showAnimation)
            {
                // Inserted event buttons always target the top row at Y -171, whatever index they
                // were given.
                buttonTransform.DOLocalMoveY(-171f, 0.5f).SetEase(Ease.InOutCirc);
            }
            else
            {
                buttonTransform.SetLocalPositionY(-171f);
            }
        }
        else
        {
            // An empty list has no index 0, so the first event button is appended through
            // ShowLeftSideEventButton.
            ShowLeftSideEventButton(buttonTransform, showAnimation);
        }

        CheckToHideSideButtons();
    }

    /// <summary>
    /// Places offer i at Y -171 - 200*(i + event count), using the raw event count with no
    /// shared-row adjustment. For example, with 1 event button, offer 0 goes to -371. Show-more
    /// follows the first offer slot.
    /// </summary>
    private void ShiftLeftSideOfferButtons(bool showAnimation)
    {
        for (int i = 0; i < leftSideOfferButtonsList.Count; i++)
        {
            if (showAnimation)
            {
                leftSideOfferButtonsList[i].DOKill();
                leftSideOfferButtonsList[i].DOLocalMoveY(-171f - 200f * (i + leftSideEventButtonsList.Count), 0.5f).SetEase(Ease.InOutCirc);

            }
            else
            {
                leftSideOfferButtonsList[i].DOKill();
                leftSideOfferButtonsList[i].SetLocalPositionY(-171f - 200f * (i + leftSideEventButtonsList.Count));
            }
        }

        if (showAnimation)
        {
            leftShowMoreButton.GetComponent<Transform>().DOLocalMoveY(-171f - 200f * (leftSideEventButtonsList.Count), 0.5f).SetEase(Ease.InOutSine);

        }
        else
        {
            leftShowMoreButton.GetComponent<Transform>().SetLocalPositionY(-171f - 200f * (leftSideEventButtonsList.Count));
        }
    }

    /// <summary>
    /// Restacks event button i at Y -171 - 200*i. Z ordering is recomputed after each move
    /// completes, or immediately when not animated.
    /// </summary>
    private void ShiftLeftSideEventButtons(bool showAnimation)
    {
        for (int i = 0; i < leftSideEventButtonsList.Count; i++)
        {
            if (showAnimation)
            {
                leftSideEventButtonsList[i].DOKill();
                leftSideEventButtonsList[i].DOLocalMoveY(-171f - 200f * i, 0.5f).SetEase(Ease.InOutCirc).OnComplete(() => { CheckToHideSideButtons(); });
                
            }
            else
            {
                leftSideEventButtonsList[i].DOKill();
                leftSideEventButtonsList[i].SetLocalPositionY(-171f - 200f * i);
                CheckToHideSideButtons();
            }
        }
    }

    public Vector3 GameWorldToUiPosition(Vector3 gameWorldPosition)
    {
        // Converts through screen space. The screen point's Z, the distance from the game camera,
        // is passed unchanged to the UI camera's ScreenToWorldPoint.
        return uiCamera.ScreenToWorldPoint(GameManager.Instance.gameCamera.WorldToScreenPoint(gameWorldPosition));
    } // end GameWorldToUiPosition

    public Vector3 UiToGameWorldPosition(Vector3 uiPosition)
    {
        // The inverse mapping: from UI world space through screen space into game world space.
        return GameManager.Instance.gameCamera.ScreenToWorldPoint(uiCamera.WorldToScreenPoint(uiPosition));
    } // end UiToGameWorldPosition

    public void UpdateLaunchBurrowCrabButton()
    {
        // The launch button is visible only while at least one burrow crab is held. Its count text
        // is updated either way.
        if (PlayerSystem.Instance.BurrowCrabCount > 0)
        {
            launchBurrowCrabButton.gameObject.SetActiveWithCheck(true);
        }
        else
        {
            launchBurrowCrabButton.gameObject.SetActiveWithCheck(false);
        }

        launchBurrowCrabButton.UpdateCountText();
    } // end UpdateLaunchBurrowCrabButton

    public void ShowVipSubscriptionOfferPopUp()
    {
        // Chooses the promo version of the VIP pop-up while that promotion is active, and the
        // regular one otherwise.
        if (MonoSingleton<PromotionManager>.Instance.GetIsVIPPackPromoActive())
        {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.VIP_PACK_OFFER_PROMO);
        }
        else
        {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.VIP_PACK_OFFER);
        }
    } // end ShowVipSubscriptionOfferPopUp

    public void ShowCoopButton(bool showAnimation = false)
    {
        ShowRightSideButton(coopButton, showAnimation);
    }

    public void HideCoopButton(bool showAnimation = false)
    {
        HideRightSideButton(coopButton, showAnimation);
    }

    private void CoopButtonClickHandler()
    {
        // Taps are ignored while a tutorial runs. Otherwise the button uses the same
        // reveal-then-open pattern as the other right-side buttons.
        if (!TutorialManager.Instance.IsTutorialRunning)
        {
            if (!rightEventButtonState)
            {
                ShowRightSideEventButtons();
            }
            else
            {
                isEventCounting = false;
                PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.COOP_MAIN);
            }
        }
    } // end CoopButtonClickHandler

    private void ShowRightSideButton(SpriteButton button, bool showAnimation, bool isGoldBoost = false)
    {
        // Any running move on this button jumps to its end first, so the new placement is not
        // overwritten.
        button.transform.DOComplete();

        // A new non-gold-boost button is inserted at index 0, and the column is relaid from the
        // top. For example, three buttons sit at Y -325, -445 and -565. A button that is already
        // listed only slides in on X.
        if (!isGoldBoost && !rightSideButtonsList.Contains(button.transform))
        {
            rightSideButtonsList.Insert(0, button.transform);

            for (int i = 0; i < rightSideButtonsList.Count; i++)
            {
                if (showAnimation)
                {
                    rightSideButtonsList[i].DOLocalMoveY(-325f - 120f * i, 0.5f).SetEase(Ease.InOutCirc);
                }
                else
                {
                    rightSideButtonsList[i].SetLocalPositionY(-325f - 120 * i);
                }
            }

            // The first right-side button brings show-more in at X -100 and starts the auto-hide
            // countdown with the panel marked retracted.
            if (rightSideButtonsList.Count == 1)
            {
                if (showAnimation)
                {
                    rightShowMoreButton.GetComponent<Transform>().DOLocalMoveX(-100f, 0.5f).SetEase(Ease.InOutSine);
                }
                else
                {
                    rightShowMoreButton.GetComponent<Transform>().SetLocalPositionX(-100f);
                }

                isEventCounting = true;
                eventTimer = 0f;
                rightEventButtonState = false;
            }
        }

        if (showAnimation)
        {
            // Slides in on X to -200. Hidden buttons are parked at X 50 by HideRightSideButton.
            button.transform.DOLocalMoveX(-200f, 0.5f).SetEase(Ease.InOutCirc);
        }
        else
        {
            button.transform.SetLocalPositionX(-200f);
        }

        button.IsEnabled = true;
    }

    private void HideRightSideButton(SpriteButton button, bool showAnimation, bool isGoldBoost = false)
    {
        button.transform.DOComplete();

        if (showAnimation)
        {
            button.transform.DOLocalMoveX(50f, 0.5f).SetEase(Ease.InOutCirc);
        }
        else
        {
            button.transform.SetLocalPositionX(50f);
        }

        // The other buttons keep their Y here; they are relaid the next time ShowRightSideButton
        // adds a button.
        if(!isGoldBoost)
        {
            rightSideButtonsList.Remove(button.transform);
        }

        // When the column is empty, show-more is parked at X 50 with the buttons. For the gold
        // boost this depends on the other buttons, because the gold boost is never in the list.
        if (rightSideButtonsList.Count == 0)
        {
            if (showAnimation)
            {
                rightShowMoreButton.GetComponent<Transform>().DOLocalMoveX(50f, 0.5f).SetEase(Ease.InOutSine);
            }
            else
            {
                rightShowMoreButton.GetComponent<Transform>().SetLocalPositionX(50f);
            }

        }

        button.IsEnabled = false;
    }

    public void ShowEventInstantChestPopup(int chestCount, Action<int> completedCallback, int rewardIndex)
    {
        var eventInstantChestPopup = (EventInstantChestPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.EVENTINSTANTCHEST);
        // The pop-up is configured before it is shown, and the completion callback receives an int
        // result.
        eventInstantChestPopup.Setup(chestCount, completedCallback, rewardIndex);
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.EVENTINSTANTCHEST, true);
    }

    public void ShowDynamicRewardPopup(SelectableRewardItemData rewardItemData, Action<int> completedCallback, int rewardIndex)
    {
        var popup = (DynamicRewardPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.DYNAMIC_REWARD);
        popup.Setup(rewardItemData, completedCallback, rewardIndex);
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.DYNAMIC_REWARD, true);
    }

    public void MinimizeRightSideIcons(bool showAnimation)
    {
        // Any running container tween is finished at its end value first, so an earlier minimize
        // or maximize cannot land after this one.
        rightSideButtonContainer.DOComplete();

        if (showAnimation)
        {
            rightSideButtonContainer.DOLocalMoveX(150f, 0.5f).SetEase(Ease.InOutCirc);
        }
        else
        {
            rightSideButtonContainer.SetLocalPositionX(150f);
        }
    }

    public void MaximizeRightSideIcons(bool showAnimation)
    {
        rightSideButtonContainer.DOComplete();

        if (showAnimation)
        {
            // Returns the container to X 0, the position that MinimizeRightSideIcons moves it away
            // from.
            rightSideButtonContainer.DOLocalMoveX(0f, 0.5f).SetEase(Ease.InOutCirc);
        }
        else
        {
            rightSideButtonContainer.SetLocalPositionX(0f);
        }
    }
}
