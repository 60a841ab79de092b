using System;
using System.Collections.Generic;

/// <summary>
/// Saved evolutions, keyed by evolution key without its prefix.
/// </summary>
[Serializable]
public class EvolutionManagerSaveData
{
    public Dictionary<string, EvolutionSaveData> Evolutions = new Dictionary<string, EvolutionSaveData>();
}
