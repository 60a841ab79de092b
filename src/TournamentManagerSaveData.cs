using System;

/// <summary>
/// Tournament state as saved (save versions 55 and up): the joined tournament, progress waiting
/// for upload, status, tier, trophies and the boost counts of the current run.
/// </summary>
[Serializable]
public class TournamentManagerSaveData
{
    public string Id = string.Empty;
    public TournamentManager.TournamentUploadProgressData Pending;
    public TournamentManager.PlayerStatus CurrentStatus;
    public int Highest;
    public DateTime? PlayerEnd;
    public int Tier;
    public int Trophy;
    public int WarpCount;
    public int ChargeCount;
    public int SuperChargeCount;

    /// <summary>
    /// Converts a save of version 54 or earlier. That format queued only a progress number, so
    /// it becomes an upload with no warps or charges; the boost counts start at zero.
    /// </summary>
    public void ParseFrom(TournamentManagerSaveData_v54 old)
    {
        Id = old.Id ?? string.Empty;
        Pending = old.Pending.HasValue && old.Pending.Value > 0
            ? new TournamentManager.TournamentUploadProgressData(old.Pending.Value)
            : null;
        CurrentStatus = old.CurrentStatus;
        Highest = old.Highest;
        PlayerEnd = old.PlayerEnd;
        Tier = old.Tier;
        Trophy = old.Trophy;
        WarpCount = 0;
        ChargeCount = 0;
        SuperChargeCount = 0;
    }
}
