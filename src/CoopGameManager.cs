using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Runs a coop battle. Entering (CoopManager.StartBattle) puts the game in coop mode: the main
/// game's monsters and crab taps stop, the player's king crab, its shadow crabs and the helpers'
/// king crabs are pooled, and the level's monster is placed through MonsterSystem. Taps on the field
/// send the player's king crab; helpers' and shadow crabs come on their own. The monster strikes the
/// crabs near it every few seconds. Killing it before the time runs out wins (CoopManager books the
/// result); running out of time fails, and the fail pop-up offers a revive with more time or leaving.
/// </summary>
public class CoopGameManager : MonoSingleton<CoopGameManager>
{
    public enum BattleState
    {
        None,
        Loading,
        Fighting,
        Failed,
        Won
    }

    public float battleTimeLimit = 30f;
    /// <summary>Seconds a revive gives.</summary>
    public float reviveTime = 15f;
    public float monsterAttackInterval = 2.5f;
    /// <summary>Crabs this far beyond the monster's body are out of its reach.</summary>
    public float monsterAttackReach = 150f;
    public float dodgeBulletTravelTime = 0.3f;
    /// <summary>Without a win pop-up, coop mode is left this long after the win.</summary>
    public float leaveDelayAfterWin = 2f;
    /// <summary>Half the field's size in world units when there is no camera.</summary>
    public Vector2 defaultScreenSize = new Vector2(384f, 683f);

    /// <summary>The field's tap area; one covering the screen is made when unset.</summary>
    public CoopInputReceiver inputReceiver;
    public CoopBattleStartPopUp battleStartPopUp;
    public CoopBattleFailPopUp battleFailPopUp;
    /// <summary>Shown on a win; coop mode is left when it closes.</summary>
    public PopUp battleWinPopUp;
    public GameObject dodgeBulletPrefab;

    private float attackTimer;
    private float leaveTime = -1f;
    private bool hasPlayerPool;
    private bool isResultBooked;
    private bool mainTapColliderWasEnabled;
    private List<CoopManager.CoopHelper> helpers = new List<CoopManager.CoopHelper>();

    public BattleState State { get; private set; }
    public bool IsInCoopMode { get { return State != BattleState.None; } }
    /// <summary>The battle's monster (null outside coop mode).</summary>
    public Monster ActiveMonster { get; private set; }
    public int Level { get; private set; }
    public int Tier { get; private set; }
    public bool IsBoss { get; private set; }
    public float TimeRemaining { get; private set; }

    /// <summary>Half the visible field in world units (x: to the right edge, y: to the top).</summary>
    public Vector2 ScreenSize
    {
        get
        {
            Camera camera = MonoSingleton<GameManager>.Instance.gameCamera != null ? MonoSingleton<GameManager>.Instance.gameCamera : Camera.main;
            if (camera == null || !camera.orthographic)
            {
                return defaultScreenSize;
            }
            return new Vector2(camera.orthographicSize * camera.aspect, camera.orthographicSize);
        }
    }

    #region Entering and leaving

    /// <summary>Starts a battle at a level of a tier beside the given helpers (CoopManager pays the entry first).</summary>
    public void EnterCoopMode(int level, bool isBoss, int tier, List<CoopManager.CoopHelper> coopHelpers)
    {
        if (IsInCoopMode)
        {
            return;
        }
        Level = level;
        IsBoss = isBoss;
        Tier = tier;
        helpers = coopHelpers != null ? new List<CoopManager.CoopHelper>(coopHelpers) : new List<CoopManager.CoopHelper>();
        isResultBooked = false;
        leaveTime = -1f;
        State = BattleState.Loading;
        StartCoroutine(EnterCoroutine());
    }

    private IEnumerator EnterCoroutine()
    {
        MonoSingleton<GameManager>.Instance.SetGameMode(GameManager.GameMode.Special_Coop);
        MonoSingleton<MonsterSystem>.Instance.StopSpawning();
        SetMainTapEnabled(false);
        SetupInputReceiver();

        CustomCreatureManager creatures = MonoSingleton<CustomCreatureManager>.Instance;
        if (creatures.PlayerCustomCreatureData == null && creatures.HasUnlockedCustomCreature)
        {
            creatures.UnlockPlayerCustomCreature();
        }
        yield return StartCoroutine(creatures.CreatePlayerCustomCreaturePool());
        hasPlayerPool = creatures.PlayerCustomCreatureData != null;

        if (MonoSingleton<GlobalStatSystem>.Instance.CustomCreatureAutoSpawn > 0)
        {
            creatures.CreateShadowCustomCreatureSlot();
            yield return StartCoroutine(creatures.CreateShadowCustomCreaturePool());
        }
        if (helpers.Count > 0)
        {
            yield return StartCoroutine(creatures.CreateHelperCustomCreaturePool(helpers));
        }

        SpawnMonster();
        TimeRemaining = battleTimeLimit;
        attackTimer = 0f;

        if (battleStartPopUp != null)
        {
            battleStartPopUp.ShowPopUp();
            yield return battleStartPopUp.WaitUntilStateClosed();
        }

        if (State == BattleState.Loading)
        {
            creatures.EnableAllAutoSpawns();
            State = BattleState.Fighting;
            ToggleTimerUI(true);
        }
    }

    private void SpawnMonster()
    {
        Monster.Type type = IsBoss ? Monster.Type.CoopBoss : Monster.Type.CoopNormal;
        BigNumber health = FormulaCalculations.CalculateMonsterHealth(Level, type, Mathf.Max(0, Tier - 1));
        string prefabPath = MonoSingleton<CoopManager>.Instance.GetMonsterPrefabPath(Level, IsBoss);
        ActiveMonster = MonoSingleton<MonsterSystem>.Instance.SpawnMonster(type, Level, health, BigNumber.ZERO, false, false, prefabPath);
        ActiveMonster.OnDied += MonsterDiedHandler;
    }

    /// <summary>
    /// Ends coop mode: an undecided battle counts as lost, every king crab and pool goes, and the
    /// main game comes back.
    /// </summary>
    public void LeaveCoopMode()
    {
        if (!IsInCoopMode)
        {
            return;
        }
        StopAllCoroutines();
        if (!isResultBooked)
        {
            BookResult(false);
        }

        CustomCreatureManager creatures = MonoSingleton<CustomCreatureManager>.Instance;
        creatures.DisableAllAutoSpawns();
        foreach (CustomCreature creature in creatures.ActiveCustomCreatures)
        {
            creature.Transform.DOKill();
        }
        creatures.KillAllActiveCustomCreatures();
        creatures.DestroyHelperCustomCreaturePool();
        creatures.DestroyShadowCustomCreaturePool();
        creatures.DestroyShadowCustomCreatureSlot();
        creatures.DestroyPlayerCustomCreaturePool();
        hasPlayerPool = false;

        if (ActiveMonster != null)
        {
            ActiveMonster.OnDied -= MonsterDiedHandler;
            ActiveMonster = null;
        }
        if (battleWinPopUp != null)
        {
            battleWinPopUp.OnPopUpHidden -= WinPopUpHiddenHandler;
        }
        ToggleTimerUI(false);
        if (inputReceiver != null)
        {
            inputReceiver.OnTapPosition -= FieldTapHandler;
            inputReceiver.gameObject.SetActive(false);
        }
        SetMainTapEnabled(true);
        State = BattleState.None;
        leaveTime = -1f;

        MonoSingleton<MonsterSystem>.Instance.StopSpawning();
        MonoSingleton<GameManager>.Instance.SetGameMode(GameManager.GameMode.Normal);
        MonoSingleton<MonsterSystem>.Instance.StartSpawning();
    }

    private void SetMainTapEnabled(bool isEnabled)
    {
        Collider tapCollider = MonoSingleton<InputManager>.Instance.tapCollider;
        if (tapCollider == null)
        {
            return;
        }
        if (!isEnabled)
        {
            mainTapColliderWasEnabled = tapCollider.enabled;
            tapCollider.enabled = false;
        }
        else
        {
            tapCollider.enabled = mainTapColliderWasEnabled;
        }
    }

    private void SetupInputReceiver()
    {
        if (inputReceiver == null)
        {
            var receiverObject = new GameObject("CoopInputReceiver");
            receiverObject.transform.SetParent(transform, false);
            BoxCollider2D area = receiverObject.AddComponent<BoxCollider2D>();
            area.size = ScreenSize * 2f;
            inputReceiver = receiverObject.AddComponent<CoopInputReceiver>();
            inputReceiver.receiverCollider = area;
        }
        inputReceiver.gameObject.SetActive(true);
        inputReceiver.OnTapPosition -= FieldTapHandler;
        inputReceiver.OnTapPosition += FieldTapHandler;
    }

    #endregion

    #region Battle

    private void Update()
    {
        if (leaveTime >= 0f && Time.time >= leaveTime)
        {
            leaveTime = -1f;
            LeaveCoopMode();
            return;
        }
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

        attackTimer += Time.deltaTime;
        if (attackTimer >= monsterAttackInterval)
        {
            attackTimer = 0f;
            MonsterAttack();
        }

        if (TimeRemaining <= 0f)
        {
            FailBattle();
        }
    }

    /// <summary>A tap on the field sends the player's king crab from there.</summary>
    private void FieldTapHandler(Vector3 position)
    {
        if (State != BattleState.Fighting || !hasPlayerPool)
        {
            return;
        }
        CustomCreature creature = MonoSingleton<CustomCreatureManager>.Instance.SpawnPlayerCustomCreature(position);
        if (creature != null)
        {
            MonoSingleton<EffectsManager>.Instance.PlayEffect(creature.spawnEffect, position);
            MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedClicks, 1);
        }
    }

    /// <summary>The monster strikes every king crab within reach; a crab that is hit is knocked out.</summary>
    private void MonsterAttack()
    {
        if (ActiveMonster == null || !ActiveMonster.IsAlive || ActiveMonster.IsPaused)
        {
            return;
        }
        Vector3 body = ActiveMonster.GetBodyPosition();
        float reach = ActiveMonster.GetBodyRadius() + monsterAttackReach;
        bool anyHit = false;
        foreach (CustomCreature creature in MonoSingleton<CustomCreatureManager>.Instance.ActiveCustomCreatures.ToArray())
        {
            Vector3 offset = creature.Transform.position - body;
            offset.z = 0f;
            if (offset.sqrMagnitude > reach * reach)
            {
                continue;
            }
            if (creature.AttackedByMonster())
            {
                anyHit = true;
                // Knocked back, then off the field.
                CustomCreature knockedOut = creature;
                knockedOut.Transform.DOMove(knockedOut.Transform.position + offset.normalized * 100f, 0.3f).OnComplete(() => knockedOut.Die());
            }
        }
        if (anyHit)
        {
            ShakeCamera(0.3f, 20f, 20, 40f, 0f);
        }
    }

    /// <summary>
    /// A king crab that dodged fires back: a bullet flies to the monster and deals the
    /// CustomCreatureDodgeDamage percent of the crab's damage.
    /// </summary>
    public void LaunchDodgeBullet(Vector3 position, Vector3 direction, CreatureSlot originSlot)
    {
        Monster monster = ActiveMonster;
        if (monster == null || !monster.IsAlive || originSlot == null)
        {
            return;
        }
        BigNumber damage = BigNumber.Round(originSlot.FinalDamage * (MonoSingleton<GlobalStatSystem>.Instance.CustomCreatureDodgeDamage / 100f));
        GameObject bullet = dodgeBulletPrefab != null ? Instantiate(dodgeBulletPrefab) : new GameObject("DodgeBullet");
        bullet.transform.position = position;
        bullet.transform.up = direction;
        bullet.SetActive(true);
        bullet.transform.DOMove(monster.GetBodyPosition(), dodgeBulletTravelTime).SetEase(Ease.Linear).OnComplete(() =>
        {
            if (monster != null && monster.IsAlive)
            {
                monster.Hit(damage, false, bullet.transform.position);
            }
            Destroy(bullet);
        });
    }

    /// <summary>Shakes the game camera (skipped while it already moves); starts after delay seconds.</summary>
    public void ShakeCamera(float duration, float strength, int vibrato, float randomness, float delay = 0f)
    {
        Camera camera = MonoSingleton<GameManager>.Instance.gameCamera;
        if (camera == null || DOTween.IsTweening(camera.transform))
        {
            return;
        }
        camera.transform.DOShakePosition(duration, new Vector3(strength, strength, 0f), vibrato, randomness).SetDelay(delay);
    }

    private void MonsterDiedHandler(Monster monster)
    {
        monster.OnDied -= MonsterDiedHandler;
        if (State != BattleState.Fighting && State != BattleState.Failed)
        {
            return;
        }
        State = BattleState.Won;
        ToggleTimerUI(false);
        MonoSingleton<CustomCreatureManager>.Instance.DisableAllAutoSpawns();
        CoopManager.BattleResult result = BookResult(true);

        if (battleWinPopUp != null)
        {
            battleWinPopUp.OnPopUpHidden -= WinPopUpHiddenHandler;
            battleWinPopUp.OnPopUpHidden += WinPopUpHiddenHandler;
            battleWinPopUp.ShowPopUp();
        }
        else
        {
            leaveTime = Time.time + leaveDelayAfterWin;
        }
    }

    private void WinPopUpHiddenHandler(PopUp popUp)
    {
        popUp.OnPopUpHidden -= WinPopUpHiddenHandler;
        LeaveCoopMode();
    }

    /// <summary>Time is up: the monster and the crabs stop, and the fail pop-up asks to revive or leave.</summary>
    private void FailBattle()
    {
        State = BattleState.Failed;
        if (ActiveMonster != null)
        {
            ActiveMonster.Pause();
        }
        MonoSingleton<CustomCreatureManager>.Instance.DisableAllAutoSpawns();
        if (battleFailPopUp != null)
        {
            battleFailPopUp.ShowPopUp();
        }
        else
        {
            LeaveCoopMode();
        }
    }

    /// <summary>Continues a failed battle with reviveTime more seconds (the fail pop-up has taken the gems).</summary>
    public void TriggerRevive()
    {
        if (State != BattleState.Failed)
        {
            return;
        }
        TimeRemaining = reviveTime;
        attackTimer = 0f;
        if (ActiveMonster != null)
        {
            ActiveMonster.Resume();
        }
        MonoSingleton<CustomCreatureManager>.Instance.EnableAllAutoSpawns();
        State = BattleState.Fighting;
    }

    private CoopManager.BattleResult BookResult(bool isWin)
    {
        isResultBooked = true;
        return MonoSingleton<CoopManager>.Instance.CompleteBattle(Level, IsBoss, Tier, isWin, helpers);
    }

    private void ToggleTimerUI(bool isVisible)
    {
        if (MonoSingleton<UIManager>.isInstanceReady)
        {
            MonoSingleton<UIManager>.Instance.ToggleMonsterTimerUI(isVisible);
        }
    }

    #endregion
}
