using UnityEngine;

/// <summary>
/// A flying crystal: its explosion particle and the crystal it shows (sprite from CrystalManager).
/// </summary>
public class CrystalParticle : MonoBehaviour
{
    public ExplosionParticle explosionParticle;
    public tk2dBaseSprite sprite;

    public void SetCrystal(CrystalData crystalData)
    {
        if (sprite != null && crystalData != null)
        {
            sprite.SetSprite(MonoSingleton<CrystalManager>.Instance.GetCrystalSprite(crystalData));
        }
    }
}
