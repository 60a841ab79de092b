using System;

/// <summary>
/// A crystal by its index in CrystalManager's catalogue, with a count: in the catalogue the number
/// the player holds, in a reward the number given. isNewCrystal marks one not yet seen in the
/// crystals pop-up.
/// </summary>
[Serializable]
public class CrystalData
{
    public int crystalIndex;
    public int crystalCount;
    public bool isNewCrystal;

    public CrystalData Clone()
    {
        return new CrystalData { crystalIndex = crystalIndex, crystalCount = crystalCount, isNewCrystal = isNewCrystal };
    }
}
