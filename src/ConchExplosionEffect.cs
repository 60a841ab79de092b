using UnityEngine;

/// <summary>
/// Conches (already granted) flying to the chest button, one particle per conch: legendary
/// conches use the event chest particles, the others the chest particles. A chest sound plays at
/// the burst.
/// </summary>
public class ConchExplosionEffect : ParticleBurstEffect
{
    public int conchAmount;
    public bool isLegendary;
    public int maxParticleCount = 20;

    protected override int ParticleCount { get { return Mathf.Min(conchAmount, maxParticleCount); } }

    protected override string GetPoolName(int index)
    {
        return isLegendary ? "EventChestParticle" : "ChestParticle";
    }

    protected override void SetupParticle(GameObject particleObject, int index)
    {
        if (index == 0 && MonoSingleton<AudioManager>.isInstanceReady)
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(isLegendary ? Audio.CHEST_BURST : Audio.CHEST_ITEM);
        }
    }
}
