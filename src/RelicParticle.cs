/*
 * Holds the explosion particle, an integer amount and an attached effect for a pooled relic
 * particle.
 */
using UnityEngine;

public class RelicParticle : MonoBehaviour
{
    public ExplosionParticle explosionParticle;
    public int amount;
    public AttachedEffect attachedEffect;
}
