/*
 * Checks the save system by round trip and by format conversion. The round-trip test changes many
 * systems, saves, reopens with the local data and saves again, then compares the two saves entry
 * by entry. The conversion tests write a save of an older version, load until the touch screen and
 * read back the converted player values. The last test moves the server clock two hours between
 * sessions to check offline gold. StableEntries and OpenOnOldSave are shared steps, and Saved
 * reads a single entry from the last save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>Every system saves and loads back; old formats convert; offline gold is kept.</summary>
public class GameSaveAndLoadTests : EconomyTest
{
    /// <summary>The save's entries, with what changes by itself from one save to the next (clock, play time, monsters met) left out.</summary>
    static Dictionary<string, JToken> StableEntries()
    {
        // The save maps each key to a JSON string. Every value is parsed into a token, so entries
        // compare by structure rather than by text.
        var entries = JsonConvert.DeserializeObject<Dictionary<string, string>>(SaveGameSystem.Instance.LastSaveGameData)
            .Where(e => e.Key != "Time" && e.Key != "Statistics")
            .ToDictionary(e => e.Key, e => JToken.Parse(e.Value));
        // Fields inside Player that change by themselves between saves are removed, so they cannot
        // make equal saves differ.
        foreach (string moving in new[] { "Timestamp", "LastLogin", "NotAbyssCount" })
            ((JObject)entries["Player"]).Remove(moving);
        return entries;
    }

    /// <summary>Opens the app on a save of an older version holding only the player's entry.</summary>
    static void OpenOnOldSave(int version, object player)
    {
        SaveGameSystem.Instance.SetSaveData(JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            { "Player", JsonConvert.SerializeObject(player) }, { SaveGameSystem.SAVEKEY_VERSION, version.ToString() },
        }));
        // Loading stops at the touch-to-start screen; a test that needs a new save taps past it.
        LoadUntilTouch();
    }

    [Fact]
    public void SaveAndLoad_EverySystemComesBackAsItWasSaved()
    {
        StartGame();
        PlayerSystem.Instance.ChangeName("Tester");
        PlayerSystem.Instance.AddGold(new BigNumber(7.5e12));
        GiveGems(321);
        PlayerSystem.Instance.IncreaseProgress(24);
        PlayerSystem.Instance.AddBurrowCrabCount(3);
        CrystalManager.Instance.AcquireCrystal(new CrystalData { crystalIndex = 4, crystalCount = 2 });
        SkillManager.Instance.AddSkillPoints(5);
        CustomCreatureManager.Instance.AcquireNewPart(CustomCreatureManager.Instance.GetAllPartsDictionary()["kc_2_body"].PartSettings);
        CoopManager.Instance.AddChest(2);
        SpecialCreatureSystem.Instance.UnlockCreatureSlot(SpecialCreatureSystem.CreatureType.EvmevanCrab);
        RewardManager.Instance.GiveFacebookReward();
        ShopManager.Instance.GiveItem(ShopManager.Instance.VipPackShopItem);
        GameManager.Instance.SaveGame(true);
        var saved = StableEntries();

        Reopen(keepLocalData: true);
        StartGame();
        // The reloaded game is saved again, so both sides come from the same writer and can be
        // compared key by key.
        GameManager.Instance.SaveGame(true);
        var loaded = StableEntries();

        Assert.Equal(saved.Keys.OrderBy(k => k), loaded.Keys.OrderBy(k => k));
        // On a mismatch the message names the entry and shows both values.
        Assert.All(saved, e => Assert.True(JToken.DeepEquals(e.Value, loaded[e.Key]), e.Key + ": " + e.Value + " became " + loaded[e.Key]));
        // After loading, the displayed gems must match the gems actually held.
        Assert.Equal((int)PlayerSystem.Instance.Gems, PlayerSystem.Instance.DisplayedGems);
    }

    [Fact]
    public void APlayerSaveOfTheOldestFormatConvertsAndIsSavedAgainInTheCurrentOne()
    {
        // A version 9 player entry stores its values as plain numbers.
        OpenOnOldSave(9, new PlayerSystemSaveData_v09 { Name = "Old", Gold = 2.5e7, OfflineGold = 800, Gem = 40, Relics = 12, Progress = 120, Prestige = 2 });

        Assert.Equal(new BigNumber(2.5e7), PlayerSystem.Instance.Gold.ToBigNumber());
        Assert.Equal(new BigNumber(800), PlayerSystem.Instance.UncollectedOfflineGold.ToBigNumber());
        Assert.Equal(new BigNumber(12), PlayerSystem.Instance.Relics.ToBigNumber());
        Assert.Equal((40, 120, 2), ((int)PlayerSystem.Instance.Gems, (int)PlayerSystem.Instance.Progress, PlayerSystem.Instance.PrestigeCount));

        Tap();
        FrameLoop.RunFrames(2);
        // After the tap the save is written within two frames. Gold of 2.5e7 is stored with 2.5
        // under "s".
        Assert.Equal(2.5, (double)Saved("Player")["Gold"]["s"]);
        // The save is written again under version 59.
        Assert.Equal("59", JsonConvert.DeserializeObject<Dictionary<string, string>>(SaveGameSystem.Instance.LastSaveGameData)[SaveGameSystem.SAVEKEY_VERSION]);
    }

    [Fact]
    public void APlayerSaveOfVersion33ConvertsItsRelicsAndMarksTheLostCoopFragments()
    {
        OpenOnOldSave(33, new PlayerSystemSaveData_v3_2_3 { Name = "Mid", Gold = new BigNumber(3e9), Relics = 7, Gem = 5, Progress = 60, BurrowCrabCount = 2 });

        Assert.Equal(new BigNumber(3e9), PlayerSystem.Instance.Gold.ToBigNumber());
        Assert.Equal(new BigNumber(7), PlayerSystem.Instance.Relics.ToBigNumber());
        Assert.Equal(2, PlayerSystem.Instance.BurrowCrabCount);
        // Converting a version 33 save marks the player as having lost coop fragments, with no
        // compensation received yet.
        Assert.True(PlayerSystem.Instance.IsPlayerLostCoopFragments);
        Assert.False(PlayerSystem.Instance.HasPlayerReceivedCompensation);
    }

    [Fact]
    public void OfflineGold_TheGoldEarnedWhileAwayIsShownAtStartAndCollectedOnce()
    {
        DateTime closed = DateTime.UtcNow;
        // The server clock is pinned to the closing time, so the next session can be set exactly
        // two hours later.
        ParseServerStandIn.Clock = () => closed;
        StartGame();
        PlayerSystem.Instance.IncreaseProgress(50);
        GameManager.Instance.SaveGame(true);
        Assert.False(IsShown(PopUpManager.PopUpType.OFFLINE_GOLD));
        BigNumber gold = PlayerSystem.Instance.Gold.ToBigNumber();

        Reopen(keepLocalData: true);
        ParseServerStandIn.Clock = () => closed.AddHours(2);
        StartGame();
        BigNumber away = PlayerSystem.Instance.UncollectedOfflineGold.ToBigNumber();
        Assert.True(IsShown(PopUpManager.PopUpType.OFFLINE_GOLD));
        // Offline gold for 7200 seconds at progress 51 must match the formula within 1 percent
        // either way.
        Assert.InRange((away / FormulaCalculations.CalculateOfflineGold(7200, 51)).ToDouble(), 0.99, 1.01);

        var popUp = (OfflineGoldPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.OFFLINE_GOLD);
        Click(popUp.collectButton);
        // The second click must add nothing, so the gold rises by the offline amount only once.
        Click(popUp.collectButton);
        Assert.Equal(gold + away, PlayerSystem.Instance.Gold.ToBigNumber());
        Assert.Equal(BigNumber.ZERO, PlayerSystem.Instance.UncollectedOfflineGold.ToBigNumber());
        // The collect effect's coins bring the gold shown up to the gold had.
        FrameLoop.RunSeconds(5);
        Assert.Equal(gold + away, PlayerSystem.Instance.DisplayedGold);
        // LastLogin is saved within 30 seconds of the reopened session's clock.
        Assert.Equal(closed.AddHours(2), (DateTime)Saved("Player")["LastLogin"], TimeSpan.FromSeconds(30));
    }
}
