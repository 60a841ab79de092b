using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A power-up (skill): bought and upgraded with gold, activated for a duration, then cooling down;
/// talents unlock at a level. Elapsed active time runs on the real-time clock from
/// previousActivatedTime and stops while paused. A normal activation (State.Active) starts the
/// cooldown when it ends; a special or stacked one (State.ActiveSpecial) does not. The optional
/// stat (statType) is held in GlobalStatSystem while the power-up is active.
/// </summary>
public class PowerUp : MonoBehaviour
{
    public enum State
    {
        Idle,
        Active,
        ActiveSpecial
    }

    public PowerUpData powerUpData;
    public int level;

    /// <summary>Seconds an instance lasts at level 1, and seconds added per further level.</summary>
    public float defaultDuration;
    public float durationIncreasePerLevel;
    /// <summary>Seconds to wait after a normal instance before the next activation.</summary>
    public float defaultCooldown;
    public int talentLevelRequirement = 10;

    /// <summary>Stat granted while active: statAmountBase at level 1, plus statAmountPerLevel a level.</summary>
    public Stat.Type statType = Stat.Type.None;
    public int statAmountBase;
    public int statAmountPerLevel;

    public event Action OnUnlocked;
    public event Action OnTalentChanged;
    public event Action OnDataLoaded;
    public event Action OnActivated;
    public event Action OnDeactivated;

    protected State currentState = State.Idle;
    protected bool isPaused;
    /// <summary>Seconds this instance has been active, and how long it lasts in total.</summary>
    protected float activeDuration;
    protected float currentInstanceDuration;
    protected float currentInstanceCooldown;
    protected float actualDuration;
    protected float actualCooldown;
    /// <summary>Time.realtimeSinceStartup when the instance started, shifted forward by pauses.</summary>
    protected float previousActivatedTime;
    /// <summary>UTC (server time when synced) of the last activation; saved for offline time.</summary>
    protected DateTime lastActivatedDateTime;

    private float cooldownRemaining;
    private float pauseStartTime;
    private int talentId;
    private Stat appliedStat;
    private bool isInit;

    #region Properties
    public bool IsActive { get { return currentState == State.Active || currentState == State.ActiveSpecial; } }
    public bool IsLocked { get { return level <= 0; } }
    public bool IsCoolingDown { get { return !IsActive && cooldownRemaining > 0f; } }
    public float CooldownRemaining { get { return cooldownRemaining; } }
    public float DurationRemaining { get { return Mathf.Max(0f, currentInstanceDuration - activeDuration); } }
    /// <summary>Share of the instance still to run (1 just activated, 0 finished).</summary>
    public float DurationRatio { get { return currentInstanceDuration > 0f ? DurationRemaining / currentInstanceDuration : 0f; } }
    /// <summary>Share of the cooldown still to wait.</summary>
    public float CooldownRatio { get { return currentInstanceCooldown > 0f ? Mathf.Clamp01(cooldownRemaining / currentInstanceCooldown) : 0f; } }

    public float ActualDuration
    {
        get
        {
            RecalculateActualDurationAndCooldown();
            return actualDuration;
        }
    }

    public float ActualCooldown
    {
        get
        {
            RecalculateActualDurationAndCooldown();
            return actualCooldown;
        }
    }

    public string Name { get { return powerUpData != null ? powerUpData.Name : name; } }
    public tk2dSpriteData IconSprite { get { return powerUpData != null ? powerUpData.iconSprite : null; } }

    public PowerUpData.TalentData[] Talents
    {
        get { return powerUpData != null && powerUpData.talents != null ? powerUpData.talents : new PowerUpData.TalentData[0]; }
    }

    public int TalentLevelRequirement { get { return talentLevelRequirement; } }
    public bool IsTalentRequirementMet { get { return level >= talentLevelRequirement; } }

    /// <summary>Index in Talents of the learned talent, -1 when none is learned.</summary>
    public int SelectedTalentIndex
    {
        get
        {
            int talent = GetTalent();
            if (talent <= 0)
            {
                return -1;
            }
            for (int i = 0; i < Talents.Length; i++)
            {
                if (GetTalentId(i) == talent)
                {
                    return i;
                }
            }
            return -1;
        }
    }

    public PowerUpData.TalentData SelectedTalentData
    {
        get
        {
            int index = SelectedTalentIndex;
            return index >= 0 ? Talents[index] : null;
        }
    }
    #endregion

    #region Life cycle
    protected virtual void Start()
    {
        Init();
    }

    /// <summary>
    /// One-time setup; returns false when already done, so overrides run their own setup once.
    /// Called on Start and before any use, whichever comes first.
    /// </summary>
    protected virtual bool Init()
    {
        if (isInit)
        {
            return false;
        }
        isInit = true;

        RecalculateActualDurationAndCooldown();
        MonoSingleton<TimeManager>.Instance.OnServerTimeSynced += ServerTimeSyncedHandler;
        return true;
    }

    protected virtual void Update()
    {
        if (!isInit || isPaused)
        {
            return;
        }

        if (IsActive)
        {
            activeDuration = Time.realtimeSinceStartup - previousActivatedTime;
            if (activeDuration >= currentInstanceDuration)
            {
                activeDuration = currentInstanceDuration;
                Deactivate();
            }
        }
        else if (cooldownRemaining > 0f)
        {
            cooldownRemaining = Mathf.Max(0f, cooldownRemaining - Time.deltaTime);
        }
    }

    public void Pause()
    {
        if (!isPaused)
        {
            isPaused = true;
            pauseStartTime = Time.realtimeSinceStartup;
        }
    }

    public void Resume()
    {
        if (isPaused)
        {
            isPaused = false;
            // The paused span does not count as active time.
            previousActivatedTime += Time.realtimeSinceStartup - pauseStartTime;
        }
    }
    #endregion

    #region Activation
    /// <summary>A normal activation: ignored while active or cooling down.</summary>
    public virtual void Activate()
    {
        Init();
        if (IsActive || IsCoolingDown)
        {
            return;
        }
        StartInstance(State.Active);
    }

    /// <summary>An activation from outside the skill (shop, rewards): ignores the cooldown and starts none.</summary>
    public virtual void ActivateSpecial()
    {
        Init();
        if (IsActive)
        {
            return;
        }
        StartInstance(State.ActiveSpecial);
    }

    /// <summary>Activates as a special instance, or adds another full duration to a running one.</summary>
    public virtual void StackableActivate()
    {
        Init();
        if (IsActive)
        {
            RecalculateActualDurationAndCooldown();
            currentInstanceDuration += actualDuration;
            return;
        }
        StartInstance(State.ActiveSpecial);
    }

    /// <summary>Starts a fresh instance in the given state and applies its effect.</summary>
    protected void StartInstance(State state)
    {
        currentState = state;
        RecalculateActualDurationAndCooldown();
        currentInstanceDuration = actualDuration;
        currentInstanceCooldown = actualCooldown;
        activeDuration = 0f;
        previousActivatedTime = Time.realtimeSinceStartup;
        if (isPaused)
        {
            pauseStartTime = previousActivatedTime;
        }
        lastActivatedDateTime = GetCurrentUtcTime();
        ActivateInternal();
    }

    /// <summary>Applies the effect of an instance; also used to restore one after a load.</summary>
    protected virtual void ActivateInternal()
    {
        if (!IsActive)
        {
            currentState = State.Active;
        }
        ApplyStat();
        if (OnActivated != null)
        {
            OnActivated();
        }
    }

    /// <summary>Restores the effect of an instance still running after a load, keeping its elapsed time.</summary>
    public virtual void Reactivate()
    {
        Init();
        if (!IsActive)
        {
            currentState = State.Active;
        }
        ActivateInternal();
    }

    /// <summary>Ends the instance; a normal one starts its cooldown.</summary>
    public virtual void Deactivate()
    {
        if (currentState == State.Active)
        {
            cooldownRemaining = currentInstanceCooldown;
        }
        currentState = State.Idle;
        activeDuration = currentInstanceDuration;
        RemoveStat();
        if (OnDeactivated != null)
        {
            OnDeactivated();
        }
    }

    /// <summary>True while an instance has time left (also right after a load, before Reactivate).</summary>
    public virtual bool CheckIsStillActive()
    {
        return currentInstanceDuration > 0f && activeDuration < currentInstanceDuration;
    }

    /// <summary>Shows this power-up's on-screen line with its remaining time.</summary>
    protected void ShowDurationDisplayText()
    {
        MonoSingleton<UIManager>.Instance.ShowDisplayText(Name, IconSprite, () => DurationRemaining, true);
    }
    #endregion

    #region Level, duration and cooldown
    /// <summary>Adds levels (the count bought); the first level unlocks the power-up.</summary>
    public virtual void Upgrade(int level)
    {
        Init();
        if (level <= 0)
        {
            return;
        }
        bool wasLocked = IsLocked;
        this.level += level;
        RecalculateActualDurationAndCooldown();
        if (appliedStat != null)
        {
            // The running stat follows the new level.
            RemoveStat();
            ApplyStat();
        }
        if (wasLocked && OnUnlocked != null)
        {
            OnUnlocked();
        }
    }

    public virtual float CalculateActualDuration()
    {
        return defaultDuration + Mathf.Max(0, level - 1) * durationIncreasePerLevel;
    }

    public virtual float CalculateActualCooldown()
    {
        return defaultCooldown;
    }

    protected void RecalculateActualDurationAndCooldown()
    {
        actualDuration = CalculateActualDuration();
        actualCooldown = CalculateActualCooldown();
    }

    public int GetStatAmount()
    {
        return statAmountBase + Mathf.Max(0, level - 1) * statAmountPerLevel;
    }

    void ApplyStat()
    {
        if (statType == Stat.Type.None || appliedStat != null)
        {
            return;
        }
        appliedStat = new Stat(statType, GetStatAmount());
        MonoSingleton<GlobalStatSystem>.Instance.AddStat(appliedStat);
    }

    void RemoveStat()
    {
        if (appliedStat != null)
        {
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(appliedStat);
            appliedStat = null;
        }
    }
    #endregion

    #region Descriptions
    /// <summary>The value shown in the description: the stat amount, or else the duration in seconds.</summary>
    public virtual string GetDescriptionDynamicValueString()
    {
        if (statType != Stat.Type.None)
        {
            return GetStatAmount().ToString();
        }
        return Mathf.RoundToInt(CalculateActualDuration()).ToString();
    }

    public virtual string GetNextLevelDifferenceValueString()
    {
        if (statType != Stat.Type.None)
        {
            return statAmountPerLevel.ToString();
        }
        return Mathf.RoundToInt(durationIncreasePerLevel).ToString();
    }

    public string GetFormattedShortDescription()
    {
        string format = powerUpData != null ? powerUpData.ShortDescriptionFormat : "{0}";
        return SafeFormat(format, GetDescriptionDynamicValueString());
    }

    public string GetFormattedNextLevelDifference()
    {
        string format = powerUpData != null ? powerUpData.NextLevelDifferenceFormat : "+{0}";
        return SafeFormat(format, GetNextLevelDifferenceValueString());
    }

    static string SafeFormat(string format, string value)
    {
        try
        {
            return string.Format(format ?? "{0}", value);
        }
        catch (FormatException)
        {
            return format;
        }
    }
    #endregion

    #region Talents
    /// <summary>Talent id of Talents[index]: its data id, or index + 1 when the data has none.</summary>
    int GetTalentId(int index)
    {
        int id = Talents[index].id;
        return id > 0 ? id : index + 1;
    }

    protected virtual void SetTalent(int talent)
    {
        talentId = talent;
        if (OnTalentChanged != null)
        {
            OnTalentChanged();
        }
    }

    protected virtual int GetTalent()
    {
        return talentId;
    }

    public virtual string GetTalentAnalyticsName()
    {
        string powerUpKey = powerUpData != null ? powerUpData.shortKey : name;
        PowerUpData.TalentData talent = SelectedTalentData;
        return powerUpKey + ":" + (talent != null ? talent.shortKey : "None");
    }

    /// <summary>Learns Talents[index] once the level requirement is met and none is learned; returns its analytics name.</summary>
    public string LearnTalent(int index)
    {
        if (index >= 0 && index < Talents.Length && IsTalentRequirementMet && SelectedTalentIndex == -1)
        {
            SetTalent(GetTalentId(index));
        }
        return GetTalentAnalyticsName();
    }

    /// <summary>Forgets the learned talent; returns the analytics name of the talent forgotten.</summary>
    public string ResetTalent()
    {
        string talentName = GetTalentAnalyticsName();
        SetTalent(0);
        return talentName;
    }
    #endregion

    #region Time
    protected static DateTime GetCurrentUtcTime()
    {
        if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            return MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        }
        return DateTime.UtcNow;
    }

    /// <summary>Seconds since the last activation by the trusted clock, never negative.</summary>
    protected float GetSecondsSinceLastActivate()
    {
        return Math.Max(Convert.ToSingle(GetCurrentUtcTime().Subtract(lastActivatedDateTime).TotalSeconds), 0f);
    }

    /// <summary>
    /// Once server time is known, a cooldown also counts the time the game was closed: it ends at
    /// the last activation plus the duration and the cooldown.
    /// </summary>
    protected virtual void ServerTimeSyncedHandler()
    {
        if (IsCoolingDown && lastActivatedDateTime > DateTime.MinValue)
        {
            float byClock = currentInstanceCooldown - Mathf.Max(0f, GetSecondsSinceLastActivate() - actualDuration);
            cooldownRemaining = Mathf.Clamp(byClock, 0f, cooldownRemaining);
        }
    }
    #endregion

    #region Save and prestige
    /// <summary>
    /// Prestige sets the level back to 0 and clears the cooldown. A running instance ends through
    /// Deactivate; one that counts as finished is only stopped. The learned talent is kept.
    /// </summary>
    public virtual void PrestigeReset()
    {
        if (IsActive)
        {
            if (activeDuration < currentInstanceDuration)
            {
                Deactivate();
            }
            else
            {
                currentState = State.Idle;
                RemoveStat();
                if (OnDeactivated != null)
                {
                    OnDeactivated();
                }
            }
        }
        activeDuration = 0f;
        currentInstanceDuration = 0f;
        cooldownRemaining = 0f;
        level = 0;
        RecalculateActualDurationAndCooldown();
        if (OnDataLoaded != null)
        {
            OnDataLoaded();
        }
    }

    public virtual string GetSaveGameData()
    {
        PowerUpSaveData data = new PowerUpSaveData
        {
            Lvl = level,
            Talent = GetTalent(),
            DurationRemaining = IsActive ? DurationRemaining : 0f,
            CooldownRemaining = cooldownRemaining,
            LastActivate = lastActivatedDateTime
        };
        return JsonConvert.SerializeObject(data);
    }

    /// <summary>
    /// Restores level, talent and the cooldown; with duration remaining the power-up is left in the
    /// active state and its effect is restored by Reactivate.
    /// </summary>
    public virtual void LoadSaveGameData(int versionNumber, string dataString)
    {
        Init();
        try
        {
            PowerUpSaveData data = JsonConvert.DeserializeObject<PowerUpSaveData>(dataString);
            level = Mathf.Max(0, data.Lvl);
            SetTalent(data.Talent);
            lastActivatedDateTime = data.LastActivate;
            RecalculateActualDurationAndCooldown();

            cooldownRemaining = Mathf.Max(0f, data.CooldownRemaining);
            currentInstanceCooldown = Mathf.Max(actualCooldown, cooldownRemaining);

            if (data.DurationRemaining > 0f)
            {
                currentState = State.Active;
                currentInstanceDuration = Mathf.Max(actualDuration, data.DurationRemaining);
                activeDuration = currentInstanceDuration - data.DurationRemaining;
                previousActivatedTime = Time.realtimeSinceStartup - activeDuration;
            }
            else
            {
                currentState = State.Idle;
                currentInstanceDuration = 0f;
                activeDuration = 0f;
            }
        }
        catch (Exception)
        {
            Debug.LogWarningFormat("PowerUp.LoadSaveGameData : Error when loading game data.");
        }

        if (OnDataLoaded != null)
        {
            OnDataLoaded();
        }
    }
    #endregion
}
