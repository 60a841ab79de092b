using System;

/// <summary>
/// A saved mission: its id, progress, completed rounds, which rewards were claimed, and whether
/// it is complete.
/// </summary>
[Serializable]
public class MissionSaveData
{
    public string Id;
    public int Progress;
    public int Rounds;
    public bool[] Claimed = new bool[0];
    public bool Complete;
}
