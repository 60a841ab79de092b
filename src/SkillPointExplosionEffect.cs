using UnityEngine;

/// <summary>
/// Skill points (already granted) flying to the skill point counter: one particle per point, at
/// most maxParticleCount.
/// </summary>
public class SkillPointExplosionEffect : ParticleBurstEffect
{
    public int skillPointAmount;
    public int maxParticleCount = 20;

    protected override int ParticleCount { get { return Mathf.Min(skillPointAmount, maxParticleCount); } }

    protected override string GetPoolName(int index)
    {
        return "SkillPointParticle";
    }
}
