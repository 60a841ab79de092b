using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's effects by name. Each effect is an object wired in the scene (effectObjects)
/// or registered at run time (AddSceneEffect); pooled entries hand out the next copy of their
/// object each play, the others reuse the one scene object. An effect with no object in this scene
/// has nothing to show, so PlayEffect raises its burst and completion handlers at once and returns
/// null, keeping the game's flow going.
/// </summary>
public class EffectsManager : MonoSingleton<EffectsManager>
{
    public enum Effects
    {
        Creature_Hit,

        Creature_Spawn_A,
        Creature_Spawn_B,
        Creature_Spawn_C,

        Offline_Gold,

        Creature_LevelUp,
        AutoCreature_LevelUp,
        Artifact_LevelUp2,
        GoldenLeech_Tap,
        GoldenLeech_Explode,
        Achievement_CollectStar,
        Achievement_CollectGem,
        SpecialPowerUp_AutoTap,

        AutoCreature_Spawn_A,
        AutoCreature_Spawn_B,
        AutoCreature_Spawn_C,

        Burrow,

        Evolve_A,
        Evolve_B,
        Evolve_C,

        TapperCrab,
        BuyEvmevanCrab,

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
    }

    /// <summary>One effect's object as wired in the scene.</summary>
    [Serializable]
    public class EffectObject
    {
        public Effects effect;
        public GameObject effectObject;
        /// <summary>Each play takes the next copy of effectObject (overlapping plays allowed).</summary>
        public bool pooled;
    }

    public List<EffectObject> effectObjects = new List<EffectObject>();

    private struct QueuedEffect
    {
        public VisualEffect effect;
        public Action onComplete;
        public Action onTrigger;
    }

    private readonly Dictionary<Effects, VisualEffect> sceneEffects = new Dictionary<Effects, VisualEffect>();
    private readonly List<QueuedEffect> queue = new List<QueuedEffect>();
    private bool isPlayingQueued;

    /// <summary>Registers (or replaces) the scene object played for effect.</summary>
    public void AddSceneEffect(Effects effect, VisualEffect visualEffect)
    {
        sceneEffects[effect] = visualEffect;
    }

    /// <summary>The scene object of effect (the wired one for a pooled entry), or null.</summary>
    public VisualEffect GetSceneEffect(Effects effect)
    {
        VisualEffect visualEffect;
        if (sceneEffects.TryGetValue(effect, out visualEffect) && visualEffect != null)
        {
            return visualEffect;
        }
        EffectObject entry = FindEntry(effect);
        return entry != null && entry.effectObject != null ? entry.effectObject.GetComponent<VisualEffect>() : null;
    }

    /// <summary>
    /// Places the effect's object (null arguments keep the current value; the parent keeps the
    /// world position) and plays it, or queues it behind other queued effects. onDestroy runs when
    /// the effect completes, onBurst at its trigger moment. Returns the effect played, or null.
    /// </summary>
    public VisualEffect PlayEffect(Effects effect, Vector3? position = null, Quaternion? rotation = null, Vector3? scale = null,
        Transform parent = null, bool queue = false, Action onDestroy = null, Action onBurst = null)
    {
        GameObject effectObject = GetEffectObject(effect);
        if (effectObject == null)
        {
            if (onBurst != null) { onBurst(); }
            if (onDestroy != null) { onDestroy(); }
            return null;
        }

        Transform effectTransform = effectObject.transform;
        if (position.HasValue) { effectTransform.position = position.Value; }
        if (rotation.HasValue) { effectTransform.rotation = rotation.Value; }
        if (scale.HasValue) { effectTransform.localScale = scale.Value; }
        if (parent != null) { effectTransform.SetParent(parent, true); }

        VisualEffect visualEffect = effectObject.GetComponent<VisualEffect>();
        if (visualEffect == null)
        {
            // A plain object (e.g. a particle burst) just plays; it reports nothing of its own.
            effectObject.SetActive(true);
            if (onBurst != null) { onBurst(); }
            if (onDestroy != null) { onDestroy(); }
            return null;
        }

        if (queue)
        {
            this.queue.Add(new QueuedEffect { effect = visualEffect, onComplete = onDestroy, onTrigger = onBurst });
        }
        else
        {
            visualEffect.PlayEffect(onDestroy, onBurst);
        }
        return visualEffect;
    }

    public void StopEffect(Effects effect)
    {
        VisualEffect visualEffect;
        if (sceneEffects.TryGetValue(effect, out visualEffect) && visualEffect != null)
        {
            visualEffect.StopEffect();
            return;
        }
        EffectObject entry = FindEntry(effect);
        if (entry == null || entry.effectObject == null)
        {
            return;
        }
        if (entry.pooled)
        {
            // Every running copy of a pooled effect is stopped.
            foreach (Transform copy in CopiesOf(entry.effectObject))
            {
                StopObject(copy.gameObject);
            }
        }
        else
        {
            StopObject(entry.effectObject);
        }
    }

    private void Update()
    {
        if (!isPlayingQueued && queue.Count > 0)
        {
            isPlayingQueued = true;
            QueuedEffect head = queue[0];
            head.effect.OnComplete += QueuedEffectCompletedHandler;
            head.effect.PlayEffect(head.onComplete, head.onTrigger);
        }
    }

    private void QueuedEffectCompletedHandler()
    {
        queue[0].effect.OnComplete -= QueuedEffectCompletedHandler;
        queue.RemoveAt(0);
        isPlayingQueued = false;
    }

    private GameObject GetEffectObject(Effects effect)
    {
        VisualEffect visualEffect;
        if (sceneEffects.TryGetValue(effect, out visualEffect) && visualEffect != null)
        {
            return visualEffect.gameObject;
        }
        EffectObject entry = FindEntry(effect);
        if (entry == null || entry.effectObject == null)
        {
            return null;
        }
        return entry.pooled ? CFX_SpawnSystem.GetNextObject(entry.effectObject) : entry.effectObject;
    }

    private EffectObject FindEntry(Effects effect)
    {
        for (int i = 0; i < effectObjects.Count; i++)
        {
            if (effectObjects[i] != null && effectObjects[i].effect == effect)
            {
                return effectObjects[i];
            }
        }
        return null;
    }

    private static IEnumerable<Transform> CopiesOf(GameObject source)
    {
        // The spawn system's copies are named after their source.
        foreach (Transform copy in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            if (copy.gameObject != source && copy.name.StartsWith(source.name, StringComparison.Ordinal) && copy.gameObject.activeSelf)
            {
                yield return copy;
            }
        }
    }

    private static void StopObject(GameObject effectObject)
    {
        VisualEffect visualEffect = effectObject.GetComponent<VisualEffect>();
        if (visualEffect != null)
        {
            visualEffect.StopEffect();
        }
        else if (effectObject.GetComponent<ParticleSystem>() != null)
        {
            effectObject.GetComponent<ParticleSystem>().Stop();
        }
    }
}
