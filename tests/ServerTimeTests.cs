/*
 * Tests TimeManager's server-time sync against ParseServerStandIn, whose clock the constructor
 * fixes at ServerNow for every test. Drift measures how far the game's server time is from that
 * clock. The cases cover the sync during loading, the fall back to the device clock while
 * unreachable with a later retry, stalled and unparsable answers, and an offline start resuming
 * from the saved time.
 */
using System;
using Parse;
using UnityEngine;
using Xunit;

public class ServerTimeTests : GameTest
{
    /// <summary>
    /// Because this server clock never moves, any drift after a sync comes only from the game's own
    /// uptime.
    /// </summary>
    static readonly DateTime ServerNow = new DateTime(2031, 5, 1, 12, 0, 0, DateTimeKind.Utc);

    public ServerTimeTests()
    {
        // xUnit builds a new instance for each test, so every test starts with this fixed clock.
        ParseServerStandIn.Clock = () => ServerNow;
    }

    /// <summary>Seconds between the game's server time and the server's clock.</summary>
    static double Drift()
    {
        return (TimeManager.Instance.ServerUtcTime - ServerNow).TotalSeconds;
    }

    [Fact]
    public void ServerTime_TheLoadingScreenSyncsTheClockAndItRunsOnWithUptime()
    {
        LoadUntilTouch();
        Assert.True(TimeManager.Instance.IsServerTimeSync);
        // The 0 to 5 second range allows for the time the loading frames took after the sync.
        Assert.InRange(Drift(), 0, 5);

        // The server clock stands still here, so the game's clock moves only by the uptime.
        FrameLoop.RunSeconds(60);
        // 60 seconds of frames move the game's clock 60 seconds past the frozen server time,
        // giving 60 to 65.
        Assert.InRange(Drift(), 60, 65);
    }

    [Fact]
    public void Unreachable_FallsBackToTheDeviceClockAndRetriesEvery120Seconds()
    {
        ParseServerStandIn.IsReachable = false;
        TimeManager time = TimeManager.Instance;
        FrameLoop.RunFrames(2);
        Assert.False(time.IsServerTimeSync);
        // While unsynced, the game's server time tracks the device UTC clock to within 5 seconds.
        Assert.InRange((time.ServerUtcTime - DateTime.UtcNow).TotalSeconds, -5, 5);

        ParseServerStandIn.IsReachable = true;
        // 121 seconds passes the 120-second retry interval, so one retry reaches the server again.
        FrameLoop.RunSeconds(121);
        Assert.True(time.IsServerTimeSync);
        Assert.InRange(Drift(), 0, 5);
    }

    [Fact]
    public void AStalledOrUnreadableAnswerLeavesTheClockUnsyncedAndALaterSyncStillWorks()
    {
        ParseServerStandIn.IsResponding = false;
        TimeManager time = TimeManager.Instance;
        FrameLoop.RunSeconds(31);
        Assert.False(time.IsServerTimeSync);

        ParseServerStandIn.IsResponding = true;
        // Define replaces what the cloud function returns; this text cannot be read as a date, so
        // the sync stays off.
        ParseServerStandIn.Define("getServerUtcDateTime", r => "not a date");
        time.SyncServerTime();
        FrameLoop.RunFrames(2);
        Assert.False(time.IsServerTimeSync);

        // The round-trip "o" format gives an ISO 8601 text that the sync can read.
        ParseServerStandIn.Define("getServerUtcDateTime", r => ServerNow.ToString("o"));
        time.SyncServerTime();
        FrameLoop.RunFrames(2);
        Assert.True(time.IsServerTimeSync);
        Assert.InRange(Drift(), 0, 5);
    }

    [Fact]
    public void SaveAndLoad_AnOfflineStartResumesFromTheSavedServerTime()
    {
        SaveGameSystem.Instance.CurrentGameDataVersion = 1;
        SaveGameSystem.Instance.IsSaveEnabled = true;
        TimeManager.Instance.SyncServerTime();
        FrameLoop.RunFrames(2);
        Assert.True(TimeManager.Instance.IsServerTimeSync);
        SaveGameSystem.Instance.SaveGame();

        Reopen(keepLocalData: true);
        ParseServerStandIn.IsReachable = false;
        SaveGameSystem.Instance.CurrentGameDataVersion = 1;
        Assert.True(SaveGameSystem.Instance.LoadGame());
        FrameLoop.RunFrames(2);

        Assert.False(TimeManager.Instance.IsServerTimeSync);
        // ServerNow is set far from the device clock, so a drift under 5 seconds shows the saved
        // server time was used even though the sync is off.
        Assert.InRange(Drift(), 0, 5);
    }
}
