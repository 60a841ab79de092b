using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Runs the main game's monsters. Each step of progress is one monster of the level that progress
/// gives (FormulaCalculations); every BOSS_PROGRESS_INTERVAL-th step is a boss, fought against a
/// timer. A kill pays its gold (coins show it), then moves progress on; a boss that runs out of
/// time, or that the player leaves, is replaced by normal monsters at the same step, which pay
/// gold but do not move progress, until the player fights the boss again.
/// GameManager starts it (StartSpawning), routes FightBoss/LeaveBoss here and resets it on
/// prestige (PrestigeReset). Coop and daily fights can place their own monster with SpawnMonster.
/// </summary>
public class MonsterSystem : MonoSingleton<MonsterSystem>
{
    public const int BOSS_PROGRESS_INTERVAL = FormulaCalculations.PROGRESS_PER_LEVEL;

    public AreaSetting[] areaSettings;
    /// <summary>Used when an area's prefab cannot be loaded; a plain monster is built when unset.</summary>
    public Monster defaultMonsterPrefab;
    public Transform spawnPoint;
    public Transform monstersContainer;
    public Vector3 defaultSpawnPosition = new Vector3(0f, 500f, 0f);

    public float bossTimeLimit = 30f;
    /// <summary>Seconds from a kill to the next monster.</summary>
    public float nextSpawnDelay = 0.6f;
    public int normalCoinCount = 5;
    public int bossCoinCount = 15;
    /// <summary>Percent chance that a normal monster (or boss) is golden, once unlocked.</summary>
    public float goldenMonsterChance = 5f;
    /// <summary>Percent chance of an abysswyrm per point of the AbysswyrmExtraChance stat.</summary>
    public float abysswyrmChancePerStat = 2.5f;
    /// <summary>Steps of progress an abysswyrm kill moves, before its multiplier stat.</summary>
    public int abysswyrmDistance = 5;
    public float bossObstacleTweenDuration = 0.5f;

    public Monster ActiveMonster { get; private set; }
    public bool IsBossFightActive { get; private set; }
    /// <summary>The boss of the current step was left; normal monsters are fought meanwhile.</summary>
    public bool IsBossLeft { get; private set; }
    public bool IsSpawningEnabled { get; private set; }
    public float BossTimeElapsed { get; private set; }
    public int MonstersKilled { get; private set; }
    public int BossesKilled { get; private set; }
    /// <summary>Damage dealt to monsters over the last whole second.</summary>
    public BigNumber CurrentDPS { get; private set; }

    public float BossTimeRemaining
    {
        get { return Mathf.Max(0f, bossTimeLimit - BossTimeElapsed); }
    }

    public event Action<Monster> OnMonsterDied;
    public event Action<Monster> OnMonsterSettled;
    /// <summary>A monster left the field without being killed (a left boss, a reset).</summary>
    public event Action<Monster> OnMonsterDeactivated;

    float pendingSpawnTime = -1f;
    BigNumber damageThisSecond;
    float dpsWindowStart;
    bool isPaused;
    bool gameEventsHooked;

    void Start()
    {
        HookGameEvents();
    }

    void HookGameEvents()
    {
        if (gameEventsHooked)
        {
            return;
        }
        gameEventsHooked = true;
        MonoSingleton<GameManager>.Instance.OnGamePaused += GamePausedHandler;
        MonoSingleton<GameManager>.Instance.OnGameResumed += GameResumedHandler;
    }

    void GamePausedHandler()
    {
        isPaused = true;
        if (ActiveMonster != null)
        {
            ActiveMonster.Pause();
        }
    }

    void GameResumedHandler()
    {
        isPaused = false;
        if (ActiveMonster != null)
        {
            ActiveMonster.Resume();
        }
    }

    public static bool IsBossProgress(int progress)
    {
        return progress > 0 && progress % BOSS_PROGRESS_INTERVAL == 0;
    }

    /// <summary>Begins the main game's monsters from the player's progress.</summary>
    public void StartSpawning()
    {
        HookGameEvents();
        IsSpawningEnabled = true;
        if (ActiveMonster == null || !ActiveMonster.IsAlive)
        {
            SpawnNextMonster();
        }
    }

    /// <summary>Stops the main game's monsters and clears the field (e.g. for another mode).</summary>
    public void StopSpawning()
    {
        IsSpawningEnabled = false;
        pendingSpawnTime = -1f;
        EndBossFight();
        RemoveActiveMonster();
    }

    /// <summary>Replaces the field's monster with the one the player's progress calls for.</summary>
    public void SpawnNextMonster()
    {
        pendingSpawnTime = -1f;
        RemoveActiveMonster();

        int progress = PlayerSystem.Instance.Progress;
        int level = FormulaCalculations.GetLevelFromProgress(progress);
        if (IsBossProgress(progress) && !IsBossLeft)
        {
            SpawnBoss(level);
        }
        else
        {
            SpawnNormalMonster(level, progress);
        }
    }

    /// <summary>GameManager.FightBoss: the left boss is fought again, with a fresh timer.</summary>
    public void StartBossFight()
    {
        IsBossLeft = false;
        if (MonoSingleton<UIManager>.isInstanceReady)
        {
            MonoSingleton<UIManager>.Instance.HideFightBossButton(true);
            MonoSingleton<UIManager>.Instance.HideBossObstacle(bossObstacleTweenDuration);
        }
        SpawnNextMonster();
    }

    /// <summary>
    /// GameManager.LeaveBoss: the boss goes, the barrier and the fight-boss button show, and normal
    /// monsters of the same step follow.
    /// </summary>
    public void LeaveBoss()
    {
        if (!IsBossProgress(PlayerSystem.Instance.Progress))
        {
            return;
        }
        IsBossLeft = true;
        EndBossFight();
        if (MonoSingleton<UIManager>.isInstanceReady)
        {
            MonoSingleton<UIManager>.Instance.HideLeaveBossButton(true);
            MonoSingleton<UIManager>.Instance.ShowFightBossButton(true);
            MonoSingleton<UIManager>.Instance.ShowBossObstacle(bossObstacleTweenDuration);
        }
        SpawnNextMonster();
    }

    /// <summary>Clears boss state and the field, then starts again from progress (after prestige).</summary>
    public void PrestigeReset()
    {
        IsBossLeft = false;
        pendingSpawnTime = -1f;
        EndBossFight();
        RemoveActiveMonster();
        if (MonoSingleton<UIManager>.isInstanceReady)
        {
            MonoSingleton<UIManager>.Instance.HideFightBossButton();
            MonoSingleton<UIManager>.Instance.HideLeaveBossButton();
            MonoSingleton<UIManager>.Instance.HideBossObstacle(0f);
        }
        if (IsSpawningEnabled)
        {
            SpawnNextMonster();
        }
    }

    void SpawnNormalMonster(int level, int progress)
    {
        AreaSetting area = CurrentArea;
        bool golden = IsGoldenUnlocked(progress) && Random.Range(0f, 100f) < goldenMonsterChance;
        bool abysswyrm = false;
        if (!golden && !IsBossLeft)
        {
            float abyssChance = abysswyrmChancePerStat * MonoSingleton<GlobalStatSystem>.Instance.AbysswyrmExtraChance;
            abysswyrm = abyssChance > 0f && Random.Range(0f, 100f) < abyssChance;
            PlayerSystem.Instance.NotAbyssCount = abysswyrm ? 0 : PlayerSystem.Instance.NotAbyssCount + 1;
        }

        string path = null;
        if (area != null)
        {
            if (golden)
            {
                path = area.goldenMonsterPrefabPath;
            }
            else if (abysswyrm)
            {
                path = area.abysswyrmPrefabPath;
            }
            else if (area.monsterSets != null && area.monsterSets.Count > 0)
            {
                AreaSetting.MonsterSet set = area.monsterSets[Random.Range(0, area.monsterSets.Count)];
                if (set != null && set.monstersPrefabPath != null && set.monstersPrefabPath.Length > 0)
                {
                    path = set.monstersPrefabPath[Random.Range(0, set.monstersPrefabPath.Length)];
                }
            }
        }

        BigNumber health = FormulaCalculations.CalculateMonsterHealth(level, Monster.Type.Normal);
        BigNumber gold = FormulaCalculations.CalculateMonsterGold(level, Monster.Type.Normal, golden);
        SpawnMonster(Monster.Type.Normal, level, health, gold, golden, abysswyrm, path);
    }

    void SpawnBoss(int level)
    {
        AreaSetting area = CurrentArea;
        bool golden = IsGoldenUnlocked(PlayerSystem.Instance.Progress) && Random.Range(0f, 100f) < goldenMonsterChance;
        string path = area == null ? null : (golden ? area.goldenBossPrefabPath : area.bossPrefabPath);

        BigNumber health = FormulaCalculations.CalculateMonsterHealth(level, Monster.Type.Boss);
        BigNumber gold = FormulaCalculations.CalculateMonsterGold(level, Monster.Type.Boss, golden);
        Monster boss = SpawnMonster(Monster.Type.Boss, level, health, gold, golden, false, path);

        IsBossFightActive = true;
        BossTimeElapsed = 0f;
        if (MonoSingleton<UIManager>.isInstanceReady)
        {
            UIManager ui = MonoSingleton<UIManager>.Instance;
            ui.ShowBossMessage();
            ui.ToggleMonsterTimerUI(true);
            ui.UpdateMonsterTimerBar(0f);
            ui.UpdateMonsterTimerText(bossTimeLimit);
            ui.HideFightBossButton(true);
            ui.ShowLeaveBossButton(true);
            ui.HideBossObstacle(bossObstacleTweenDuration);
        }
    }

    /// <summary>
    /// Places a monster of any kind on the field as the active one (replacing the current one).
    /// prefabPath is a Resources path; when it cannot be loaded the default monster is used.
    /// </summary>
    public Monster SpawnMonster(Monster.Type type, int level, BigNumber health, BigNumber gold, bool golden = false, bool abysswyrm = false, string prefabPath = null)
    {
        pendingSpawnTime = -1f;
        RemoveActiveMonster();

        Monster monster = CreateMonsterInstance(prefabPath);
        monster.Init(type, level, health, gold, golden, abysswyrm);
        monster.OnDamaged += MonsterDamagedHandler;
        monster.OnDied += MonsterDiedHandler;
        monster.OnSettled += MonsterSettledHandler;
        monster.OnRemoved += MonsterRemovedHandler;
        ActiveMonster = monster;

        monster.Spawn(spawnPoint != null ? spawnPoint.position : defaultSpawnPosition);
        if (isPaused)
        {
            monster.Pause();
        }
        UpdateHealthUI(monster);
        return monster;
    }

    Monster CreateMonsterInstance(string prefabPath)
    {
        GameObject prefab = string.IsNullOrEmpty(prefabPath) ? null : Resources.Load<GameObject>(prefabPath);
        GameObject monsterObject;
        if (prefab != null && prefab.GetComponent<Monster>() != null)
        {
            monsterObject = Instantiate(prefab, monstersContainer);
        }
        else if (defaultMonsterPrefab != null)
        {
            monsterObject = Instantiate(defaultMonsterPrefab.gameObject, monstersContainer);
        }
        else
        {
            monsterObject = new GameObject("Monster");
            if (monstersContainer != null)
            {
                monsterObject.transform.SetParent(monstersContainer, false);
            }
            CircleCollider2D body = monsterObject.AddComponent<CircleCollider2D>();
            body.radius = 300f;
            body.isTrigger = true;
            monsterObject.AddComponent<MonsterAnimationController>();
            monsterObject.AddComponent<Monster>();
        }
        return monsterObject.GetComponent<Monster>();
    }

    /// <summary>
    /// Takes the active monster off the field and destroys it. A killed monster stays the active
    /// one (inactive, Dead) until the next one replaces it, so ActiveMonster is never null between
    /// a kill and the next spawn.
    /// </summary>
    void RemoveActiveMonster()
    {
        Monster monster = ActiveMonster;
        if (monster == null)
        {
            return;
        }
        ActiveMonster = null;
        monster.Remove();
        if (monster != null)
        {
            Destroy(monster.gameObject);
        }
    }

    void EndBossFight()
    {
        if (!IsBossFightActive)
        {
            return;
        }
        IsBossFightActive = false;
        BossTimeElapsed = 0f;
        if (MonoSingleton<UIManager>.isInstanceReady)
        {
            MonoSingleton<UIManager>.Instance.ToggleMonsterTimerUI(false);
        }
    }

    void Update()
    {
        if (isPaused)
        {
            return;
        }

        if (IsBossFightActive && ActiveMonster != null && ActiveMonster.IsAlive && ActiveMonster.type == Monster.Type.Boss)
        {
            BossTimeElapsed += Time.deltaTime;
            if (MonoSingleton<UIManager>.isInstanceReady)
            {
                MonoSingleton<UIManager>.Instance.UpdateMonsterTimerBar(BossTimeElapsed / bossTimeLimit);
                MonoSingleton<UIManager>.Instance.UpdateMonsterTimerText(BossTimeRemaining);
            }
            if (BossTimeElapsed >= bossTimeLimit)
            {
                BossTimeUp();
            }
        }

        if (pendingSpawnTime >= 0f && Time.time >= pendingSpawnTime)
        {
            pendingSpawnTime = -1f;
            if (IsSpawningEnabled)
            {
                SpawnNextMonster();
            }
        }

        if (Time.time - dpsWindowStart >= 1f)
        {
            CurrentDPS = damageThisSecond;
            damageThisSecond = BigNumber.ZERO;
            dpsWindowStart = Time.time;
            if (MonoSingleton<UIManager>.isInstanceReady)
            {
                MonoSingleton<UIManager>.Instance.UpdateTotalDPS(CurrentDPS);
            }
        }
    }

    /// <summary>The boss's time ran out: the game leaves the boss (GameManager.LeaveBoss calls back LeaveBoss).</summary>
    void BossTimeUp()
    {
        EndBossFight();
        MonoSingleton<GameManager>.Instance.LeaveBoss();
    }

    void MonsterDamagedHandler(Monster monster, BigNumber damage)
    {
        damageThisSecond = damageThisSecond + damage;
        UpdateHealthUI(monster);
    }

    void MonsterSettledHandler(Monster monster)
    {
        if (OnMonsterSettled != null)
        {
            OnMonsterSettled(monster);
        }
    }

    void MonsterDiedHandler(Monster monster)
    {
        bool isMainGame = monster.type == Monster.Type.Normal || monster.type == Monster.Type.Boss;
        MonstersKilled++;
        StatisticsManager statistics = MonoSingleton<StatisticsManager>.Instance;
        statistics.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedMonsterKills, 1);
        if (monster.isGolden)
        {
            statistics.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGoldenMonstersKilled, 1);
        }

        if (monster.Gold > BigNumber.ZERO)
        {
            Vector3 position = monster.GetBodyPosition();
            PlayerSystem.Instance.AddGold(monster.Gold);
            MonoSingleton<CoinManager>.Instance.CreateCoinBurst(monster.Gold, position, monster.IsBoss ? bossCoinCount : normalCoinCount);
            if (MonoSingleton<UIManager>.isInstanceReady)
            {
                MonoSingleton<UIManager>.Instance.DisplayGoldText(position, monster.Gold);
            }
        }

        if (OnMonsterDied != null)
        {
            OnMonsterDied(monster);
        }

        if (!isMainGame)
        {
            return;
        }

        if (monster.type == Monster.Type.Boss)
        {
            BossesKilled++;
            statistics.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedBossKills, 1);
            EndBossFight();
            IsBossLeft = false;
            if (MonoSingleton<UIManager>.isInstanceReady)
            {
                MonoSingleton<UIManager>.Instance.HideLeaveBossButton(true);
            }
            AdvanceProgress(1);
            NextArea();
        }
        else if (!IsBossLeft)
        {
            AdvanceProgress(monster.isAbysswyrm ? AbysswyrmSteps() : 1);
        }

        if (IsSpawningEnabled)
        {
            pendingSpawnTime = Time.time + nextSpawnDelay;
        }
    }

    void MonsterRemovedHandler(Monster monster)
    {
        monster.OnDamaged -= MonsterDamagedHandler;
        monster.OnDied -= MonsterDiedHandler;
        monster.OnSettled -= MonsterSettledHandler;
        monster.OnRemoved -= MonsterRemovedHandler;
        if (monster.CurrentHealth > BigNumber.ZERO && OnMonsterDeactivated != null)
        {
            OnMonsterDeactivated(monster);
        }
        if (monster != ActiveMonster)
        {
            Destroy(monster.gameObject);
        }
    }

    /// <summary>Moves progress forward, never past the next boss.</summary>
    void AdvanceProgress(int steps)
    {
        int progress = PlayerSystem.Instance.Progress;
        int toNextBoss = BOSS_PROGRESS_INTERVAL - (progress % BOSS_PROGRESS_INTERVAL);
        steps = Mathf.Clamp(steps, 1, toNextBoss);
        PlayerSystem.Instance.IncreaseProgress(steps);
        if (MonoSingleton<UIManager>.isInstanceReady)
        {
            MonoSingleton<UIManager>.Instance.MoveProgressRuler(steps);
        }
    }

    int AbysswyrmSteps()
    {
        int multiplier = Mathf.Max(1, MonoSingleton<GlobalStatSystem>.Instance.GetStat(Stat.Type.AbysswyrmDistanceMultiplier));
        return abysswyrmDistance * multiplier;
    }

    bool IsGoldenUnlocked(int progress)
    {
        return PlayerSystem.Instance.PrestigeCount > 0 || progress >= FormulaSettings.Instance.gameVars.goldenMonsterUnlockProgressRequirement;
    }

    public AreaSetting CurrentArea
    {
        get
        {
            if (areaSettings == null || areaSettings.Length == 0)
            {
                return null;
            }
            int index = Mathf.Clamp(PlayerSystem.Instance.SavedAreaSettingIndex, 0, areaSettings.Length - 1);
            return areaSettings[index];
        }
    }

    /// <summary>After a boss the hunt moves to the next area, round the list.</summary>
    void NextArea()
    {
        if (areaSettings != null && areaSettings.Length > 1)
        {
            PlayerSystem.Instance.SavedAreaSettingIndex = (PlayerSystem.Instance.SavedAreaSettingIndex + 1) % areaSettings.Length;
        }
    }

    void UpdateHealthUI(Monster monster)
    {
        if (monster == ActiveMonster && MonoSingleton<UIManager>.isInstanceReady)
        {
            MonoSingleton<UIManager>.Instance.UpdateMonsterHealthUI(monster);
        }
    }
}
