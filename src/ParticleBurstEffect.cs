using System;
using UnityEngine;

/// <summary>
/// Base of the reward bursts (crystals, skill points, conches): enabling the object throws
/// ParticleCount pooled particles out between startAngle and endAngle (degrees from straight up),
/// which then fly to destination. The trigger event is raised at the burst (or when the last
/// particle arrives, with triggerOnArrival) and the completion event when the last one arrives.
/// The object disables itself right after the burst, so the next SetActive(true) bursts again.
/// </summary>
public abstract class ParticleBurstEffect : VisualEffect
{
    public Transform destination;
    public float explosionForce = 1000f;
    public float explosionForceVariance = 200f;
    public float startAngle;
    public float endAngle = 360f;
    public bool triggerOnArrival;

    private int particlesInFlight;

    protected abstract int ParticleCount { get; }

    protected abstract string GetPoolName(int index);

    /// <summary>Fills a particle's own data before it is launched.</summary>
    protected virtual void SetupParticle(GameObject particleObject, int index)
    {
    }

    /// <summary>Called as each particle reaches the destination.</summary>
    protected virtual void ParticleArrived(ExplosionParticle particle)
    {
    }

    private void OnEnable()
    {
        Burst();
        gameObject.SetActive(false);
    }

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);
        gameObject.SetActive(true);
    }

    private void Burst()
    {
        int count = Mathf.Max(0, ParticleCount);
        if (!triggerOnArrival)
        {
            InvokeTriggerEvent();
        }
        for (int i = 0; i < count; i++)
        {
            GameObject particleObject = MonoSingleton<ObjectPoolManager>.Instance.GetPool(GetPoolName(i)).RequestObject();
            if (particleObject == null)
            {
                continue;
            }
            SetupParticle(particleObject, i);
            ExplosionParticle particle = particleObject.GetComponent<ExplosionParticle>();
            particle.transform.position = transform.position;
            particle.SetTarget(destination);
            Quaternion rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(startAngle, endAngle), Vector3.forward);
            particle.SetExplosion(rotation * Vector3.up, explosionForce + UnityEngine.Random.Range(-explosionForceVariance, explosionForceVariance));
            if (destination != null)
            {
                particle.OnTargetReached += ParticleTargetReachedHandler;
                particlesInFlight++;
            }
            particleObject.SetActive(true);
        }
        // Nothing to wait for: no particles, or no destination for them to reach.
        if (particlesInFlight == 0)
        {
            Finish();
        }
    }

    private void ParticleTargetReachedHandler(ExplosionParticle particle)
    {
        // Pooled particles are reused, so the handler is removed before anything else.
        particle.OnTargetReached -= ParticleTargetReachedHandler;
        ParticleArrived(particle);
        particlesInFlight--;
        if (particlesInFlight == 0)
        {
            Finish();
        }
    }

    private void Finish()
    {
        if (triggerOnArrival)
        {
            InvokeTriggerEvent();
        }
        InvokeCompleteEvent();
    }
}
