using System;

/// <summary>
/// King mount state as saved: the event it belongs to, when its skill was last used, and whether
/// the player has it.
/// </summary>
[Serializable]
public class KingMountManagerSaveData
{
    public string EventId;
    public DateTime LastActivateSkill;
    public bool KingMount;
}
