using System;
using Parse;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests that run the game: each starts from an empty scene, empty prefs, an empty
/// server and store, a reachable network, and without the game's plain (non-scene) singletons,
/// which register their save entries only when made.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        FrameLoop.Reset();
        // Every test draws the same random numbers, whatever ran before it.
        UnityEngine.Random.InitState(1);
        DropPlainSingletons();
        ParseServerStandIn.Reset();
        GameAgent.SimulateSignOut();
        IAPAgent.ResetStore();
        Evmevan.APCP.APCPAgent.ResetAds();
        PluginAgent.Instance.Dialogs.Clear();
        PluginAgent.Instance.Notifications.Clear();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Debug.MinimumLevel = LogType.Warning;
    }

    static void DropPlainSingletons()
    {
        // Creature systems first: dropping them unhooks them from the player, and the player
        // registers with the save system when made.
        PlayerCreatureSystem.DestroyInstance();
        AutoCreatureSystem.DestroyInstance();
        SpecialCreatureSystem.DestroyInstance();
        PlayerSystem.DestroyInstance();
        SaveGameSystem.DestroyInstance();
    }

    /// <summary>Runs the loading screen until it asks for the tap that starts the game.</summary>
    protected static void LoadUntilTouch()
    {
        LoadingManager loading = Program.BuildLoadingScene();
        string touchText = Evmevan.Language.Get("ui_text_touchscreen", "Game");
        Assert.True(FrameLoop.RunUntil(() => loading.loadingText.text == touchText, 60 * 30));
    }

    /// <summary>Loads and taps: the game is playing and has saved once.</summary>
    protected static void StartGame()
    {
        LoadUntilTouch();
        Tap();
        FrameLoop.RunFrames(2);
    }

    /// <summary>The app is closed and opened again; with keepLocalData false the device's prefs
    /// (and so its local save) are gone. The game server and its session stay.</summary>
    protected static void Reopen(bool keepLocalData)
    {
        FrameLoop.Reset(keepLocalData);
        DropPlainSingletons();
    }

    protected static void Tap()
    {
        FrameLoop.Tap(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
    }
}
