/// <summary>
/// Saved pair of an integer level and a BigNumber relic amount.
/// </summary>
public class ArtifactSaveData
{
    public int Lvl;
    public BigNumber Relics;
}
