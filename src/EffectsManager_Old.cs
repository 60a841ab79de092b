/*
 * Maps each Effects value to a GameObject and plays it, either at once or through a one-at-a-time
 * queue. GetEffectsObject resolves the object: first an object registered through
 * SceneEffectObject, else a switch that either takes an object from CFX_SpawnSystem for a prefab
 * field or uses a field's object directly. PlayEffect applies the optional position, rotation,
 * scale and parent, then starts the object's VisualEffect, activates it, or adds it to the queue.
 * Update and QueuedEffectCompletedHandler share isPlayingEffect and visualEffectsQueue so that
 * queued effects run strictly in the order they were added.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public partial class EffectsManager : MonoSingleton<EffectsManager>
{

    /// <summary>
    /// Values not handled in GetEffectsObject's switch, such as SkillTree_LearnSmall or
    /// Compensation, resolve to null unless SceneEffectObject returns an object for them, so
    /// PlayEffect and StopEffect do nothing for them.
    /// </summary>
    public enum Effects
    {
        SmokeScreen_Basic,
        SmokeScreen_Poison,
        SmokeScreen_Slow,
        SmokeScreen_CriticalDamage,

        Creature_Hit,
        Creature_Death,
        Monster_Death_Explosion,

        Fairy_Activate,
        Prestige,

        Creature_Spawn_A,
        Creature_Spawn_B,
        Creature_Spawn_C,

        Offline_Gold,

        Creature_LevelUp,
        AutoCreature_LevelUp,
        Creature_LearnSkill,
        Artifact_LevelUp,
        Artifact_LevelUp2,
        GoldenLeech_Tap,
        GoldenLeech_Explode,
        Achievement_CollectStar,
        Achievement_CollectGem,
        SpecialPowerUp_AutoTap,
        Monster_Roar,

        AutoCreature_Spawn_A,
        AutoCreature_Spawn_B,
        AutoCreature_Spawn_C,

        Burrow,

        QueenUnlock_A,
        QueenUnlock_B,
        QueenUnlock_C,

        Evolve_A,
        Evolve_B,
        Evolve_C,

        Creature_BloodStain,
        AutoCreature_BloodStain,
        ArtifactSet_Complete,
        
        QueenUnlockMini_A,
        QueenUnlockMini_B,
        QueenUnlockMini_C,

        SkillTree_LearnSmall,
        SkillTree_LearnMedium,
        SkillTree_LearnBig,
        SkillTree_LearnUpgrade,

        FreezeObstacle_Break,
        DamageBoostStart,
        DamageBoostStartBolt,
        AbyssRushEffect,
        Compensation,
        PearlCrab,
        GemBox,
        EasterRabbitEffect,
        EasterEventReward,
        BabyCrabUnlocked,

        IdolQuestObtain_GoldenRay,
        IdolQuestObtain_BurrowerCrab,
        IdolQuestObtain_MiniCrab,
        IdolQuestComplete_GoldenRay,
        IdolQuestComplete_BurrowerCrab,
        IdolQuestComplete_MiniCrab,

        TapperCrab,
        BuyEvmevanCrab
    }

    /// <summary>
    /// Each field is read in exactly one case of GetEffectsObject, either passed to
    /// CFX_SpawnSystem.GetNextObject or returned as it is.
    /// </summary>
    [Header("Effects Objects")]
    public GameObject creatureHitEffect;
    public GameObject creatureDeathEffect;
    public GameObject prestigeEffect;
    public GameObject creatureSpawnEffectA;
    public GameObject creatureSpawnEffectB;
    public GameObject creatureSpawnEffectC;
    public GameObject monsterDeathEffect;
    public GameObject fairyActivateEffect;
    public GameObject smokeScreenBasicEffect;
    public GameObject smokeScreenPoisonEffect;
    public GameObject smokeScreenSlowEffect;
    public GameObject smokeScreenCriticalDamageEffect;
    public GameObject offlineGoldEffect;
    public GameObject creatureLevelUpEffect;
    public GameObject autoCreatureLevelUpEffect;
    public GameObject learnSkillEffect;
    public GameObject artifactLevelUpEffect;
    public GameObject artifactLevelUpEffect2;
    public GameObject goldenLeechTapEffect;
    public GameObject goldenLeechExplodeEffect;
    public GameObject achievementCollectStarEffect;
    public GameObject achievementCollectGemEffect;
    public GameObject specialPowerUpAutoTapEffect;
    public GameObject monsterRoarEffect;

    public GameObject autoCreatureSpawnEffectA;
    public GameObject autoCreatureSpawnEffectB;
    public GameObject autoCreatureSpawnEffectC;

    public GameObject burrowEffect;

    public GameObject queenUnlockEffectA;
    public GameObject queenUnlockEffectB;
    public GameObject queenUnlockEffectC;

    public GameObject evolveEffectA;
    public GameObject evolveEffectB;
    public GameObject evolveEffectC;

    public GameObject creatureBloodStainEffect;
    public GameObject autoCreatureBloodStainEffect;

    public GameObject artifactSetCompleteEffect;
    
    public GameObject tapperCrabEffect;
    public GameObject evmevanCrabBuyEffect;
    

    /// <summary>
    /// Holds what Update needs to start a deferred effect later: the component to play and the two
    /// callbacks PlayEffect received.
    /// </summary>
    struct QueuedEffect
    {
        public VisualEffect effect;
        public Action onCompleteHandler;
        public Action onTriggerHandler;
    }

    /// <summary>
    /// True from the frame Update starts the head of the queue until QueuedEffectCompletedHandler
    /// runs, which keeps a second queued effect from starting alongside it.
    /// </summary>
    bool isPlayingEffect;

    /// <summary>
    /// First-in, first-out: index 0 is the effect playing or about to play, and it leaves the list
    /// only when its OnComplete fires.
    /// </summary>
    List<QueuedEffect> visualEffectsQueue = new List<QueuedEffect>();

    /// <summary>
    /// Starts at most one queued effect per frame and only when none is playing. With A and B
    /// queued, A starts, B waits until A's OnComplete removes A, and B then starts on a later
    /// Update.
    /// </summary>
    void Update()
    {
        if (!isPlayingEffect && visualEffectsQueue.Count > 0)
        {
            isPlayingEffect = true;
            // The handler is attached before PlayEffect so a completion raised during that call
            // still removes this entry and clears the flag.
            visualEffectsQueue[0].effect.OnComplete += QueuedEffectCompletedHandler;
            visualEffectsQueue[0].effect.PlayEffect(visualEffectsQueue[0].onCompleteHandler, visualEffectsQueue[0].onTriggerHandler);
        }
    }

    /// <summary>
    /// Only adds the entry; playback begins on a later Update once nothing queued is playing.
    /// </summary>
    void AddEffectToQueue(QueuedEffect queuedEffect)
    {
        visualEffectsQueue.Add(queuedEffect);
    }

    /// <summary>
    /// Assumes the effect that completed is the head entry, which holds because only the head is
    /// ever subscribed.
    /// </summary>
    void QueuedEffectCompletedHandler()
    {
        // Unsubscribing keeps this handler from running again if the same VisualEffect object is
        // queued or played later, which would remove an unrelated head entry.
        visualEffectsQueue[0].effect.OnComplete -= QueuedEffectCompletedHandler;
        visualEffectsQueue.RemoveAt(0);
        isPlayingEffect = false;
    }

    /// <summary>
    /// Returns the resolved object, or null when the effect has no object, so callers can adjust it
    /// further. The position, rotation and scale overrides are applied whether the effect plays now
    /// or is queued.
    /// </summary>
    public GameObject PlayEffect(Effects effect, Vector3? position = null, Quaternion? rotation = null, Vector3? scale = null, Transform parent = null, bool queue = false, Action onCompleteHandler = null, Action onTriggerHandler = null)
    {
        GameObject effectsObject = GetEffectsObject(effect);
        if (effectsObject != null)
        {
            // Position and rotation are set in world space; scale is set locally.
            if (position.HasValue)
            {
                effectsObject.transform.position = position.Value;
            }

            if (rotation.HasValue)
            {
                effectsObject.transform.rotation = rotation.Value;
            }

            if (scale.HasValue)
            {
                effectsObject.transform.localScale = scale.Value;
            }

            if (parent != null)
            {
                // With worldPositionStays set to true, the world position, rotation and scale set
                // above are kept after reparenting.
                effectsObject.transform.SetParent(parent, true);
            }

            // An object with a VisualEffect is played through it with the callbacks; one without
            // is only activated, and the callbacks are not invoked.
            if (queue == false)
            {
                if (effectsObject.GetComponent<VisualEffect>() != null)
                {
                    effectsObject.GetComponent<VisualEffect>().PlayEffect(onCompleteHandler, onTriggerHandler);
                }
                else
                {
                    effectsObject.SetActive(true);
                }
            }
            else
            {
                // Only objects with a VisualEffect can be queued; an object without one is
                // returned unchanged, neither played nor activated.
                if (effectsObject.GetComponent<VisualEffect>() != null)
                {
                    QueuedEffect queuedEffect = new QueuedEffect();
                    queuedEffect.effect = effectsObject.GetComponent<VisualEffect>();
                    queuedEffect.onCompleteHandler = onCompleteHandler;
                    queuedEffect.onTriggerHandler = onTriggerHandler;
                    AddEffectToQueue(queuedEffect);
                }
            }
        }

        // The object is returned even when queued, so its transform reflects the overrides before
        // it starts playing.
        return effectsObject;
    }

    /// <summary>
    /// Resolves the object the same way PlayEffect does, then stops it through its VisualEffect, or
    /// else through a ParticleSystem; an object with neither is left as it is.
    /// </summary>
    public void StopEffect(Effects effect)
    {
        GameObject effectsObject = GetEffectsObject(effect);
        if (effectsObject != null)
        {
            if (effectsObject.GetComponent<VisualEffect>() != null)
            {
                effectsObject.GetComponent<VisualEffect>().StopEffect();
            }
            else if (effectsObject.GetComponent<ParticleSystem>() != null)
            {
                effectsObject.GetComponent<ParticleSystem>().Stop();
            }
        }
    }

    /// <summary>
    /// A registered scene object takes priority over every switch case below.
    /// </summary>
    GameObject GetEffectsObject(Effects effect)
    {
        // An effect registered with AddSceneEffect plays its registered object.
        GameObject sceneEffect = SceneEffectObject(effect);
        if (sceneEffect != null)
        {
            return sceneEffect;
        }
        // Stays null for any value without a case, which callers treat as nothing to play or stop.
        GameObject go = null;
		switch (effect)
		{
			case (Effects.Creature_Hit):
				// Cases that call GetNextObject work from a prefab field; cases that assign the
				// field directly, like Prestige below, always use that single object.
				go = CFX_SpawnSystem.GetNextObject (creatureHitEffect);
				break;
			case (Effects.Creature_Death):
				go = CFX_SpawnSystem.GetNextObject (creatureDeathEffect);
				break;
			case (Effects.Prestige):
				go = prestigeEffect;
				break;
			case (Effects.Creature_Spawn_A):
				go = CFX_SpawnSystem.GetNextObject (creatureSpawnEffectA);
				break;
			case (Effects.Creature_Spawn_B):
				go = CFX_SpawnSystem.GetNextObject (creatureSpawnEffectB);
				break;
			case (Effects.Creature_Spawn_C):
				go = CFX_SpawnSystem.GetNextObject (creatureSpawnEffectC);
				break;
			case (Effects.Monster_Death_Explosion):
				go = CFX_SpawnSystem.GetNextObject (monsterDeathEffect);
				break;
			case(Effects.Fairy_Activate):
				go = CFX_SpawnSystem.GetNextObject (fairyActivateEffect);
				break;
			case(Effects.SmokeScreen_Basic):
				go = smokeScreenBasicEffect;
				break;
			case(Effects.SmokeScreen_Poison):
				go = smokeScreenPoisonEffect;
				break;
			case(Effects.SmokeScreen_Slow):
				go = smokeScreenSlowEffect;
				break;
			case(Effects.SmokeScreen_CriticalDamage):
				go = smokeScreenCriticalDamageEffect;
				break;
			case(Effects.Offline_Gold):
				go = offlineGoldEffect;
				break;
			case (Effects.Creature_LevelUp):
				go = CFX_SpawnSystem.GetNextObject (creatureLevelUpEffect);
				break;
			case (Effects.AutoCreature_LevelUp):
				go = CFX_SpawnSystem.GetNextObject (autoCreatureLevelUpEffect);
				break;
			case (Effects.Creature_LearnSkill):
				go = CFX_SpawnSystem.GetNextObject (learnSkillEffect);
				break;
			case (Effects.Artifact_LevelUp):
				go = CFX_SpawnSystem.GetNextObject (artifactLevelUpEffect);
				break;
			case (Effects.Artifact_LevelUp2):
				go = CFX_SpawnSystem.GetNextObject (artifactLevelUpEffect2);
				break;
			case (Effects.GoldenLeech_Tap):
				go = CFX_SpawnSystem.GetNextObject (goldenLeechTapEffect);
				break;
			case (Effects.GoldenLeech_Explode):
				go = goldenLeechExplodeEffect;
				break;
			case (Effects.Achievement_CollectStar):
				go = CFX_SpawnSystem.GetNextObject (achievementCollectStarEffect);
				break;
			case (Effects.Achievement_CollectGem):
				go = achievementCollectGemEffect;
				break;
			case (Effects.SpecialPowerUp_AutoTap):
				go = CFX_SpawnSystem.GetNextObject (specialPowerUpAutoTapEffect);
				break;
			case(Effects.Monster_Roar):
				go = monsterRoarEffect;
				break;
			case (Effects.AutoCreature_Spawn_A):
				go = CFX_SpawnSystem.GetNextObject (autoCreatureSpawnEffectA);
				break;
			case (Effects.AutoCreature_Spawn_B):
				go = CFX_SpawnSystem.GetNextObject (autoCreatureSpawnEffectB);
				break;
			case (Effects.AutoCreature_Spawn_C):
				go = CFX_SpawnSystem.GetNextObject (autoCreatureSpawnEffectC);
				break;
			case (Effects.Burrow):
				go = CFX_SpawnSystem.GetNextObject (burrowEffect);
				break;
			case (Effects.QueenUnlock_A):
				go = CFX_SpawnSystem.GetNextObject (queenUnlockEffectA);
				break;
			case (Effects.QueenUnlock_B):
				go = CFX_SpawnSystem.GetNextObject (queenUnlockEffectB);
				break;
			case (Effects.QueenUnlock_C):
				go = CFX_SpawnSystem.GetNextObject (queenUnlockEffectC);
				break;
			case (Effects.Evolve_A):
				go = CFX_SpawnSystem.GetNextObject (evolveEffectA);
				break;
			case (Effects.Evolve_B):
				go = CFX_SpawnSystem.GetNextObject (evolveEffectB);
				break;
			case (Effects.Evolve_C):
				go = CFX_SpawnSystem.GetNextObject (evolveEffectC);
				break;
			case (Effects.Creature_BloodStain):
				go = CFX_SpawnSystem.GetNextObject (creatureBloodStainEffect);
				break;
			case (Effects.AutoCreature_BloodStain):
				go = CFX_SpawnSystem.GetNextObject (autoCreatureBloodStainEffect);
				break;
			case (Effects.ArtifactSet_Complete):
				go = artifactSetCompleteEffect;
				break;
            case (Effects.TapperCrab):
				go = tapperCrabEffect;
				break;
			case (Effects.BuyEvmevanCrab):
				go = evmevanCrabBuyEffect;
				break;
		}
	return go;
    }

	/// <summary>
	/// Calls StopEffect for every Effects value in declaration order; values that resolve to null
	/// are skipped there, and queued entries stay in visualEffectsQueue.
	/// </summary>
	public void StopAllEffects()
	{
		foreach (Effects effect in Enum.GetValues(typeof(Effects))) 
		{
			StopEffect(effect);
		}

	}
}
