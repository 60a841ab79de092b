using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the economy tests (shop, fairy, crystals, saves...). Beside GameTest's resets it starts
/// each test, and each reopening of the app, without the game's plain (non-scene) singletons, which
/// GameTest leaves over from the test before: PlayerSystem and the creature systems register their
/// save entries only when made. The billing store and the native agent's lists start empty, and
/// the app's files live in a folder of the test's own.
/// </summary>
public abstract class EconomyTest : GameTest
{
    protected EconomyTest()
    {
        DropPlainSingletons();
        IAPAgent.ResetStore();
        PluginAgent.Instance.Dialogs.Clear();
        PluginAgent.Instance.Notifications.Clear();
        Application.DataRoot = Path.Combine(Path.GetTempPath(), "economy-tests", Guid.NewGuid().ToString("N"));
    }

    /// <summary>The app is closed and opened again (see GameTest.Reopen).</summary>
    protected static new void Reopen(bool keepLocalData)
    {
        GameTest.Reopen(keepLocalData);
        DropPlainSingletons();
    }

    static void DropPlainSingletons()
    {
        PlayerCreatureSystem.DestroyInstance();
        AutoCreatureSystem.DestroyInstance();
        SpecialCreatureSystem.DestroyInstance();
        PlayerSystem.DestroyInstance();
    }

    /// <summary>A player's tap on a button (nothing happens while it is disabled or hidden).</summary>
    protected static void Click(SpriteButton button)
    {
        button.GetUIItem().SimulateClick();
        FrameLoop.RunFrame();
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

    /// <summary>A pop-up of the scene that no pop-up type names (opened by a button of its own), with blank art.</summary>
    protected static T ScenePopUp<T>() where T : PopUp
    {
        GameObject popUpObject = new GameObject(typeof(T).Name);
        popUpObject.SetActive(false);
        T popUp = popUpObject.AddComponent<T>();
        SceneWiring.FillReferences(popUp);
        return popUp;
    }

    /// <summary>Gives the player gems (real and displayed), as a reward would.</summary>
    protected static void GiveGems(int gems)
    {
        PlayerSystem.Instance.AddGems(gems);
        PlayerSystem.Instance.SyncDisplayedGems();
    }
}
