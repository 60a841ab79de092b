using System;
using System.Collections;
using DG.Tweening;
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
        // The mount starts ready before its save restores when its skill was last used.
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
        OfflineGoldPopUp.CheckOfflineGold();
        SaveGame(true);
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
    /// Counts a prestige. With reset, the run starts again from the start distance: gold,
    /// progress, crabs, power-ups and the field go back, while what prestige keeps (relics,
    /// artifacts, gems, skills) stays.
    /// </summary>
    public void Prestige(bool reset)
    {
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

    /// <summary>The charge offer: the colossal crab charges at once, with no cooldown.</summary>
    public void Charge()
    {
        MonoSingleton<PowerUpManager>.Instance.ActivatePowerUpSpecial(PowerUpManager.PowerUpType.Nuke);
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
