using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using Parse;
using UnityEngine;

/// <summary>
/// Runs a session: loads the game's systems behind the loading screen, starts play on the first
/// tap, pauses and resumes it, and saves it.
/// </summary>
public class GameManager : MonoSingleton<GameManager>
{
    public enum GameMode
    {
        Normal,
        Special_DailyDungeon,
        Special_Coop,
        Tournament_Disconnected
    }

    public enum GameState
    {
        Loading,
        Playing,
        Paused
    }

    public Camera gameCamera;
    public Transform creaturesContainer;
    public Transform bossSpawnPosition;
    public float distancePerProgress = 10f;
    public FBSharePopUp facebookShareObject;
    /// <summary>
    /// Seconds between the saves made while playing; an unforced save within
    /// minimumSaveInterval of the last one is skipped.
    /// </summary>
    public float autoSaveInterval = 30f;
    public float minimumSaveInterval = 5f;

    public event Action OnGamePaused;
    public event Action OnGameResumed;
    public event Action OnLeaveBoss;

    public GameMode CurrentGameMode { get; private set; }
    public GameState CurrentGameState { get; private set; }
    public bool AutoPlayEffects { get; set; }
    public bool IsPowerSaveOn { get; private set; }

    private float nextAutoSaveTime;
    private bool areButtonConditionsHooked;
    /// <summary>Whether each side, event and offer button was last shown (true) or hidden (false).</summary>
    private readonly Dictionary<string, bool> shownButtons = new Dictionary<string, bool>();
    /// <summary>What a gift of each type gives: an amount of a shop item type, or copies of a shop product.</summary>
    private static readonly Dictionary<GiftData.GiftType, ShopItem.ItemType> GiftItemTypes = new Dictionary<GiftData.GiftType, ShopItem.ItemType>
    {
        { GiftData.GiftType.Pearl, ShopItem.ItemType.Gems },
        { GiftData.GiftType.Gem, ShopItem.ItemType.Crystals },
        { GiftData.GiftType.GenePoint, ShopItem.ItemType.SkillPoint },
        { GiftData.GiftType.GarnetGemFullSet, ShopItem.ItemType.GarnetGemFullSet },
        { GiftData.GiftType.Chest, ShopItem.ItemType.Chest },
        { GiftData.GiftType.EventChest, ShopItem.ItemType.EventChest },
    };
    private static readonly Dictionary<GiftData.GiftType, string> GiftProducts = new Dictionary<GiftData.GiftType, string>
    {
        { GiftData.GiftType.EvmevanPack, "com.evmevan.crabwar.bundle.evmevancrab" },
        { GiftData.GiftType.PearlsValuePack, "com.evmevan.crabwar.bundle.pearlvaluepack" },
        { GiftData.GiftType.GarnetGemsPack, "com.evmevan.crabwar.bundle.garnetgemspack" },
        { GiftData.GiftType.VipPack, "com.evmevan.crabwar.subscription.vip" },
        { GiftData.GiftType.AmethystGemSet, "com.evmevan.crabwar.amethystgemset" },
        { GiftData.GiftType.EmeraldGemSet, "com.evmevan.crabwar.emeraldgemset" },
        { GiftData.GiftType.GarnetGemSet, "com.evmevan.crabwar.garnetgemset" },
        { GiftData.GiftType.EventChestPack, "com.evmevan.crabwar.eventchest" },
    };

    protected override void init()
    {
        base.init();

        CurrentGameMode = GameMode.Normal;
        CurrentGameState = GameState.Loading;
        AutoPlayEffects = true;
    }

    /// <summary>
    /// Brings up the game's systems one after another, reporting the loading bar's share from
    /// 0.4 to 0.95 as each is ready. Each system registers its save data as it starts, and takes
    /// what the loaded save holds for it.
    /// </summary>
    public IEnumerator StartLoad(Action<float> onProgress)
    {
        MonoSingleton<TimeManager>.Instance.SyncServerTime();
        yield return StartCoroutine(MonoSingleton<ObjectPoolManager>.Instance.LoadAsyncCoroutine());
        onProgress(0.45f);

        PlayerSystem.Instance.ExternalCallProgressUpdate();
        // The parts that only keep player data register it as they start, so they all start
        // before the first save.
        ISaveGameDataHandler[] savedParts =
        {
            MonoSingleton<StatisticsManager>.Instance, MonoSingleton<CrystalManager>.Instance, MonoSingleton<SkillManager>.Instance,
            MonoSingleton<ArtifactManager>.Instance, MonoSingleton<AchievementsManager>.Instance, MonoSingleton<MissionManager>.Instance,
            MonoSingleton<TutorialManager>.Instance, MonoSingleton<CoopManager>.Instance, MonoSingleton<CustomCreatureManager>.Instance,
            MonoSingleton<RewardManager>.Instance
        };
        PlayerCreatureSystem.Init();
        AutoCreatureSystem.Init();
        SpecialCreatureSystem.Init();
        MonoSingleton<EvolutionManager>.Instance.Load();
        MonoSingleton<PowerUpManager>.Instance.Load();
        // The mount is set up first, so its save (loaded next) restores when its skill was last used.
        MonoSingleton<KingMountManager>.Instance.Init();
        MonoSingleton<KingMountManager>.Instance.Load();
        onProgress(0.55f);

        MonoSingleton<ShopManager>.Instance.Load();
        MonoSingleton<DailyDungeonManager>.Instance.Load();
        MonoSingleton<MonthlyLevelManager>.Instance.Load();
        MonoSingleton<MonthlySkillManager>.Instance.Load();
        MonoSingleton<NoticeManager>.Instance.Load();
        MonoSingleton<EventsManager>.Instance.Load();
        MonoSingleton<PromotionManager>.Instance.Load();
        onProgress(0.65f);

        yield return StartCoroutine(MonoSingleton<TournamentManager>.Instance.LoadAsyncCoroutine());
        onProgress(0.75f);

        yield return StartCoroutine(MonoSingleton<UIManager>.Instance.LoadAsyncCoroutine());
        // The HUD shows the loaded game: progress ruler, gold, gems, relics, name and rank.
        MonoSingleton<UIManager>.Instance.RefreshAllUI();
        // The menu's options start from the saved choices, so a saved power saving is in force from the start; its entries' pop-ups
        // hang their alerts under its buttons, so an evolution lights the evolution button before the collection was ever opened.
        MenuPopUp menu = (MenuPopUp)MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.MENU);
        menu.Init();
        foreach (MenuPopUp.Entry entry in menu.entries)
        {
            entry.popUp.Init();
        }
        MonoSingleton<NotificationManager>.Instance.Load();
        onProgress(0.95f);
    }

    /// <summary>
    /// Applies what a newer version changes in a save made by an older one: a player from
    /// before the trophy tiers gets the tier that their crystals and skill points earn. One still
    /// in a tournament of the old tiers converts when claiming it instead.
    /// </summary>
    public void HandleVersionUpgradeChanges()
    {
        TournamentManager tournament = MonoSingleton<TournamentManager>.Instance;
        if (tournament.CurrentPlayerStatus != TournamentManager.PlayerStatus.Joined && tournament.CurrentPlayerStatus != TournamentManager.PlayerStatus.Left)
        {
            tournament.ConvertFromOldTier();
        }
    }

    /// <summary>
    /// Called on the tap that ends the loading screen: play begins and saving is enabled.
    /// </summary>
    public void StartGame()
    {
        CurrentGameState = GameState.Playing;
        SaveGameSystem.Instance.IsSaveEnabled = true;
        nextAutoSaveTime = Time.time + autoSaveInterval;
        MonoSingleton<MonsterSystem>.Instance.StartSpawning();
        CheckIdolQuestButton();
        CheckValuePackOfferButton();
        CheckFirstGeneValuePackOfferButton();
        CheckFirstConchValuePackOfferButton();
        RestoreTournamentDisconnectedMode();
        HookButtonConditions();
        CheckSideButtons();
        CheckEventButtons();
        CheckOfferButtons(false);
        StartCoroutine(CheckOfferButtonsWhenPromotionsLoaded());
        OfflineGoldPopUp.CheckOfflineGold();
        MonoSingleton<CustomCreatureManager>.Instance.StartGame();
        MonoSingleton<KingMountManager>.Instance.ShowMount(MonoSingleton<KingMountManager>.Instance.HasKingMount && MonoSingleton<KingMountManager>.Instance.CheckMount());
        MonoSingleton<TutorialManager>.Instance.PlayIntroduction(ShowStartPopUps);
        SaveGame(true);
    }

    /// <summary>
    /// What opens once the first start's introduction is over, each above the one before: the
    /// welcome asking a player without a name for one, the compensation for a player flagged by an
    /// old save, the VIP claim while an active subscription has a day due, the event pop-ups due,
    /// and the gifts the server has for the player.
    /// </summary>
    private void ShowStartPopUps()
    {
        PlayerSystem player = PlayerSystem.Instance;
        if (string.IsNullOrEmpty(player.Name))
        {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.WELCOME);
        }
        if (player.IsPlayerLostCoopFragments && !player.HasPlayerReceivedCompensation)
        {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.COMPENSATION);
        }
        SubscriptionShopItem vip = MonoSingleton<ShopManager>.Instance.VipPackShopItem;
        if (vip.IsActive && (MonoSingleton<TimeManager>.Instance.ServerUtcTime.Date - vip.startDate.Value.Date).Days + 1 > vip.collectedDays)
        {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.VIP_PACK_CLAIM);
        }
        CheckEventPopUps();
        StartCoroutine(CheckServerGifts());
    }

    /// <summary>
    /// The event pop-ups that open by themselves (after the introduction), as the events load or
    /// change: the faction event's results for a player of a team who has not claimed them once
    /// the event has ended, and once, as NoticeManager decides, the butterfly event's notice (the
    /// pop-up its event button opens).
    /// </summary>
    private void CheckEventPopUps()
    {
        if (!MonoSingleton<TutorialManager>.Instance.HasPlayedIntroduction)
        {
            return;
        }
        EventsManager events = MonoSingleton<EventsManager>.Instance;
        PlayerSystem player = PlayerSystem.Instance;
        PopUp factionEnd = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.FACTION_END);
        if ((player.IsFirstFaction || player.IsSecondFaction) && !player.HasClaimedFactionReward && events.IsEventLoadedFromServer &&
            events.CheckEventStatus("TRADEWAR2019") == EventsManager.EventStatus.Ended && !factionEnd.gameObject.activeSelf)
        {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.FACTION_END, false, true);
        }

        NoticeManager notices = MonoSingleton<NoticeManager>.Instance;
        notices.AddNotice("TRADEWAR2019_BFLY");
        if (notices.ShouldEventNoticeBeShowned("TRADEWAR2019_BFLY"))
        {
            notices.SetNoticeShowned("TRADEWAR2019_BFLY");
            MonoSingleton<UIManager>.Instance.EventButtonClickHandler();
        }
    }

    /// <summary>
    /// Asks the game server for the signed-in player's gifts (rows of its "Gift" class: player,
    /// type, amount) sent since the last check and keeps them pending; then gives every pending gift
    /// by its type (monthly event points as monthly exp), shows them in the gift pop-up and clears them.
    /// </summary>
    private IEnumerator CheckServerGifts()
    {
        PlayerSystem player = PlayerSystem.Instance;
        if (ParseUser.CurrentUser != null && NetworkUtils.IsConnectionReachable())
        {
            Task<IEnumerable<ParseObject>> task = ParseObject.GetQuery("Gift").WhereEqualTo("player", ParseUser.CurrentUser)
                .WhereGreaterThan("createdAt", player.LastGiftCheckDate).FindAsync();
            yield return StartCoroutine(TimeoutHelper.AwaitTask(task, 15f, error =>
            {
                if (error == null)
                {
                    foreach (ParseObject row in task.Result)
                    {
                        player.AddPendingGiftData(new GiftData { type = row.Get<GiftData.GiftType>("type"), amount = row.Get<int>("amount") });
                        player.SetLastGiftCheckDate(row.CreatedAt.Value);
                    }
                }
            }));
        }
        if (player.PendingGiftData.Count == 0)
        {
            yield break;
        }

        ShopManager shop = MonoSingleton<ShopManager>.Instance;
        Dictionary<GiftData.GiftType, int> shown = new Dictionary<GiftData.GiftType, int>
        {
            { GiftData.GiftType.Pearl, 0 },
            { GiftData.GiftType.Gem, 0 },
            { GiftData.GiftType.GenePoint, 0 },
            { GiftData.GiftType.Chest, 0 },
        };
        string others = string.Empty;
        foreach (GiftData gift in player.PendingGiftData)
        {
            ShopItem.ItemType itemType;
            string product;
            if (GiftItemTypes.TryGetValue(gift.type, out itemType))
            {
                shop.GiveItem(new ShopItem.ItemData { itemType = itemType, quantity = gift.amount });
            }
            else if (GiftProducts.TryGetValue(gift.type, out product))
            {
                for (int i = 0; i < gift.amount; i++)
                {
                    shop.GiveItem(shop.FindItem(product));
                }
            }
            else if (gift.type == GiftData.GiftType.MonthlyEventPoint)
            {
                MonoSingleton<MonthlyLevelManager>.Instance.AddExp(gift.amount);
            }

            if (shown.ContainsKey(gift.type))
            {
                shown[gift.type] += gift.amount;
            }
            else
            {
                others += "\n" + string.Format(Evmevan.Language.Get("ui_textformat_gift_" + gift.type.ToString().ToLowerInvariant(), "Game"), gift.amount);
            }
        }
        player.ClearPendingGiftData();
        SaveGame(true);

        GiftPopUp popUp = (GiftPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.GIFT);
        popUp.SetGift(shown[GiftData.GiftType.Pearl], shown[GiftData.GiftType.Gem], shown[GiftData.GiftType.GenePoint], shown[GiftData.GiftType.Chest], 1, others);
        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.GIFT);
    }

    public void SetGameMode(GameMode gameMode)
    {
        CurrentGameMode = gameMode;
        PlayerSystem.Instance.SavedGameMode = gameMode;
    }

    /// <summary>The fight-boss button: the boss the player left comes back with a new timer.</summary>
    public void FightBoss()
    {
        MonoSingleton<MonsterSystem>.Instance.StartBossFight();
    }

    /// <summary>The leave-boss button, or the boss timer running out.</summary>
    public void LeaveBoss()
    {
        MonoSingleton<MonsterSystem>.Instance.LeaveBoss();
        if (OnLeaveBoss != null)
        {
            OnLeaveBoss();
        }
    }

    public void LeaveDailyDungeon()
    {
        MonoSingleton<DailyDungeonGameManager>.Instance.LeaveDailyDungeon();
    }

    /// <summary>
    /// Sends the tournament progress that could not be uploaded again; play goes back to normal
    /// once the server has it.
    /// </summary>
    public void ReconnectTournament()
    {
        TournamentManager tournament = MonoSingleton<TournamentManager>.Instance;
        tournament.RetryUpdateTournamentRoomPlayer(tournament.TournamentRoomId, PlayerSystem.Instance.Name, PlayerSystem.Instance.PrestigeCount, (result) =>
        {
            if (result == TournamentManager.ServerResult.SUCCESS)
            {
                SetGameMode(GameMode.Normal);
                MonoSingleton<UIManager>.Instance.HideReconnectTournamentButton(true);
            }
            else
            {
                MonoSingleton<UIManager>.Instance.ShowReconnectTournamentButton(true);
            }
        });
    }

    /// <summary>The restart pop-up: a prestige that starts the run again.</summary>
    public void RestartGame()
    {
        Prestige(true);
    }

    /// <summary>
    /// Counts a prestige and gives the relics that the distance reached earns. With reset, the run
    /// starts again from the start distance: gold, progress, crabs, power-ups and the field go back,
    /// while what prestige keeps (relics, artifacts, gems, skills) stays.
    /// </summary>
    public void Prestige(bool reset)
    {
        PlayerSystem.Instance.AddRelics(FormulaCalculations.CalculatePrestigeRelics(PlayerSystem.Instance.Progress));
        PlayerSystem.Instance.SyncDisplayedRelics();
        PlayerSystem.Instance.IncreasePrestigeCount();
        if (reset)
        {
            MonoSingleton<DropsManager>.Instance.KillAllActive();
            PlayerSystem.Instance.PrestigeReset();
            PlayerCreatureSystem.Instance.PrestigeReset();
            AutoCreatureSystem.Instance.PrestigeReset();
            SpecialCreatureSystem.Instance.PrestigeReset();
            MonoSingleton<EvolutionManager>.Instance.PrestigeReset();
            MonoSingleton<PowerUpManager>.Instance.PrestigeReset();
            MonoSingleton<FairyManager>.Instance.PrestigeReset();
            MonoSingleton<MonsterSystem>.Instance.PrestigeReset();
            MonoSingleton<UIManager>.Instance.PrestigeReset();
            SetGameMode(GameMode.Normal);
        }
        MonoSingleton<UIManager>.Instance.UpdatePrestigeText(PlayerSystem.Instance.PrestigeCount);
        SaveGame(true);
    }

    /// <summary>
    /// The charge offer: the colossal crab charges at once, with no cooldown. A charge during a
    /// running tournament is counted in the progress sent to its room.
    /// </summary>
    public void Charge()
    {
        MonoSingleton<PowerUpManager>.Instance.ActivatePowerUpSpecial(PowerUpManager.PowerUpType.Nuke);
        TournamentManager tournament = MonoSingleton<TournamentManager>.Instance;
        if (tournament.IsPlayerTournamentActive)
        {
            UploadTournamentProgress(tournament.ChargeCount + 1);
        }
    }

    /// <summary>
    /// While the player's tournament runs, sends their progress and counters to its room (the game
    /// has no warps: none are counted). What cannot be sent now the manager keeps queued; a failed
    /// upload puts play in the disconnected mode with the reconnect button, a later sent one ends it.
    /// </summary>
    public void UploadTournamentProgress(int chargeCount)
    {
        TournamentManager tournament = MonoSingleton<TournamentManager>.Instance;
        if (!tournament.IsPlayerTournamentActive || (tournament.HasValueForTournamentPlayerEndTime && tournament.HasPlayerTournamentEnded))
        {
            return;
        }
        PlayerSystem player = PlayerSystem.Instance;
        tournament.UpdateTournamentRoomPlayer(tournament.TournamentRoomId, (int)player.Progress, player.Name, player.PrestigeCount,
            tournament.WarpCount, 0, 1f, chargeCount, tournament.SuperChargeCount, TournamentUploadHandler);
    }

    private void TournamentUploadHandler(TournamentManager.ServerResult result)
    {
        if (result == TournamentManager.ServerResult.SUCCESS)
        {
            if (CurrentGameMode == GameMode.Tournament_Disconnected)
            {
                SetGameMode(GameMode.Normal);
                MonoSingleton<UIManager>.Instance.HideReconnectTournamentButton(true);
            }
        }
        // An upload already running sends the queued progress after its own.
        else if (result != TournamentManager.ServerResult.UPLOAD_IN_PROGRESS && CurrentGameMode == GameMode.Normal &&
            MonoSingleton<TournamentManager>.Instance.IsPlayerTournamentActive)
        {
            SetGameMode(GameMode.Tournament_Disconnected);
            MonoSingleton<UIManager>.Instance.ShowReconnectTournamentButton(true);
        }
    }

    /// <summary>A game saved while disconnected from its running tournament starts so again.</summary>
    private void RestoreTournamentDisconnectedMode()
    {
        if (PlayerSystem.Instance.SavedGameMode != GameMode.Tournament_Disconnected)
        {
            return;
        }
        if (MonoSingleton<TournamentManager>.Instance.IsPlayerTournamentActive)
        {
            CurrentGameMode = GameMode.Tournament_Disconnected;
            MonoSingleton<UIManager>.Instance.ShowReconnectTournamentButton(true);
        }
        else
        {
            SetGameMode(GameMode.Normal);
        }
    }

    /// <summary>
    /// The player's time or the tournament is over: the side button shows it, and once an upload
    /// still running has ended, nothing is left to reconnect for.
    /// </summary>
    private void TournamentEndedHandler()
    {
        CheckTournamentButtonStatus();
        MonoSingleton<TournamentManager>.Instance.WaitForUploadInProgress(() =>
        {
            if (this != null && CurrentGameMode == GameMode.Tournament_Disconnected)
            {
                SetGameMode(GameMode.Normal);
                MonoSingleton<UIManager>.Instance.HideReconnectTournamentButton(true);
            }
        });
    }

    public void TriggerTutorial()
    {
        MonoSingleton<TutorialManager>.Instance.TriggerTutorial();
    }

    public void CheckIdolQuestButton()
    {
        if (MonoSingleton<IdolQuestManager>.Instance.IsIdolQuestActive)
        {
            MonoSingleton<UIManager>.Instance.ShowIdolQuestButton(true);
        }
        else
        {
            MonoSingleton<UIManager>.Instance.HideIdolQuestButton(true);
        }
    }

    public void CheckValuePackOfferButton()
    {
        PromotionManager.Promotion promotion = MonoSingleton<PromotionManager>.Instance.GetPromotionByPromotionId("VALUEPACK");
        ShopItem item = promotion == null ? null : MonoSingleton<ShopManager>.Instance.FindItem(promotion.productId);
        if (item != null && MonoSingleton<PromotionManager>.Instance.IsPromotionActive("VALUEPACK"))
        {
            MonoSingleton<UIManager>.Instance.ShowValuePackOfferButton(item.spriteName, true);
        }
        else
        {
            MonoSingleton<UIManager>.Instance.HideValuePackOfferButton(true);
        }
    }

    public void CheckFirstGeneValuePackOfferButton()
    {
        if (MonoSingleton<PromotionManager>.Instance.IsPromotionActive("VALUEPACKGENE1"))
        {
            MonoSingleton<UIManager>.Instance.ShowFirstGeneValuePackOfferButton(true);
        }
        else
        {
            MonoSingleton<UIManager>.Instance.HideFirstGeneValuePackOfferButton(true);
        }
    }

    public void CheckFirstConchValuePackOfferButton()
    {
        if (MonoSingleton<PromotionManager>.Instance.IsPromotionActive("VALUEPACKCONCH1"))
        {
            MonoSingleton<UIManager>.Instance.ShowFirstConchValuePackOfferButton(true);
        }
        else
        {
            MonoSingleton<UIManager>.Instance.HideFirstConchValuePackOfferButton(true);
        }
    }

    /// <summary>
    /// The right side buttons: the daily dungeon and coop once unlocked (by progress, or any
    /// prestige), the monster gold boost from its unlock progress, and the tournament's.
    /// </summary>
    public void CheckSideButtons()
    {
        UIManager ui = MonoSingleton<UIManager>.Instance;
        PlayerSystem player = PlayerSystem.Instance;
        int progress = (int)player.Progress;
        bool isCoopUnlocked = player.PrestigeCount > 0 || progress > FormulaSettings.Instance.gameVars.coopUnlockProgressRequirement;
        bool isGoldBoostUnlocked = player.PrestigeCount > 0 || progress >= FormulaSettings.Instance.monsterGoldVars.monsterGoldBoostUnlockProgressRequirement;

        SetButtonShown("Tournament", true, () => ui.ShowTournamentButton(true), () => ui.HideTournamentButton(true));
        SetButtonShown("DailyDungeon", MonoSingleton<DailyDungeonManager>.Instance.IsUnlocked, () => ui.ShowDailyDungeonButton(true), () => ui.HideDailyDungeonButton(true));
        SetButtonShown("Coop", isCoopUnlocked, () => ui.ShowCoopButton(true), () => ui.HideCoopButton(true));
        SetButtonShown("MonsterGoldBoost", isGoldBoostUnlocked, () => ui.ShowMonsterGoldBoostButton(true), () => ui.HideMonsterGoldBoostButton(true));
        CheckTournamentButtonStatus();
    }

    /// <summary>The tournament side button: joinable, in progress, over (to claim) or not open.</summary>
    public void CheckTournamentButtonStatus()
    {
        TournamentManager tournament = MonoSingleton<TournamentManager>.Instance;
        UIManager ui = MonoSingleton<UIManager>.Instance;
        if (tournament.HasTournamentRoomId && tournament.CurrentPlayerStatus != TournamentManager.PlayerStatus.NotJoined)
        {
            if (tournament.CurrentTournamentStatus == TournamentManager.TournamentStatus.PlayerEnded || tournament.CurrentTournamentStatus == TournamentManager.TournamentStatus.TournamentEnded)
            {
                ui.SetTournamentSideButtonEnded();
            }
            else
            {
                ui.SetTournamentSideButtonInProgress();
            }
        }
        else if (tournament.IsTournamentAvailableForJoin)
        {
            ui.SetTournamentSideButtonAvailable();
        }
        else
        {
            ui.SetTournamentSideButtonNotAvailable();
        }
    }

    /// <summary>
    /// The event buttons: the butterfly event's while the faction or butterfly event runs or is
    /// announced, the jade's while a monthly event runs and the player has unlocked it.
    /// </summary>
    public void CheckEventButtons()
    {
        UIManager ui = MonoSingleton<UIManager>.Instance;
        EventsManager events = MonoSingleton<EventsManager>.Instance;
        PlayerSystem player = PlayerSystem.Instance;

        bool isButterflyEventOn = events.CheckIsEventActive("TRADEWAR2019") || events.CheckIsEventActive("TRADEWAR2019_BFLY") || events.CheckIsEventFromTheFuture("TRADEWAR2019_BFLY");
        SetButtonShown("ButterflyEvent", isButterflyEventOn, () => ui.ShowButterflyEventButton(true), () => ui.HideButterflyEventButton(true));

        EventsManager.Event monthly = events.CheckIsEventActive("MONTHLY_GENE") ? events.GetEventByEventCode("MONTHLY_GENE")
            : events.CheckIsEventActive("MONTHLY") ? events.GetEventByEventCode("MONTHLY") : null;
        bool isJadeOn = monthly != null && (monthly.eventData != null
            ? monthly.CheckIsUnlocked((int)player.Progress, player.PrestigeCount)
            : player.PrestigeCount > 0 || (int)player.Progress >= FormulaSettings.Instance.gameVars.monthlyEventUnlockProgressRequirement);
        SetButtonShown("Jade", isJadeOn, () => ui.ShowJadeButton(true), () => ui.HideJadeButton(true));
    }

    /// <summary>
    /// The limited offers' buttons, each while its promotion runs; the VIP offer while the player
    /// has no subscription; the crab offer while the player is offered it, dropping in when that
    /// starts during play (dropIn).
    /// </summary>
    public void CheckOfferButtons(bool dropIn)
    {
        UIManager ui = MonoSingleton<UIManager>.Instance;
        PromotionManager promotions = MonoSingleton<PromotionManager>.Instance;
        ShopManager shop = MonoSingleton<ShopManager>.Instance;

        SetButtonShown("PearlValuePack", promotions.IsPromotionActive("PEARLOFFERPACK"), () => ui.ShowPearlValuePackOfferButton(true), () => ui.HidePearlValuePackOfferButton(true));
        SetButtonShown("GarnetGemsPack", IsOfferPromotionActive("com.evmevan.crabwar.bundle.garnetgemspack"), () => ui.ShowGarnetGemsPackOfferButton(true), () => ui.HideGarnetGemsPackOfferButton(true));
        BundleShopItem gemsPack = LimitedOfferPopUp.FindBundle("gempack");
        SetButtonShown("GemsPack", gemsPack != null && IsOfferPromotionActive(gemsPack.identifier), () => ui.ShowGemsPackOfferButton(true), () => ui.HideGemsPackOfferButton(true));
        SetButtonShown("SuperBundle", IsOfferPromotionActive("com.evmevan.crabwar.super.bundle"), () => ui.ShowSuperBundleOfferButton(true), () => ui.HideSuperBundleOfferButton(true));
        SetButtonShown("VipSubscription", shop.VipPackShopItem != null && !shop.VipPackShopItem.IsActive, () => ui.ShowVipSubscriptionOfferButton(true), () => ui.HideVipSubscriptionOfferButton(true));

        PlayerSystem player = PlayerSystem.Instance;
        bool isCrabOffered = player.IsEvmevanCrabOfferAvailable || (promotions.GetIsEvmevanPackPromoActive() &&
            SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab).IsLocked);
        SetButtonShown("EvmevanCrab", isCrabOffered, () =>
        {
            if (dropIn && !ui.evmevanCrabOfferButton.gameObject.activeSelf)
            {
                ui.ShowEvmevanCrabOfferButtonDrop();
            }
            else
            {
                ui.ShowEvmevanCrabOfferButton(true);
            }
        }, () => ui.HideEvmevanCrabOfferButton(true));
    }

    /// <summary>A promotion of the shop item runs.</summary>
    private bool IsOfferPromotionActive(string productId)
    {
        PromotionManager promotions = MonoSingleton<PromotionManager>.Instance;
        PromotionManager.Promotion promotion = promotions.GetPromotionByProductId(productId);
        return promotion != null && MonoSingleton<ShopManager>.Instance.FindItem(productId) != null && promotions.IsPromotionActive(promotion.id);
    }

    /// <summary>Shows or hides a button when its condition changed since the last check.</summary>
    private void SetButtonShown(string button, bool isShown, Action show, Action hide)
    {
        bool wasShown;
        if (shownButtons.TryGetValue(button, out wasShown) && wasShown == isShown)
        {
            return;
        }
        shownButtons[button] = isShown;
        if (isShown)
        {
            show();
        }
        else
        {
            hide();
        }
    }

    /// <summary>The promotions arrive from the server (or its cache) after the start.</summary>
    private IEnumerator CheckOfferButtonsWhenPromotionsLoaded()
    {
        while (!MonoSingleton<PromotionManager>.Instance.IsPromotionLoaded)
        {
            yield return null;
        }
        CheckOfferButtons(false);
    }

    /// <summary>
    /// The buttons follow what changes their conditions: progress and prestige, the events, the
    /// tournament; progress while in a tournament is sent to it.
    /// </summary>
    private void HookButtonConditions()
    {
        if (areButtonConditionsHooked)
        {
            return;
        }
        areButtonConditionsHooked = true;
        PlayerSystem.Instance.OnProgressUpdated += PlayerProgressUpdatedHandler;
        PlayerSystem.Instance.OnPrestige += PlayerProgressUpdatedHandler;
        EventsManager events = MonoSingleton<EventsManager>.Instance;
        events.OnEventLoaded += CheckEventButtons;
        events.OnEventUpdated += CheckEventButtons;
        events.OnEventLoaded += CheckEventPopUps;
        events.OnEventUpdated += CheckEventPopUps;
        TournamentManager tournament = MonoSingleton<TournamentManager>.Instance;
        tournament.OnTournamentTimeUpdated += CheckTournamentButtonStatus;
        tournament.OnJoinTournament += CheckTournamentButtonStatus;
        tournament.OnLeaveTournament += CheckTournamentButtonStatus;
        tournament.OnPlayerTournamentEnded += TournamentEndedHandler;
        tournament.OnTournamentEnded += TournamentEndedHandler;
    }

    private void PlayerProgressUpdatedHandler()
    {
        UploadTournamentProgress(MonoSingleton<TournamentManager>.Instance.ChargeCount);
        CheckSideButtons();
        CheckEventButtons();
        CheckOfferButtons(true);
    }

    private void OnDestroy()
    {
        if (!areButtonConditionsHooked)
        {
            return;
        }
        if (PlayerSystem.IsInstanceReady)
        {
            PlayerSystem.Instance.OnProgressUpdated -= PlayerProgressUpdatedHandler;
            PlayerSystem.Instance.OnPrestige -= PlayerProgressUpdatedHandler;
        }
        if (MonoSingleton<EventsManager>.isInstanceReady)
        {
            MonoSingleton<EventsManager>.Instance.OnEventLoaded -= CheckEventButtons;
            MonoSingleton<EventsManager>.Instance.OnEventUpdated -= CheckEventButtons;
            MonoSingleton<EventsManager>.Instance.OnEventLoaded -= CheckEventPopUps;
            MonoSingleton<EventsManager>.Instance.OnEventUpdated -= CheckEventPopUps;
        }
        if (MonoSingleton<TournamentManager>.isInstanceReady)
        {
            TournamentManager tournament = MonoSingleton<TournamentManager>.Instance;
            tournament.OnTournamentTimeUpdated -= CheckTournamentButtonStatus;
            tournament.OnJoinTournament -= CheckTournamentButtonStatus;
            tournament.OnLeaveTournament -= CheckTournamentButtonStatus;
            tournament.OnPlayerTournamentEnded -= TournamentEndedHandler;
            tournament.OnTournamentEnded -= TournamentEndedHandler;
        }
    }

    public void ShareFacebookStats()
    {
        facebookShareObject.ShowSharePreview();
    }

    /// <summary>
    /// Power saving drops what only decorates, such as the camera shakes.
    /// </summary>
    public void TogglePowerSave(bool isOn)
    {
        IsPowerSaveOn = isOn;
    }

    /// <summary>
    /// Shakes the game camera, extraShakes more times after the first, and puts it back.
    /// </summary>
    public void ShakeCamera(float duration, float strength, int vibrato, float randomness, int extraShakes = 0)
    {
        if (IsPowerSaveOn)
        {
            return;
        }
        gameCamera.transform.DOComplete();
        gameCamera.transform.DOShakePosition(duration, new Vector3(strength, strength, 0f), vibrato, randomness).SetLoops(extraShakes + 1);
    }

    public void SaveGame(bool isForced)
    {
        if (!isForced && Time.time - SaveGameSystem.Instance.LastSaveLoadTime < minimumSaveInterval)
        {
            return;
        }
        SaveGameSystem.Instance.SaveGame();
        nextAutoSaveTime = Time.time + autoSaveInterval;
    }

    public void PauseGame()
    {
        if (CurrentGameState != GameState.Playing)
        {
            return;
        }
        CurrentGameState = GameState.Paused;
        MonoSingleton<PowerUpManager>.Instance.PauseAllPowerUps();
        MonoSingleton<KingMountManager>.Instance.InstantPause();
        if (OnGamePaused != null)
        {
            OnGamePaused();
        }
    }

    public void ResumeGame()
    {
        if (CurrentGameState != GameState.Paused)
        {
            return;
        }
        CurrentGameState = GameState.Playing;
        MonoSingleton<PowerUpManager>.Instance.ResumeAllPowerUps();
        MonoSingleton<KingMountManager>.Instance.InstantResume();
        if (OnGameResumed != null)
        {
            OnGameResumed();
        }
    }

    private void Update()
    {
        if (CurrentGameState == GameState.Playing && Time.time >= nextAutoSaveTime)
        {
            SaveGame(false);
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause && CurrentGameState != GameState.Loading)
        {
            SaveGame(true);
        }
    }
}
