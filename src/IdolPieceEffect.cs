/*
 * Moves a particle holder under a given parent and plays its listed particle systems, then hides
 * it and returns it to the parent it had at Awake. Stopping only ends emission on the listed
 * systems, so existing particles can finish.
 */
using UnityEngine;
using System.Collections.Generic;

public class IdolPieceEffect : MonoBehaviour
{
    public Transform particleEffectHolder;    
    public List<ParticleSystem> effectsParticleSystemList;
    
    private Transform parentTransform;

    public void PlayEffect(Transform parent)
    {
        SetActiveHolder(true);
        SetParent(parent);
        particleEffectHolder.localPosition = Vector3.zero;
        PlayAllParticleEffects();
    }

    public void StopEffect()
    {
        SetActiveHolder(false);
        SetParent(parentTransform);
        StopAllParticleEffects();
    }

    /// <summary>
    /// Unlike StopEffect, this leaves the holder visible and where it is, so particles already
    /// emitted keep playing out.
    /// </summary>
    public void StopAllEmission()
    {
        for (int i = 0; i < effectsParticleSystemList.Count; i++)
        {
            effectsParticleSystemList[i].Stop(false, ParticleSystemStopBehavior.StopEmitting);
        }
    }

    private void SetParent(Transform parent)
    {
        particleEffectHolder.SetParent(parent);
    }

    private void PlayAllParticleEffects()
    {
        for (int i = 0; i < effectsParticleSystemList.Count; i++)
        {
            effectsParticleSystemList[i].Play();
        }
    }

    private void StopAllParticleEffects()
    {
        for (int i = 0; i < effectsParticleSystemList.Count; i++)
        {
            effectsParticleSystemList[i].Stop(false, ParticleSystemStopBehavior.StopEmitting);
        }
    }

    public void SetActiveHolder(bool active)
    {
        particleEffectHolder.gameObject.SetActiveWithCheck(active);
    }

    private void Awake()
    {
        // Recorded before any PlayEffect reparents the holder, so that StopEffect can put it back.
        parentTransform = transform.parent;
        SetActiveHolder(false);
    }

}
