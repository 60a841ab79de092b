/*
 * Runs the crab blast skill. Each of Activate, ActivateSpecial and StackableActivate adds 1 +
 * SkillNukeEnhance dives to a shared counter before calling the base method. ActivateInternal
 * snapshots the talent, adds that talent's global stats and creature effects, and starts
 * ActivateCoroutine, which flies the crab once per queued dive and sets its SpecialCreature damage
 * from average player creature damage times the level multiplier. With the Mother talent each dive
 * pauses to launch pooled crablings along curved paths. Deactivate removes the stats chosen by the
 * same snapshotted talent, so it must stay unchanged between activation and deactivation.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections;
using Newtonsoft.Json;
using System.Collections.Generic;
using Parse;

/// <summary>
/// Special Skill - Colossal Crab - Blast Skill
/// Deals (hit+5 to hit+30) damage to monster.
/// </summary>
public class NukePowerUp : PowerUp
{
    public enum Talent
    {
        None,
        Mother,
        Commander,
        Guardian,
    }

    /// <summary>
    /// Applied as a flat ×10 whenever SkillNukeEnhance is above zero, whatever its size. It scales
    /// main crab damage in Upgrade and ActivateCoroutine and crabling damage in
    /// SpawnCrablingsInternal.
    /// </summary>
    public const float ENHANCED_MULTIPLIER = 10.0f;

    /// <summary>
    /// Copied into currentInstanceTalent in ActivateInternal. CalculateActualDuration and
    /// GetTalentAnalyticsName still read this field directly, so a change takes effect there at
    /// once.
    /// </summary>
    public Talent selectedTalent;

    #region Variables

    /// <summary>
    /// First level damage multiplier constant base.
    /// </summary>
    public int damageMultiplierBase;

    /// <summary>
    /// Damage multiplier increase done for each level.
    /// </summary>
    public int damageMultiplierIncreasePerLevel;

    /// <summary>
    /// Primary crab transform that moves towards the monster to damage it.
    /// </summary>
    public Transform crabTransform;

    /// <summary>
    /// Primary crab's pair of claws transform to play opens and closed animation.
    /// </summary>
    public Transform crabClawTransform;

    /// <summary>
    /// The total count of crablings spawned by crab mother talent.
    /// </summary>
    public int talentMotherCrablingCount;

    /// <summary>
    /// The crab animation speed increase teammate talent.
    /// </summary>
    public float talentCommanderSpeedIncrease;

    /// <summary>
    /// The damage increase increase for all creatures teammate talent.
    /// </summary>
    public float talentCommanderDamageIncrease;

    /// <summary>
    /// The crab bubble shield chance on the enter of animation teammate talent.
    /// </summary>
    public float talentGuardianDodgeIncrease;

    /// <summary>
    /// The crab enter of animation damage multiplier on monster one shot teammate talent.
    /// </summary>
    public int talentGuardianDamageMultiplier;

    public AnimationCurve curve;

    #endregion

    #region Private Variables

    /// <summary>
    /// Current instance on the talent.
    /// </summary>
    private Talent currentInstanceTalent;

    /// <summary>
    /// The talent stat to alter the crab animation speed.
    /// </summary>
    private Stat talentCommanderSpeedBuff;

    /// <summary>
    /// The talent stat to increase all creature skill damage.
    /// </summary>
    private Stat talentCommanderDamageBuff;

    /// <summary>
    /// The talent stat to guarantee auto bubble shield.
    /// </summary>
    private Stat talentGuardianShieldBuff;

    /// <summary>
    /// The talent stat to initiate bubble shield for all creatures.
    /// </summary>
    private Stat talentGuardianShieldBuff2;

    private Stat activatedCount;

    /// <summary>
    /// The remaining count of dive to make.
    /// </summary>
    private int remainingCrabCount;

    /// <summary>
    /// Filled on first access through CrabChildPool.
    /// </summary>
    private ObjectPool _crabChildPool;        

    #endregion

    /// <summary>
    /// Reports the talent captured at the last activation. Before any activation it is None, the
    /// enum's zero value.
    /// </summary>
    public NukePowerUp.Talent CurrentTalent
    {
        get
        {
            return currentInstanceTalent;
        }
    }

    private ObjectPool CrabChildPool
    {
        get
        {
            if (_crabChildPool == null)
            {
                // Looked up by pool name once and cached. If the lookup yields null, the next
                // access tries again.
                _crabChildPool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("NukePowerUp_Child");                
            }

            return _crabChildPool;
        }
    }

    #region Global Functions

    protected override bool Init()
    {
        if (!base.Init())
        {
            return false;
        }

        // All four talent Stat objects are built once here and reused. Deactivate removes the same
        // instances that ActivateInternal added.
        talentCommanderSpeedBuff = new Stat();
        talentCommanderSpeedBuff.type = Stat.Type.AllCreatureSkillSpeedIncrease;
        // Fractions become whole percentages, e.g. a speed increase of 0.25 becomes an amount of
        // 25.
        talentCommanderSpeedBuff.amount = Mathf.RoundToInt(talentCommanderSpeedIncrease * 100);

        talentCommanderDamageBuff = new Stat();
        talentCommanderDamageBuff.type = Stat.Type.AllCreatureSkillDamageIncrease;
        talentCommanderDamageBuff.amount = Mathf.RoundToInt(talentCommanderDamageIncrease * 100);

        talentGuardianShieldBuff = new Stat();
        talentGuardianShieldBuff.type = Stat.Type.BubbleShieldOn;
        // An amount of 1 serves as an on flag for the shield stats.
        talentGuardianShieldBuff.amount = 1;

        talentGuardianShieldBuff2 = new Stat();
        talentGuardianShieldBuff2.type = Stat.Type.AutoBubbleShieldOn;
        talentGuardianShieldBuff2.amount = 1;

        // Added in ActivateInternal and removed in Deactivate, one add and one remove per
        // activation.
        activatedCount = new Stat(Stat.Type.ActivatedSkillCount, 1);

        return true;
    }

    /// <summary>
    /// Activate Nuke Power-up
    /// </summary>
    public override void Activate()
    {
        // Increment the remaining counts for the animation to play.
        remainingCrabCount += 1 + MonoSingleton<GlobalStatSystem>.Instance.SkillNukeEnhance;
        // Queuing before the base call means a press while ActivateCoroutine is still looping adds
        // dives that the running loop picks up. Example: with SkillNukeEnhance 2, each press
        // queues 3 dives.
        base.Activate();
    }

    public override void ActivateSpecial()
    {
        // Increment the remaining counts for the animation to play.
        remainingCrabCount += 1 + MonoSingleton<GlobalStatSystem>.Instance.SkillNukeEnhance;
        base.ActivateSpecial();
    }

    public override void StackableActivate()
    {
        // Increment the remaining counts for the animation to play.
        remainingCrabCount += 1 + MonoSingleton<GlobalStatSystem>.Instance.SkillNukeEnhance;
        base.StackableActivate();
    }

    protected override void ActivateInternal()
    {
        base.ActivateInternal();

        // Get instance talent
        currentInstanceTalent = selectedTalent;

        // Apply global stat
        if (currentInstanceTalent == Talent.Guardian)
        {
            // Two shield stats are added, and creatures already on the field also get their flag
            // set directly.
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(talentGuardianShieldBuff);
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(talentGuardianShieldBuff2);

            foreach (Creature creature in MonoSingleton<CreatureSpawnManager>.Instance.allActiveCreatures)
            {
                // Already shielded creatures are skipped, so no second shield effect is attached
                // to them.
                if (!creature.hasBubbleShield)
                {
                    creature.hasBubbleShield = true;
                    // The effect pool depends on creature type. Other types get the shield flag
                    // but no visual.
                    if(creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.PlayerCreature)
                    {
                        GameObject effectGo = MonoSingleton<ObjectPoolManager>.Instance.GetPool("GeneticSplit_BubbleShield").RequestObject();
                        creature.AttachEffect("GeneticSplit_BubbleShield", effectGo.GetComponent<AttachedEffect>());
                        effectGo.SetActive(true);
                    }
                    else if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.AutoCreature)
                    {
                        GameObject effectGo = MonoSingleton<ObjectPoolManager>.Instance.GetPool("GeneticSplit_BubbleShield_Queen").RequestObject();
                        creature.AttachEffect("GeneticSplit_BubbleShield", effectGo.GetComponent<AttachedEffect>());
                        effectGo.SetActive(true);
                    }
                }
            }
        }
        else if (currentInstanceTalent == Talent.Commander)
        {
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(talentCommanderSpeedBuff);
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(talentCommanderDamageBuff);

            foreach (Creature creature in MonoSingleton<CreatureSpawnManager>.Instance.allActiveCreatures)
            {
                if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.PlayerCreature)
                {
                    GameObject effectGo = MonoSingleton<ObjectPoolManager>.Instance.GetPool("ColossalCrab_CommanderAura").RequestObject();
                    // The aura is attached under the key "ColossalCrab_CommanderAura" for both
                    // creature types, so Deactivate can remove either with one RemoveEffect call.
                    creature.AttachEffect("ColossalCrab_CommanderAura", effectGo.GetComponent<AttachedEffect>(), true);
                    effectGo.SetActive(true);
                }
                else if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.AutoCreature)
                {
                    GameObject effectGo = MonoSingleton<ObjectPoolManager>.Instance.GetPool("ColossalCrab_CommanderAura_Queen").RequestObject();
                    creature.AttachEffect("ColossalCrab_CommanderAura", effectGo.GetComponent<AttachedEffect>(), true);
                    effectGo.SetActive(true);
                }
            }
        }

        MonoSingleton<GlobalStatSystem>.Instance.AddStat(activatedCount);

        // Each call starts its own coroutine. Every running coroutine drains the same
        // remainingCrabCount.
        StartCoroutine(ActivateCoroutine());
    }

    public override void Deactivate()
    {
        base.Deactivate();
        
        // Remove global stat
        if (currentInstanceTalent == Talent.Guardian)
        {
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(talentGuardianShieldBuff);
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(talentGuardianShieldBuff2);
        }
        else if (currentInstanceTalent == Talent.Commander)
        {
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(talentCommanderSpeedBuff);
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(talentCommanderDamageBuff);

            foreach (Creature creature in MonoSingleton<CreatureSpawnManager>.Instance.allActiveCreatures)
            {
                // Only creatures active at deactivation lose the aura.
                creature.RemoveEffect("ColossalCrab_CommanderAura");
            }
        }

        MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(activatedCount);
    }

    public override void Upgrade(int level)
    {
        base.Upgrade(level);

        // Same formula as ActivateCoroutine, so the crab holds damage for the new level. Example:
        // base 5, +1 per level, level 3 gives 7; Guardian adds its talent multiplier; any nuke
        // enhance multiplies the result by 10.
        int multiplier = GetDamageMultiplier();

        if (currentInstanceTalent == Talent.Guardian)
        {
            multiplier += talentGuardianDamageMultiplier;
        }

        // AverageDamage is read at upgrade time. ActivateCoroutine reads it again before each
        // dive.
        BigNumber damage = PlayerCreatureSystem.Instance.AverageDamage * multiplier;

        if(MonoSingleton<GlobalStatSystem>.Instance.SkillNukeEnhance > 0)
        {
            damage = damage * ENHANCED_MULTIPLIER;
        }

        crabTransform.GetComponent<SpecialCreature>().damage = damage;
    }

    public override float CalculateActualDuration()
    {
        // SkillNukeEnhance counts as a percent. Example: enhance 2 plus a duration multiplier of
        // 0.1 gives a factor of 1.12.
        float durationEnhance = (MonoSingleton<GlobalStatSystem>.Instance.SkillNukeEnhance / 100f) +
            FormulaCalculations.GetSkillDurationMultiplier();

        switch (selectedTalent)
        {
            // The Mother timing matches ActivateCoroutine: a 1s rise, 0.75s of crabling spawns and
            // a 2s exit make 3.75s.
            case Talent.Mother:
                {
                    // HACK : Hardcode to cater the 0.25 per crabling for the duration sync between main and crablings animation.
                    return 3.75f * (1.0f + durationEnhance);
                }
            default:
                {
                    return defaultDuration * (1.0f + durationEnhance);
                }
        }
    }

    public override float CalculateActualCooldown()
    {
        // The reduction is a percent, e.g. SkillNukeCooldownReduce 20 scales the base cooldown by
        // 0.8.
        return base.CalculateActualCooldown() * (1.0f - (MonoSingleton<GlobalStatSystem>.Instance.SkillNukeCooldownReduce / 100f));
    }

    #endregion 

    #region Protected Functions
    /// <summary>
    /// Gets the damage multiplier based on this instance's level.
    /// </summary>
    /// <returns>The damage multiplier.</returns>
    protected int GetDamageMultiplier()
    {
        // Levels 0 and 1 both give the base. Each higher level adds one increment.
        return damageMultiplierBase + (Mathf.Max(0, level - 1) * damageMultiplierIncreasePerLevel);
    }    

    /// <summary>
    /// Gets the description dynamic value string.
    /// </summary>
    /// <returns>The description dynamic value string.</returns>
    public override string GetDescriptionDynamicValueString()
    {
        // Shown as the raw integer multiplier, unlike percent-based skills.
        return GetDamageMultiplier().ToString();
    }

    /// <summary>
    /// Gets the description next level difference value string.
    /// </summary>
    /// <returns>The description next level difference value string.</returns>
    public override string GetNextLevelDifferenceValueString()
    {
        return damageMultiplierIncreasePerLevel.ToString();
    }

    #endregion

    #region Talents

    protected override void SetTalent(int talent)
    {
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
            case Talent.Mother:
                return "ColossalCrab:CrabMother";
            case Talent.Commander:
                return "ColossalCrab:CrabCommander";
            case Talent.Guardian:
                return "ColossalCrab:CrabGuardian";
        }

        return base.GetTalentAnalyticsName();
    }   
    #endregion

    #region Coroutines
    private IEnumerator ActivateCoroutine()
    {
        // Reason for remaining crab count is to check if the remaining crab count is not 0 because
        // the powerup may be activated while the player is tapping this power up button 10 times.
        while (remainingCrabCount > 0)
        {
            // Waiting one frame first lets presses in the same frame queue their dives before the
            // first one starts.
            yield return null;

            // Decremented before the dive, so dives queued during this dive's tweens give further
            // loop passes.
            remainingCrabCount--;

            MonoSingleton<CreatureSpawnManager>.Instance.PlayKingMountMoveBehind();

            // Reset each pass because the movement tweens are relative and would otherwise start
            // from the previous dive's end point.
            crabTransform.localPosition = new Vector3(0, 0, 0);
            crabTransform.gameObject.SetActive(true);

            int totalDamageMultiplier = GetDamageMultiplier();

            if (currentInstanceTalent == Talent.Guardian)
            {
                totalDamageMultiplier += talentGuardianDamageMultiplier;
            }

            BigNumber damage = PlayerCreatureSystem.Instance.AverageDamage * totalDamageMultiplier;

            if (MonoSingleton<GlobalStatSystem>.Instance.SkillNukeEnhance > 0)
            {
                damage = damage * ENHANCED_MULTIPLIER;
            }

            // Damage must be assigned before Init so the creature starts the dive with the current
            // value.
            crabTransform.GetComponent<SpecialCreature>().damage = damage;
            crabTransform.GetComponent<SpecialCreature>().Init();          

            if (currentInstanceTalent == Talent.Commander)
            {
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLOSSAL_CRAB_COMMANDER);
            }
            else if (currentInstanceTalent == Talent.Guardian)
            {
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLOSSAL_CRAB_GUARDIAN);
            }
            else
            {
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLOSSAL_CRAB_ACTIVATE);
            }

            if (currentInstanceTalent == Talent.Mother)
            {
                crabTransform.GetComponent<tk2dSpriteAnimator>().Play("colossal_crab_mother_move");
                crabClawTransform.GetComponent<tk2dSpriteAnimator>().Play("colossal_crab_mother_claw_closed");
                // Rises 700 units over 1s, then stops to spawn crablings.
                yield return crabTransform.DOLocalMoveY(700.0f, 1.0f).SetRelative().SetEase(Ease.OutSine).WaitForCompletion();

                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLOSSAL_CRAB_CHILD_SPAWN);

                crabTransform.GetComponent<tk2dSpriteAnimator>().Play("colossal_crab_mother_idle");
                crabClawTransform.GetComponent<tk2dSpriteAnimator>().Play("colossal_crab_mother_claw_open");
                // Blocks this dive until the 0.75s spawn window ends.
                yield return StartCoroutine(SpawnCrablingsCoroutine(0.75f));

                crabTransform.GetComponent<tk2dSpriteAnimator>().Play("colossal_crab_mother_move");
                yield return crabTransform.DOLocalMoveY(1800.0f, 2.0f).SetRelative().SetEase(Ease.InQuart).WaitForCompletion();
            }
            else
            {
                // Without Mother the crab climbs 2400 units over 2s in one tween.
                yield return crabTransform.DOLocalMoveY(2400.0f, 2.0f).SetRelative().SetEase(Ease.InCubic).WaitForCompletion();
            }
        }

        // Reached only once the counter is zero: the king mount returns and the crab is hidden.
        MonoSingleton<CreatureSpawnManager>.Instance.PlayKingMountMoveCenter();

        crabTransform.gameObject.SetActive(false);
    }

    private IEnumerator SpawnCrablingsCoroutine(float duration)
    {
        int numberOfCrablings = talentMotherCrablingCount;
        var t = 0.0f;
        var nextInterval = 0.0f;
        int count = 0;
           
        // Spawn times are derived from elapsed time. Example: 5 crablings over 0.75s are due at 0,
        // 0.15, 0.30, 0.45 and 0.60.
        while (t < duration)
        {
            // Paused frames still yield but add no time, so spawning stops while paused.
            if (!isPaused)
            {                               
                // A loop rather than an if, so a long frame spawns every crabling that has come
                // due. With a crabling count of zero the interval becomes infinite after the first
                // spawn at t=0, so only one is spawned.
                while (t >= nextInterval)
                {
                    SpawnCrablingsInternal();

                    count++;
                    nextInterval += (float)duration / numberOfCrablings;
                }

                t += Time.deltaTime;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    private void SpawnCrablingsInternal()
    {
        // Spawn point is 150 units from a spot 50 below the crab, in a random direction up to 135°
        // either side of up. The path ends near y=2350, 150 to 300 units off, tilted toward the
        // side the crabling launched on.
        const float spawnRadius = 150f;
        const float midRadius = 350.0f;
        const float returnRadius = 150.0f;
        var duration = UnityEngine.Random.Range(2.4f, 3.0f);

        var crabling = CrabChildPool.RequestObject();
        var crablingTransform = crabling.transform;

        var launchAngle = Quaternion.Euler(0.0f, 0.0f, UnityEngine.Random.Range(-135f, 135f));
        var initialTarget = this.crabTransform.localPosition + new Vector3(0.0f, -50.0f, 0.0f) + (launchAngle * Vector3.up * spawnRadius);
        var finalTarget = new Vector3(0, 2350.0f, 0) + (Quaternion.Euler(0.0f, 0.0f, 180 + (Mathf.Sign(initialTarget.x) * UnityEngine.Random.Range(0f, 45f))) * Vector3.up * UnityEngine.Random.Range(returnRadius, returnRadius + 150.0f));
        var yDelta = finalTarget.y - this.crabTransform.localPosition.y;
        // Pushes the mid path sideways in proportion to the launch offset and the climb height.
        // Example: x=100 with a 1500-unit climb gives x=300.
        var control1 = new Vector3(initialTarget.x * 3.0f * (yDelta / 1500.0f), (finalTarget.y + this.crabTransform.localPosition.y) / 2f, 0.0f);
        var control2 = this.crabTransform.localPosition + (launchAngle * Vector3.up * midRadius);
        var path = new Vector3[] { initialTarget, control2, control1, finalTarget };

        crablingTransform.localPosition = initialTarget;
        crabling.SetActive(true);

        // Crabling damage is a fixed twice the average damage, ×10 when enhanced. It does not
        // depend on skill level or talent multipliers.
        BigNumber damage = PlayerCreatureSystem.Instance.AverageDamage * 2;

        if (MonoSingleton<GlobalStatSystem>.Instance.SkillNukeEnhance > 0)
        {
            damage = damage * ENHANCED_MULTIPLIER;
        }

        crabling.GetComponent<SpecialCreature>().damage = damage;

        crablingTransform.DOLocalPath(path, duration, PathType.CatmullRom, PathMode.Full3D, 10, Color.green)
            .SetEase(Ease.InCubic)
            .SetLookAt(0.01f, Vector3.right, Vector3.forward)
            .OnComplete(() =>
            {
                // The crabling is hidden when its 2.4 to 3.0 second path finishes.
                crablingTransform.gameObject.SetActive(false);
            });
    }

    #endregion
}
