using UnityEngine;
using System;
using Parse;
using Newtonsoft.Json;

/// <summary>
/// Special Skill - Golden Leech - Active Special
/// Harvest Golden Leech to generate (hit+1 to hit+4) gold per tap on monster. 
/// </summary>
public class GoldPowerUp : PowerUp
{
    public enum Talent
    {
        None,
        IncreasedGold,
        GoldWhenMonsterDie,
        DamageByGold,
    }

    #region Variables

    /// <summary>
    /// First level gold multiplier constant base.
    /// This multiplier refers to the buffered gold per tap count.
    /// </summary>
    public float goldMultiplierBase;

    /// <summary>
    /// Gold multiplier gained for each level.
    /// </summary>
    public float goldMultiplierIncreasePerLevel;

    /// <summary>
    /// The buffered gold per tap will have a cool down to stablize the amount earned per tap.
    /// </summary>
    public float tapCooldown;

    /// <summary>
    /// Selected talent for this instance.
    /// </summary>
    public Talent selectedTalent;

    /// <summary>
    /// The increased gold multiplier from talent InreasedGold.
    /// </summary>
    public float talentIncreasedGoldMultiplier;

    public float talentGoldOnMonsterDieMultiplier;

    /// <summary>
    /// Talent to damage the active monster equivalent to golden leech gold amount.
    /// </summary>
    public float talentDamageByGoldMultiplier;

    public Transform goldenLeechTransform;

    /// <summary>
    /// Golden leech is not really a creature, but this monobehaviour is attached to the max upgrade leech transform.
    /// </summary>
    public GoldCreature goldCreature;

    /// <summary>
    /// The minimum multiplier per hit when you activate the skill instead of level up.
    /// </summary>
    public float activateSpecialMinimumMultiplier;

    /// <summary>
    /// Current instance talent.
    /// </summary>
    protected Talent currentInstanceTalent;

    /// <summary>
    /// The previous tap gold value that will be buffered until the tap cooldown is completed.
    /// </summary>
    protected BigNumber currentGoldPerTap = default(BigNumber);

    /// <summary>
    /// The total gold gained during this active instance.
    /// </summary>
    protected BigNumber totalGold = default(BigNumber);

    /// <summary>
    /// The time when the player's previous tap occured.
    /// </summary>
    protected float previousTapTime;

    private Stat activatedCount;

    #endregion

    #region Global Functions

    /// <summary>
    /// Determines whether the player can activate this power up.
    /// </summary>
    /// <returns><c>true</c> if this instance can activate; otherwise, <c>false</c>.</returns>
    protected override bool Init()
    {
        if (!base.Init()) return false;

        //
        // Register player tap event
        MonoSingleton<InputManager>.Instance.OnTap += PlayerTapHandler;

        //
        // Register monster die event
        MonsterSystem.Instance.OnMonsterDied += MonsterDiedHandler;

        activatedCount = new Stat(Stat.Type.ActivatedSkillCount, 1);

        return true;
    }

    #endregion
        
    #region Private Functions

    /// <summary>
    /// Handler when user taps
    /// </summary>
    /// <param name="position">Position.</param>
    void PlayerTapHandler(Vector3 position)
    {
        if (IsActive)
        {
            // Gold is added at most once per cooldown window: taps that land before
            // previousTapTime + tapCooldown only play the effect. Since previousTapTime starts at
            // 0, the first tap after activation always counts once Time.time exceeds tapCooldown.
            if (previousTapTime + tapCooldown < Time.time)
            {
                totalGold += currentGoldPerTap;                

                goldCreature.IncreaseSize();

                //
                // Coin Drops from Skill Upgrade Multiplier
                if(MonoSingleton<GlobalStatSystem>.Instance.SkillGoldEnhance > 0)
                {
                    // The bonus coin drop is a percentage of the running total, not of one tap, so
                    // it grows as the leech fills. Example: totalGold 500 with SkillGoldEnhance 10
                    // pays 50 now; the result is rounded and never less than 1.
                    BigNumber goldValue = BigNumber.Max(BigNumber.Round(totalGold * (MonoSingleton<GlobalStatSystem>.Instance.SkillGoldEnhance / 100.0f)), BigNumber.ONE);
                    Vector3 startPos = goldCreature.GetShootGoldPosition();
                    Vector3 midPos = startPos + (Quaternion.AngleAxis(UnityEngine.Random.Range(-30.0f, 30.0f), Vector3.forward) * Vector3.down * UnityEngine.Random.Range(200.0f, 350.0f));
                    // This drop is paid straight away and is separate from totalGold, which is
                    // paid again in full on Deactivate.
                    PlayerSystem.Instance.AddGold(goldValue);
                    MonoSingleton<CoinManager>.Instance.CreateCoinDrop(goldValue, startPos, midPos);
                }

                // The cooldown restarts only on a counted tap, so taps during the cooldown do not
                // push the next counted tap further back.
                previousTapTime = Time.time;
            }            

            // The tap effect plays on every tap while active, including taps that the cooldown
            // ignores.
            MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.GoldenLeech_Tap, goldenLeechTransform.position, null, null, goldenLeechTransform);
        }
    }

    /// <summary>
    /// Handler when monster has died.
    /// </summary>
    /// <param name="monster">Monster.</param>
    void MonsterDiedHandler(Monster monster)
    {
        // Uses the talent captured at activation, so changing selectedTalent mid-instance does not
        // switch this bonus on or off.
        if (currentInstanceTalent == Talent.GoldWhenMonsterDie)
        {
            // Monster deaths add to the stored total for the final payout instead of paying out
            // now.
            totalGold += PlayerSystem.Instance.GetCurrentLevelMonsterGold() * talentGoldOnMonsterDieMultiplier;
        }
    }

    /// <summary>
    /// Activates this power up.
    /// </summary>
    protected override void ActivateInternal()
    {
        base.ActivateInternal();

        // The talent is captured before GetCurrentGoldPerTap below, because that method reads
        // currentInstanceTalent for the IncreasedGold bonus.
        currentInstanceTalent = selectedTalent;

        // We set the tap amounts even before activating because we need to know the amount per tap to display in the chathead.
        currentGoldPerTap = GetCurrentGoldPerTap(currentState);
        // Resetting to 0 lets the first tap of a new instance pass the cooldown check.
        previousTapTime = 0.0f;

        
        // The total from the previous instance must be cleared here; Deactivate does not reset it.
        totalGold = 0;
        
        // We need to activate the golden leech first because we need time to set the spawn position.
        goldCreature.Activate();

        MonoSingleton<GlobalStatSystem>.Instance.AddStat(activatedCount);
    }

    /// <summary>
    /// Deactivates this instance.
    /// </summary>
    public override void Deactivate()
    {
        base.Deactivate();

        // Nothing is paid and no coin explosion plays when less than 1 gold was gathered.
        if(totalGold >= BigNumber.ONE)
        {
            if (currentInstanceTalent == Talent.DamageByGold)
            {
                // Talent damage is applied before the gold is added. It is scaled from totalGold,
                // so it includes any monster-death bonus.
                BigNumber talentDamage = totalGold * talentDamageByGoldMultiplier;
                MonsterSystem.Instance.ActiveMonster.ReceiveDamage(talentDamage);
            }

            PlayerSystem.Instance.AddGold(totalGold);

            // We need to pass in the totalGold as the parameter value.
            // We cannot use the getter value of totalGold because it is set to zero afterwards.
            MonoSingleton<CoinManager>.Instance.CreateCoinExplosion(totalGold);
        }

        // The leech and the stat are always torn down, even when there was no payout.
        goldCreature.Deactivate();

        MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(activatedCount);

        MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.GoldenLeech_Explode, goldenLeechTransform.position);
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.GOLDEN_LEECH_EXPLODE);
    }

    /// <summary>
    /// Upgrade this power up.
    /// </summary>
    /// <param name="level">Level.</param>
    public override void Upgrade(int level)
    {
        base.Upgrade(level);

        // Gold per tap is recomputed on level change so the displayed amount follows the new
        // level. It uses whatever currentInstanceTalent is at that moment.
        currentGoldPerTap = GetCurrentGoldPerTap(currentState);
    }

    public override float CalculateActualDuration()
    {
        float durationEnhance = FormulaCalculations.GetSkillDurationMultiplier();
        return base.CalculateActualDuration() * (1.0f + durationEnhance);
    }

    /// <summary>
    /// Calculate the cooldown of this power up including modifier.
    /// </summary>
    /// <returns>The actual cooldown.</returns>
    public override float CalculateActualCooldown()
    {
        // A percentage reduction: SkillGoldCooldownReduce 20 gives 80% of the base cooldown. A
        // value of 100 or more gives zero or less.
        return base.CalculateActualCooldown() * (1.0f - (MonoSingleton<GlobalStatSystem>.Instance.SkillGoldCooldownReduce / 100.0f));
    }
    #endregion

    #region Protected Functions

    /// <summary>
    /// Returns the level specific multiplier base on gold per tap.
    /// </summary>
    /// <returns>The tap gold multiplier.</returns>
    public float GetTapGoldMultiplier()
    {
        // Level 1 and below use the base only. Example: base 0.5, +0.1 per level, level 4 gives
        // 0.8.
        return goldMultiplierBase + Mathf.Max(0, level - 1) * goldMultiplierIncreasePerLevel;
    }

    /// <summary>
    /// Returns the actual gold required per tap according to state (not active or active) and talent.
    /// </summary>
    /// <returns>Actual tap gold.</returns>
    /// <param name="state">Power up state.</param>
    public BigNumber GetCurrentGoldPerTap(State state)
    {
        float lvlGoldMultiplier = GetTapGoldMultiplier();

        // The gold multiplier should not be less than the specific activate skill amount
        if (state == State.ActiveSpecial && lvlGoldMultiplier < activateSpecialMinimumMultiplier)
        {
            lvlGoldMultiplier = activateSpecialMinimumMultiplier;
        }        

        BigNumber goldAmount = PlayerSystem.Instance.GetCurrentLevelMonsterGold() * lvlGoldMultiplier;

        // Increase gold from talent
        if (currentInstanceTalent == Talent.IncreasedGold)
        {
            goldAmount *= (1.0f + talentIncreasedGoldMultiplier);
        }

        // The global percentage bonus is applied on top of the talent bonus, so the two multiply
        // together.
        goldAmount *= (1.0f + (MonoSingleton<GlobalStatSystem>.Instance.SkillGoldAmountIncrease / 100.0f));

        //
        // Set to a minimum of 1 only if > 0
        goldAmount = BigNumber.Max(goldAmount, BigNumber.ONE);

        return goldAmount;
    }        

    /// <summary>
    /// Gets the description dynamic value string.
    /// </summary>
    /// <returns>The description dynamic value string.</returns>
    public override string GetDescriptionDynamicValueString()
    {
        // Shown as a whole percentage: a multiplier of 0.8 displays as 80.
        return Mathf.RoundToInt(GetTapGoldMultiplier() * 100).ToString();
    }

    /// <summary>
    /// Gets the description next level difference value string.
    /// </summary>
    /// <returns>The description next level difference value string.</returns>
    public override string GetNextLevelDifferenceValueString()
    {
        return Mathf.RoundToInt(goldMultiplierIncreasePerLevel * 100).ToString();
    }

    #endregion

    #region Talents

    protected override void SetTalent(int talent)
    {
        // Assigned before the base call in case the base reads the talent back through GetTalent.
        selectedTalent = (Talent)talent;
        base.SetTalent(talent);
    }

    protected override int GetTalent()
    {
        return (int)selectedTalent;
    }

    public override string GetTalentAnalyticsName()
    {
        switch (selectedTalent)
        {
            case Talent.IncreasedGold:
                return "GoldenLeech:EnhancedMetabolism";
            case Talent.GoldWhenMonsterDie:
                return "GoldenLeech:Absorption";
            case Talent.DamageByGold:
                return "GoldenLeech:PowerOfGold";            
        }

        return base.GetTalentAnalyticsName();
    }
    #endregion

    #region Save Game Related
    public override void PrestigeReset()
    {
        if(IsActive)
        {
            goldCreature.Deactivate();
        }

        // For a levelled skill the active time is set to the full instance duration, so a running
        // instance counts as finished when the base reset runs.
        if(level > 0)
        {
            activeDuration = currentInstanceDuration;
        }

        base.PrestigeReset();
    }

    public override void LoadSaveGameData(int versionNumber, string dataString)
    {       
        base.LoadSaveGameData(versionNumber, dataString);

        try
        {
            PowerUpSaveData saveData = JsonConvert.DeserializeObject<PowerUpSaveData>(dataString);

            // A saved remaining time is turned back into elapsed time. Example: a 30 s instance
            // with 12 s left gives activeDuration 18, and the activation time is backdated by 18
            // s.
            if (saveData.DurationRemaining > 0)
            {
                // We should still need to display the remaining duration in the chathead here.
                // So let's calculate the active duration to be subtracted from the instance total duration.
                // We still have the active state here so the active duration will increment later in the
                // Init() function.
                float localActiveDuration = currentInstanceDuration - saveData.DurationRemaining;
                activeDuration = localActiveDuration;

                previousActivatedTime = Time.realtimeSinceStartup - localActiveDuration;
            }
        }
        catch (Exception)
        {
            Debug.LogWarningFormat("GoldPowerUp.LoadSaveGameData : Error when loading game data.");
        }
    }

    protected override void ServerTimeSyncedHandler()
    {
        base.ServerTimeSyncedHandler();

        CheckDuration();
    }

    void CheckDuration()
    {
        // Calculate the remaining duratiob assuming the app is paused for idle earning time
        float activeDuration = currentInstanceDuration - DurationRemaining;
        this.activeDuration = activeDuration;
    }

    #endregion
}
