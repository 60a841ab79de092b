using UnityEngine;

/// <summary>
/// Skill points returned by a skill tree reset (or a free grant) flying to the counter:
/// skillPointCount particles share skillPointAmount. The trigger event is raised when the last one
/// arrives, so the counter counts up only then.
/// </summary>
public class ResetSkillTreeEffect : ParticleBurstEffect
{
    public int skillPointAmount;
    public int skillPointCount = 10;

    private void Awake()
    {
        triggerOnArrival = true;
    }

    protected override int ParticleCount { get { return skillPointAmount > 0 ? Mathf.Min(skillPointCount, skillPointAmount) : 0; } }

    protected override string GetPoolName(int index)
    {
        return "SkillPointParticle";
    }
}
