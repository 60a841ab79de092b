/*
 * Sends a burst of pooled particles outward from this object, each steered toward
 * particleDestination. The burst fires in OnEnable, and the object then switches itself off
 * straight away, so each activation by PlayEffect gives one burst. Completion is reported when the
 * first spawned particle reaches its target.
 */
using System;
using UnityEngine;

public class ParticleExplosionEffect : VisualEffect
{
    [SerializeField]
    private Transform thisTransform;

    private ObjectPool particlePool;

    public Transform particleDestination;

    public float explosionForce = 1000f;
    public float explosionForceVariance = 200f;
    public int particleAmount;

    public float startAngle;
    public float endAngle = 360f;

    public ObjectPool ParticlePool
    {
        get
        {
            return particlePool;
        }
        set
        {
            if (particlePool != value)
            {
                particlePool = value;
            }
        }
    }

    private void Awake()
    {
        thisTransform = transform;

        // Falls back to the shared pool named "JadeParticle" when no pool was assigned.
        if (particlePool == null)
        {
            particlePool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("JadeParticle");
        }
    }

    private void OnEnable()
    {
        DoExplosionEffect();

        gameObject.SetActive(false);
    }

    private void DoExplosionEffect()
    {
        InvokeTriggerEvent();

        for (int i = 0; i < particleAmount; i++)
        {
            int index = i;

            var particleObject = particlePool.RequestObject();
            
            var particle = particleObject.GetComponent<ExplosionParticle>();

            particle.transform.position = thisTransform.position;
            particle.SetTarget(particleDestination);

            // The angle is random between startAngle and endAngle and is applied about the z axis
            // to up, so 90 degrees gives (-1, 0, 0). With the defaults the force falls between 800
            // and 1200.
            Quaternion rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(startAngle, endAngle), Vector3.forward);
            Vector3 explodeDirection = rotation * Vector3.up;
            particle.SetExplosion(explodeDirection, explosionForce + UnityEngine.Random.Range(-explosionForceVariance, explosionForceVariance));

            particleObject.SetActive(true);

            // Only particle 0 is subscribed, so with particleAmount at zero no completion handler
            // is attached.
            if (index == 0)
            {
                particle.OnTargetReached += Particle_OnTargetReached;
            }
        }
    }

    private void Particle_OnTargetReached(ExplosionParticle particle)
    {
        // Unsubscribing stops a pooled particle that is reused later from calling back into this
        // effect.
        particle.OnTargetReached -= Particle_OnTargetReached;

        InvokeCompleteEvent();
    }

    public override void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        gameObject.SetActive(true);
    }
}
