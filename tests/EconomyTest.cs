using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the economy tests (shop, fairy, crystals, saves...): the app's files live in a folder of
/// the test's own.
/// </summary>
public abstract class EconomyTest : GameTest, IDisposable
{
    protected EconomyTest()
    {
        Application.DataRoot = Path.Combine(Path.GetTempPath(), "economy-tests", Guid.NewGuid().ToString("N"));
    }

    public void Dispose()
    {
        string folder = Application.DataRoot;
        Application.DataRoot = null;
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
    }

    /// <summary>A player's tap on a button (nothing happens while it is disabled or hidden).</summary>
    protected static void Click(SpriteButton button)
    {
        button.GetUIItem().SimulateClick();
        FrameLoop.RunFrame();
    }

    /// <summary>The first tap on a side or offer column's button slides the column out; the next opens what it opens.</summary>
    protected static void SlideOutAndClick(SpriteButton button)
    {
        Click(button);
        FrameLoop.RunSeconds(1);
        Click(button);
    }

    protected static bool IsShown(PopUpManager.PopUpType type)
    {
        return PopUpManager.Instance.GetPopUp(type).gameObject.activeSelf;
    }

    /// <summary>The entry a system wrote under its key in the last save.</summary>
    protected static JObject Saved(string key)
    {
        var entries = JsonConvert.DeserializeObject<Dictionary<string, string>>(SaveGameSystem.Instance.LastSaveGameData);
        return JObject.Parse(entries[key]);
    }

    /// <summary>The device keeps the save of a player who has played before: the player's entry (of the
    /// current version unless given) and the tutorial's, with the introduction seen.</summary>
    protected static void SavedBefore(object player, int version = 59, string tutorial = "{\"Intro\":true}")
    {
        SaveGameSystem.Instance.SetSaveData(JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            { "Player", JsonConvert.SerializeObject(player) }, { "Tutorial", tutorial }, { SaveGameSystem.SAVEKEY_VERSION, version.ToString() },
        }));
    }

    /// <summary>The game server keeps a gift for the signed-in player.</summary>
    protected static void SendGift(GiftData.GiftType type, int amount)
    {
        var gift = new Parse.ParseObject("Gift");
        gift["player"] = Parse.ParseUser.CurrentUser;
        gift["type"] = (int)type;
        gift["amount"] = amount;
        gift.SaveAsync().Wait();
    }

    /// <summary>Gives the player gems (real and displayed), as a reward would.</summary>
    protected static void GiveGems(int gems)
    {
        PlayerSystem.Instance.AddGems(gems);
        PlayerSystem.Instance.SyncDisplayedGems();
    }
}
