/*
 * Fills ParticleBurstEffect's hooks so each entry of crystalDataList becomes one particle from the
 * "CrystalParticle" pool, showing that crystal's sprite.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>One flying crystal per entry of crystalDataList, each showing its crystal.</summary>
public class CrystalExplosionEffect : ParticleBurstEffect
{
    public List<CrystalData> crystalDataList = new List<CrystalData>();

    /// <summary>
    /// A null list gives zero particles rather than failing.
    /// </summary>
    protected override int ParticleCount { get { return crystalDataList != null ? crystalDataList.Count : 0; } }

    protected override string GetPoolName(int index)
    {
        return "CrystalParticle";
    }

    protected override void SetupParticle(GameObject particleObject, int index)
    {
        // The pooled object must carry a CrystalParticle component.
        particleObject.GetComponent<CrystalParticle>().SetCrystal(crystalDataList[index]);
    }
}
