using System;
using UnityEngine;

/// <summary>
/// Pooled particle thrown out by SetExplosion. Its speed decays by drag; once slow (or after
/// homingDelay) it homes to the target set by SetTarget and raises OnTargetReached on arrival,
/// then deactivates (back to its pool). With no target it falls under SetGravity, rests on the
/// SetPositionLimitY floor and deactivates after lifeTime.
/// </summary>
public class ExplosionParticle : MonoBehaviour
{
    public event Action<ExplosionParticle> OnTargetReached;

    public float drag = 4f;
    public float homingDelay = 0.4f;
    public float homingSpeed = 2500f;
    public float homingAcceleration = 6000f;
    public float reachDistance = 20f;
    public float lifeTime = 2f;

    private Transform target;
    private Vector3 velocity;
    private float gravity;
    private float positionLimitY = float.NegativeInfinity;
    private float elapsed;
    private float currentHomingSpeed;

    public void SetTarget(Transform target)
    {
        this.target = target;
    }

    public void SetExplosion(Vector3 direction, float force)
    {
        velocity = direction.normalized * force;
    }

    public void SetGravity(float gravity)
    {
        this.gravity = gravity;
    }

    public void SetPositionLimitY(float limitY)
    {
        positionLimitY = limitY;
    }

    private void OnEnable()
    {
        elapsed = 0f;
        currentHomingSpeed = 0f;
    }

    private void OnDisable()
    {
        // A pooled particle starts its next use clean; subscribers unsubscribe themselves.
        target = null;
        gravity = 0f;
        positionLimitY = float.NegativeInfinity;
    }

    private void Update()
    {
        float dt = Time.deltaTime;
        elapsed += dt;
        Vector3 position = transform.position;

        if (target != null && (elapsed >= homingDelay || velocity.magnitude < homingSpeed * 0.1f))
        {
            // Home in: the explosion speed fades while the pull toward the target builds up.
            velocity *= Mathf.Max(0f, 1f - drag * 2f * dt);
            currentHomingSpeed = Mathf.Min(homingSpeed, currentHomingSpeed + homingAcceleration * dt);
            Vector3 toTarget = target.position - position;
            toTarget.z = 0f;
            float step = currentHomingSpeed * dt;
            if (toTarget.magnitude <= Mathf.Max(reachDistance, step))
            {
                transform.position = new Vector3(target.position.x, target.position.y, position.z);
                ReachTarget();
                return;
            }
            position += toTarget.normalized * step + velocity * dt;
        }
        else
        {
            velocity *= Mathf.Max(0f, 1f - drag * dt);
            velocity.y -= gravity * dt;
            position += velocity * dt;
            if (position.y < positionLimitY)
            {
                position.y = positionLimitY;
                velocity = Vector3.zero;
            }
            if (target == null && elapsed >= lifeTime)
            {
                transform.position = position;
                gameObject.SetActive(false);
                return;
            }
        }
        transform.position = position;
    }

    private void ReachTarget()
    {
        velocity = Vector3.zero;
        if (OnTargetReached != null)
        {
            OnTargetReached(this);
        }
        // A handler may already have deactivated it.
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }
}
