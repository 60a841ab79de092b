using System;

/// <summary>
/// A saved custom creature part: its short key, level and whether it is still marked new.
/// </summary>
[Serializable]
public class CustomCreaturePartSaveData
{
    public string Key;
    public int Lvl;
    public bool New;
}
