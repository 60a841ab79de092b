/*
 * Checks SaveGameSystem's version and per-entry rules with Entry, a handler that returns its Data
 * when saved and, when loaded, records the version and data it was given, or throws if IsBroken.
 * SaveWithVersion saves one Entry per key under a chosen data version and reopens the app. Each
 * test then registers fresh handlers under a new current version and calls LoadGame.
 */
using System;
using Xunit;

/// <summary>The rules of SaveGameSystem that every system's save and load rests on.</summary>
public class SaveAndLoadTests : GameTest
{
    /// <summary>
    /// Version stays -1 until a load reaches the handler, so a test can tell whether it was loaded
    /// at all.
    /// </summary>
    class Entry : ISaveGameDataHandler
    {
        public string Data;
        public int Version = -1;
        public bool IsBroken;

        public string GetSaveGameData() => Data;

        public void LoadSaveGameData(int versionNumber, string dataString)
        {
            // Throwing here lets a test show that one failing handler does not abort the loading
            // of the others.
            if (IsBroken)
                throw new FormatException("bad entry");
            Version = versionNumber;
            Data = dataString;
        }
    }

    /// <summary>Saves the entries with a game of that save version, then reopens the app.</summary>
    static void SaveWithVersion(int version, params string[] keys)
    {
        SaveGameSystem.Instance.CurrentGameDataVersion = version;
        SaveGameSystem.Instance.IsSaveEnabled = true;
        foreach (string key in keys)
            SaveGameSystem.Instance.RegisterSaveGameData(key, new Entry { Data = key + " data" });
        Assert.NotNull(SaveGameSystem.Instance.SaveGame());
        Reopen(keepLocalData: true);
    }

    [Fact]
    public void ASaveFromANewerVersionIsRefused()
    {
        SaveWithVersion(2, "Player");
        Entry player = new Entry();
        SaveGameSystem.Instance.CurrentGameDataVersion = 1;
        SaveGameSystem.Instance.RegisterSaveGameData("Player", player);

        // Saved at version 2 but current version 1: LoadGame reports failure and the handler never
        // gets its data.
        Assert.False(SaveGameSystem.Instance.LoadGame());
        Assert.Null(player.Data);
    }

    [Fact]
    public void ABadEntryDoesNotStopTheOthersAndALateHandlerGetsItsData()
    {
        SaveWithVersion(3, "Bad", "Player", "Late");
        Entry bad = new Entry { IsBroken = true }, player = new Entry(), late = new Entry();
        // A current version of 4 is newer than the saved 3, which is allowed; the handler still
        // receives the saved version, 3.
        SaveGameSystem.Instance.CurrentGameDataVersion = 4;
        SaveGameSystem.Instance.RegisterSaveGameData("Bad", bad);
        SaveGameSystem.Instance.RegisterSaveGameData("Player", player);

        Assert.True(SaveGameSystem.Instance.LoadGame());
        Assert.Equal("Player data", player.Data);
        Assert.Equal(3, player.Version);

        // Registered after LoadGame, this handler still receives its saved data at once on
        // registration.
        SaveGameSystem.Instance.RegisterSaveGameData("Late", late);
        Assert.Equal("Late data", late.Data);
    }
}
