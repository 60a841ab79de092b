using System;
using Parse;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests that run the game: each starts from an empty scene, empty prefs and an
/// empty server.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        FrameLoop.Reset();
        SaveGameSystem.DestroyInstance();
        ParseServerStandIn.Reset();
        Debug.MinimumLevel = LogType.Warning;
    }

    protected static void Tap()
    {
        FrameLoop.Tap(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f));
    }
}
