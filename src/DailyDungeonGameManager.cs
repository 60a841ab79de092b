using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the daily dungeon's battle. Entering (when DailyDungeonManager says it is available) puts
/// the game in daily dungeon mode: the main game's monsters stop and the day's boss is placed through
/// MonsterSystem with the health left from an earlier try. The player's crabs fight it as usual;
/// lightning bugs show up now and then, and tapping one strikes the boss with lightning (a golden one
/// strikes harder). Killing the boss in time completes the day (DailyDungeonManager holds the reward);
/// when time runs out the boss keeps its health for the next try.
/// </summary>
public class DailyDungeonGameManager : MonoSingleton<DailyDungeonGameManager>
{
    public enum BattleState
    {
        None,
        Fighting,
        Won
    }

    public float battleTimeLimit = 30f;
    public float bugSpawnInterval = 3f;
    /// <summary>Seconds a bug stays before it flies off.</summary>
    public float bugLifetime = 2.5f;
    /// <summary>Percent chance that a bug is golden (when golden bugs exist).</summary>
    public float goldenBugChance = 10f;
    /// <summary>Percent of the boss's full health a bug's lightning takes.</summary>
    public float bugDamagePercent = 2f;
    public float goldenBugDamagePercent = 10f;
    public float lightningShowTime = 0.5f;
    /// <summary>Without a win pop-up, the dungeon is left this long after the win.</summary>
    public float leaveDelayAfterWin = 2f;

    public LightningBug[] lightningBugs = new LightningBug[0];
    public LightningBug[] goldenLightningBugs = new LightningBug[0];
    public LightningController lightningController;
    public DailyDungeonBattleWinPopUp battleWinPopUp;

    private readonly Dictionary<LightningBug, float> activeBugs = new Dictionary<LightningBug, float>();
    private readonly Dictionary<LightningBug, float> strikingBugs = new Dictionary<LightningBug, float>();
    private float nextBugTime;
    private float leaveTime = -1f;

    public BattleState State { get; private set; }
    public bool IsInDailyDungeon { get { return State != BattleState.None; } }
    public Monster Boss { get; private set; }
    public float TimeRemaining { get; private set; }
    public int LightningBugTapped { get; private set; }
    public int GoldenLightningBugTapped { get; private set; }

    /// <summary>Starts today's battle; false when the dungeon is locked, not available or already running.</summary>
    public bool EnterDailyDungeon()
    {
        DailyDungeonManager dungeon = MonoSingleton<DailyDungeonManager>.Instance;
        if (IsInDailyDungeon || MonoSingleton<CoopGameManager>.Instance.IsInCoopMode || !dungeon.IsUnlocked || !dungeon.IsAvailable)
        {
            return false;
        }

        MonoSingleton<GameManager>.Instance.SetGameMode(GameManager.GameMode.Special_DailyDungeon);
        MonoSingleton<MonsterSystem>.Instance.StopSpawning();
        dungeon.RecordStartTime(MonoSingleton<TimeManager>.Instance.ServerUtcTime);

        BigNumber health = FormulaCalculations.CalculateMonsterHealth(dungeon.CurrentDay + 1, Monster.Type.DailyBoss, 0);
        int level = FormulaCalculations.GetLevelFromProgress(PlayerSystem.Instance.Progress);
        BigNumber healthLeft = dungeon.BossCurrentHealth;
        Boss = MonoSingleton<MonsterSystem>.Instance.SpawnMonster(Monster.Type.DailyBoss, level, health, BigNumber.ZERO);
        if (healthLeft < health)
        {
            Boss.SetCurrentHealth(healthLeft);
        }
        Boss.OnDied += BossDiedHandler;

        TimeRemaining = battleTimeLimit;
        LightningBugTapped = 0;
        GoldenLightningBugTapped = 0;
        nextBugTime = Time.time + bugSpawnInterval;
        leaveTime = -1f;
        HookBugs(true);
        State = BattleState.Fighting;
        ToggleTimerUI(true);
        return true;
    }

    /// <summary>
    /// Ends the dungeon: a boss still alive keeps its health for the next try; the main game comes
    /// back, and a won day's reward is offered.
    /// </summary>
    public void LeaveDailyDungeon()
    {
        if (!IsInDailyDungeon)
        {
            return;
        }
        DailyDungeonManager dungeon = MonoSingleton<DailyDungeonManager>.Instance;
        bool won = State == BattleState.Won;
        if (!won)
        {
            dungeon.RecordFight(Boss != null ? Boss.CurrentHealth : dungeon.BossCurrentHealth);
        }

        HookBugs(false);
        if (Boss != null)
        {
            Boss.OnDied -= BossDiedHandler;
            Boss = null;
        }
        ToggleTimerUI(false);
        State = BattleState.None;
        leaveTime = -1f;

        MonoSingleton<MonsterSystem>.Instance.StopSpawning();
        MonoSingleton<GameManager>.Instance.SetGameMode(GameManager.GameMode.Normal);
        MonoSingleton<MonsterSystem>.Instance.StartSpawning();
        MonoSingleton<GameManager>.Instance.SaveGame(true);
        if (won && dungeon.UncollectedReward != null && MonoSingleton<UIManager>.isInstanceReady)
        {
            MonoSingleton<UIManager>.Instance.ShowDailyDungeonRewardsPopUp();
        }
    }

    private void Update()
    {
        if (leaveTime >= 0f && Time.time >= leaveTime)
        {
            leaveTime = -1f;
            LeaveDailyDungeon();
            return;
        }
        UpdateStrikes();
        if (State != BattleState.Fighting || MonoSingleton<GameManager>.Instance.CurrentGameState == GameManager.GameState.Paused)
        {
            return;
        }

        TimeRemaining = Mathf.Max(0f, TimeRemaining - Time.deltaTime);
        if (MonoSingleton<UIManager>.isInstanceReady)
        {
            MonoSingleton<UIManager>.Instance.UpdateMonsterTimerBar(1f - TimeRemaining / Mathf.Max(0.01f, battleTimeLimit));
            MonoSingleton<UIManager>.Instance.UpdateMonsterTimerText(TimeRemaining);
        }

        UpdateBugs();

        if (TimeRemaining <= 0f)
        {
            // Out of time: the boss keeps what health it has left for the next try.
            LeaveDailyDungeon();
        }
    }

    private void BossDiedHandler(Monster monster)
    {
        monster.OnDied -= BossDiedHandler;
        if (State != BattleState.Fighting)
        {
            return;
        }
        State = BattleState.Won;
        ToggleTimerUI(false);
        HideAllBugs();

        DailyDungeonManager dungeon = MonoSingleton<DailyDungeonManager>.Instance;
        dungeon.RecordFight(BigNumber.ZERO);
        dungeon.Complete();
        MonoSingleton<GameManager>.Instance.SaveGame(true);

        if (battleWinPopUp != null)
        {
            battleWinPopUp.Setup(LightningBugTapped, GoldenLightningBugTapped);
            battleWinPopUp.ShowPopUp();
        }
        else
        {
            leaveTime = Time.time + leaveDelayAfterWin;
        }
    }

    #region Lightning bugs

    private void HookBugs(bool hook)
    {
        foreach (LightningBug bug in AllBugs())
        {
            bug.OnTap -= BugTapHandler;
            if (hook)
            {
                bug.OnTap += BugTapHandler;
            }
            bug.SetActive(false);
        }
        activeBugs.Clear();
        strikingBugs.Clear();
    }

    private IEnumerable<LightningBug> AllBugs()
    {
        foreach (LightningBug bug in lightningBugs ?? new LightningBug[0])
        {
            if (bug != null) yield return bug;
        }
        foreach (LightningBug bug in goldenLightningBugs ?? new LightningBug[0])
        {
            if (bug != null) yield return bug;
        }
    }

    private bool IsGolden(LightningBug bug)
    {
        return goldenLightningBugs != null && Array.IndexOf(goldenLightningBugs, bug) >= 0;
    }

    /// <summary>Shows a new bug every bugSpawnInterval and sends off those past their lifetime.</summary>
    private void UpdateBugs()
    {
        foreach (LightningBug bug in new List<LightningBug>(activeBugs.Keys))
        {
            if (Time.time >= activeBugs[bug])
            {
                activeBugs.Remove(bug);
                bug.SetActive(false);
            }
        }
        if (Time.time < nextBugTime)
        {
            return;
        }
        nextBugTime = Time.time + bugSpawnInterval;

        bool golden = goldenLightningBugs != null && goldenLightningBugs.Length > 0 && UnityEngine.Random.Range(0f, 100f) < goldenBugChance;
        var candidates = new List<LightningBug>();
        foreach (LightningBug bug in golden ? goldenLightningBugs : lightningBugs ?? new LightningBug[0])
        {
            if (bug != null && !activeBugs.ContainsKey(bug) && !strikingBugs.ContainsKey(bug))
            {
                candidates.Add(bug);
            }
        }
        if (candidates.Count == 0)
        {
            return;
        }
        LightningBug chosen = candidates[UnityEngine.Random.Range(0, candidates.Count)];
        chosen.SetActive(true);
        activeBugs[chosen] = Time.time + bugLifetime;
    }

    /// <summary>A tapped bug strikes the boss: a share of its full health, larger for a golden bug.</summary>
    private void BugTapHandler(LightningBug bug)
    {
        if (State != BattleState.Fighting || !activeBugs.Remove(bug) || Boss == null || !Boss.IsAlive)
        {
            return;
        }
        bool golden = IsGolden(bug);
        if (golden)
        {
            GoldenLightningBugTapped++;
        }
        else
        {
            LightningBugTapped++;
        }

        Vector3 target = Boss.GetBodyPosition();
        bug.ShowLightning();
        strikingBugs[bug] = Time.time + lightningShowTime;
        if (lightningController != null && lightningController.m_startPosList != null && lightningController.m_startPosList.Count > 0)
        {
            lightningController.SetStartPosition(bug.GetTransform() != null ? bug.GetTransform().position : bug.transform.position);
            lightningController.SetTarget(target);
            lightningController.ShowLightning(lightningShowTime);
        }

        BigNumber damage = BigNumber.Ceil(Boss.MaxHealth * ((golden ? goldenBugDamagePercent : bugDamagePercent) / 100f));
        Boss.Hit(damage, golden, target);
    }

    /// <summary>Struck bugs leave once their lightning has shown.</summary>
    private void UpdateStrikes()
    {
        if (strikingBugs.Count == 0)
        {
            return;
        }
        foreach (LightningBug bug in new List<LightningBug>(strikingBugs.Keys))
        {
            if (Time.time >= strikingBugs[bug])
            {
                strikingBugs.Remove(bug);
                bug.HideLightning();
                bug.SetActive(false);
            }
        }
    }

    private void HideAllBugs()
    {
        foreach (LightningBug bug in AllBugs())
        {
            bug.SetActive(false);
        }
        activeBugs.Clear();
        strikingBugs.Clear();
    }

    #endregion

    /// <summary>The timer and the leave button show while the battle runs, as in a boss fight.</summary>
    private void ToggleTimerUI(bool isVisible)
    {
        if (MonoSingleton<UIManager>.isInstanceReady)
        {
            MonoSingleton<UIManager>.Instance.ToggleMonsterTimerUI(isVisible);
            if (isVisible)
            {
                MonoSingleton<UIManager>.Instance.ShowLeaveDungeonButton(true);
            }
            else
            {
                MonoSingleton<UIManager>.Instance.HideLeaveDungeonButton(true);
            }
        }
    }
}
