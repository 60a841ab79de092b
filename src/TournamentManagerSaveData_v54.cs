using System;

/// <summary>
/// Tournament state as saved up to save version 54, when the pending upload was only a progress
/// number. TournamentManagerSaveData.ParseFrom converts it.
/// </summary>
[Serializable]
public class TournamentManagerSaveData_v54
{
    public string Id = string.Empty;
    public int? Pending;
    public TournamentManager.PlayerStatus CurrentStatus;
    public int Highest;
    public DateTime? PlayerEnd;
    public int Tier;
    public int Trophy;
}
