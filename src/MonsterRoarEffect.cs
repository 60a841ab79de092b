using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A monster's roar: a wave growing from the effect's position to maxRadius over duration. Each
/// creature the wave reaches is hit once (HitCreature: the base roar kills it). The wave's trigger
/// collider, tagged "MonsterRoar", grows with it so ice obstacles break as it passes. The trigger
/// event is raised as the wave starts and the completion event when it has spread.
/// </summary>
public class MonsterRoarEffect : VisualEffect
{
    public const string ROAR_TAG = "MonsterRoar";

    public float maxRadius = 1500f;
    public float duration = 0.6f;

    private CircleCollider2D roarCollider;
    private readonly HashSet<Creature> hitCreatures = new HashSet<Creature>();
    private float currentRadius;
    private bool isSpreading;

    protected virtual void Awake()
    {
        gameObject.tag = ROAR_TAG;
        roarCollider = GetComponent<CircleCollider2D>();
    }

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);
        hitCreatures.Clear();
        SetRadius(0f);
        isSpreading = true;
        gameObject.SetActive(true);
        InvokeTriggerEvent();
        DOTween.To(() => currentRadius, SetRadius, maxRadius, duration).SetTarget(this).OnComplete(() =>
        {
            HitCreaturesInRadius();
            isSpreading = false;
            InvokeCompleteEvent();
            gameObject.SetActive(false);
        });
    }

    public override void StopEffect()
    {
        base.StopEffect();
        DOTween.Kill(this);
        isSpreading = false;
        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (isSpreading)
        {
            HitCreaturesInRadius();
        }
    }

    private void SetRadius(float radius)
    {
        currentRadius = radius;
        if (roarCollider != null)
        {
            roarCollider.radius = radius;
        }
    }

    private void HitCreaturesInRadius()
    {
        foreach (Collider2D hit in Physics2D.OverlapCircleAll(transform.position, currentRadius))
        {
            if (!hit.CompareTag("Creature"))
            {
                continue;
            }
            Creature creature = hit.GetComponent<Creature>();
            if (creature != null && hitCreatures.Add(creature))
            {
                HitCreature(creature);
            }
        }
    }

    protected virtual void HitCreature(Creature creature)
    {
        creature.Die();
    }
}
