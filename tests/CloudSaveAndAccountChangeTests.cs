using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Parse;
using UnityEngine;
using Xunit;

public class CloudSaveAndAccountChangeTests : GameTest
{
    /// <summary>The cloud save of a game-server user (by default the signed-in one), or null.</summary>
    static string CloudSave(string userId = null)
    {
        ParseObject user = ParseObject.CreateWithoutData("_User", userId ?? CloudSaveManager.Instance.UserId);
        ParseObject row = new ParseQuery<ParseObject>("CloudSaves").WhereEqualTo("user", user).FirstOrDefaultAsync().Result;
        return row == null ? null : row.Get<string>("data");
    }

    /// <summary>Plays on a new device signed in to the account, on the given server day; returns
    /// the save it made and uploaded.</summary>
    static string PlayOnNewDevice(string account, int day)
    {
        Reopen(keepLocalData: false);
        ParseUser.LogOut();
        ParseServerStandIn.Clock = () => new DateTime(2090, 5, day, 12, 0, 0, DateTimeKind.Utc);
        GameAgent.SimulateSignIn(account);
        StartGame();
        string saved = SaveGameSystem.Instance.LastSaveGameData;
        Assert.NotNull(saved);
        Assert.Equal(saved, CloudSave());
        return saved;
    }

    /// <summary>Another device signed in to the same account uploads a save (a copy of
    /// <paramref name="save"/> marked with its name) on the given server day.</summary>
    static string WriteFromAnotherDevice(string save, string name, int day)
    {
        JObject data = JObject.Parse(save);
        data["Device"] = name;
        ParseServerStandIn.Clock = () => new DateTime(2090, 5, day, 12, 0, 0, DateTimeKind.Utc);
        ParseObject row = new ParseQuery<ParseObject>("CloudSaves").WhereEqualTo("user", ParseUser.CurrentUser).FirstAsync().Result;
        row["data"] = data.ToString(Formatting.None);
        row.SaveAsync().Wait();
        return data.ToString(Formatting.None);
    }

    [Fact]
    public void CloudSave_ASaveIsUploadedAndASecondDeviceLoadsIt()
    {
        string saved = PlayOnNewDevice("alice", 1);

        Reopen(keepLocalData: false);
        ParseUser.LogOut();
        LoadUntilTouch();

        Assert.True(CloudSaveManager.Instance.IsCloudSaveEnabled);
        Assert.Equal(saved, SaveGameSystem.Instance.LastSaveGameData);
    }

    [Fact]
    public void AccountChange_AtStartTheOldAccountKeepsItsSaveAndTheNewAccountsSaveLoads()
    {
        string bobSave = PlayOnNewDevice("bob", 1);
        string bobId = CloudSaveManager.Instance.UserId;
        string aliceSave = PlayOnNewDevice("alice", 2);
        string aliceId = CloudSaveManager.Instance.UserId;

        // Same device, reopened after its game-service account changed to bob.
        Reopen(keepLocalData: true);
        GameAgent.SimulateSignIn("bob");
        LoadUntilTouch();

        Assert.Equal(bobId, CloudSaveManager.Instance.UserId);
        Assert.Equal(bobSave, SaveGameSystem.Instance.LastSaveGameData);
        Assert.True(CloudSaveManager.Instance.IsCloudSaveEnabled);
        Assert.Equal(aliceSave, CloudSave(aliceId));
    }

    /// <summary>The device's game service is signed out (the game server's session stays); the player
    /// signs in again as bob with the achievements pop-up's game-service button.</summary>
    static void SignInAsBobFromTheAchievementsPopUp()
    {
        GameAgent.SimulateSignOut();
        GameAgent.SignInOnNextConnect("bob");
        Assert.True(AchievementTests.OpenFromMenu<AchievementsPopUp>().gameCenterButton.GetUIItem().SimulateClick());
        FrameLoop.RunFrames(3);
    }

    [Fact]
    public void AccountChange_InPlayThePopUpKeepsTheLocalProgressOrTakesTheOtherAccounts()
    {
        string bobSave = PlayOnNewDevice("bob", 1);
        string aliceSave = PlayOnNewDevice("alice", 2);
        string aliceId = CloudSaveManager.Instance.UserId;
        var changeAccount = (ChangeAccountPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.CHANGE_ACCOUNT);

        SignInAsBobFromTheAchievementsPopUp();
        Assert.True(changeAccount.gameObject.activeSelf);
        Assert.True(changeAccount.noButton.GetUIItem().SimulateClick());
        FrameLoop.RunFrames(3);

        Assert.Equal(aliceId, CloudSaveManager.Instance.UserId);
        Assert.True(CloudSaveManager.Instance.IsCloudSaveEnabled);
        Assert.Equal(aliceSave, SaveGameSystem.Instance.GetSaveData());

        SignInAsBobFromTheAchievementsPopUp();
        Assert.True(changeAccount.yesButton.GetUIItem().SimulateClick());
        FrameLoop.RunFrames(3);

        Assert.NotEqual(aliceId, CloudSaveManager.Instance.UserId);
        Assert.Equal(bobSave, SaveGameSystem.Instance.GetSaveData());
        Assert.False(SaveGameSystem.Instance.IsSaveEnabled);
    }

    [Fact]
    public void AtStart_TheNewerOfTheLocalAndCloudSavesIsKept()
    {
        string local = PlayOnNewDevice("alice", 2);

        // Another device uploads a save made before this one's, then one made after it.
        WriteFromAnotherDevice(local, "older", day: 1);
        Reopen(keepLocalData: true);
        LoadUntilTouch();
        Assert.Equal(local, SaveGameSystem.Instance.LastSaveGameData);
        Assert.Equal(local, CloudSave());

        string newer = WriteFromAnotherDevice(local, "newer", day: 3);
        Reopen(keepLocalData: true);
        LoadUntilTouch();
        Assert.Equal(newer, SaveGameSystem.Instance.LastSaveGameData);
    }

    [Fact]
    public void Unreachable_CloudSaveStaysOffAndProgressMadeOfflineIsUploadedLater()
    {
        // The game's clock is the device's, decades behind the server's, so only the record of
        // which copy this device uploaded keeps its later progress from losing to that copy.
        ParseServerStandIn.Define("getServerUtcDateTime", r => throw new InvalidOperationException());
        string uploaded = PlayOnNewDevice("alice", 1);

        Reopen(keepLocalData: true);
        ParseServerStandIn.IsReachable = false;
        LoadUntilTouch();
        Assert.False(CloudSaveManager.Instance.IsCloudSaveEnabled);
        Assert.Equal(uploaded, SaveGameSystem.Instance.LastSaveGameData);
        ParseServerStandIn.IsReachable = true;
        Tap();
        FrameLoop.RunFrames(3);
        string offline = SaveGameSystem.Instance.LastSaveGameData;
        Assert.NotEqual(uploaded, offline);
        Assert.Equal(uploaded, CloudSave());

        Reopen(keepLocalData: true);
        LoadUntilTouch();
        Assert.Equal(offline, SaveGameSystem.Instance.LastSaveGameData);
        Assert.Equal(offline, CloudSave());
    }
}
