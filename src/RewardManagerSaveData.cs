using System;

/// <summary>
/// Which follow rewards were given, and whether the player was asked for a rating.
/// </summary>
[Serializable]
public class RewardManagerSaveData
{
    public bool Facebook;
    public bool Twitter;
    public bool Instagram;
    public bool Youtube;
    public bool Rate;
}
