using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene effects: objects registered at run time (AddSceneEffect, e.g. by a pop-up that holds
/// its own effect, or by the scene for the effects without a field), which PlayEffect and
/// StopEffect use in place of the wired ones; and the PlayEffect form with named handlers.
/// </summary>
public partial class EffectsManager
{
    private readonly Dictionary<Effects, VisualEffect> sceneEffects = new Dictionary<Effects, VisualEffect>();

    /// <summary>Registers (or replaces) the scene object played for effect.</summary>
    public void AddSceneEffect(Effects effect, VisualEffect visualEffect)
    {
        sceneEffects[effect] = visualEffect;
    }

    /// <summary>The effect's scene object (the registered one, else the wired one: for a pooled effect its next copy), or null.</summary>
    public VisualEffect GetSceneEffect(Effects effect)
    {
        GameObject effectsObject = GetEffectsObject(effect);
        return effectsObject != null ? effectsObject.GetComponent<VisualEffect>() : null;
    }

    /// <summary>Plays the effect where it stands; onDestroy runs when it completes, onBurst at its trigger.</summary>
    public VisualEffect PlayEffect(Effects effect, Action onDestroy, Action onBurst)
    {
        GameObject effectsObject = PlayEffect(effect, null, null, null, null, false, onDestroy, onBurst);
        return effectsObject != null ? effectsObject.GetComponent<VisualEffect>() : null;
    }

    private GameObject SceneEffectObject(Effects effect)
    {
        VisualEffect visualEffect;
        return sceneEffects.TryGetValue(effect, out visualEffect) && visualEffect != null ? visualEffect.gameObject : null;
    }
}
