using System;

/// <summary>
/// A saved evolution: how often it was chosen, whether it is still marked new, and its gild level.
/// </summary>
[Serializable]
public class EvolutionSaveData
{
    public int Count;
    public bool New;
    public int GildLevel;
}
