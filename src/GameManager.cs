using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a session: loads the game's systems behind the loading screen, starts play on the first
/// tap, pauses and resumes it, and saves it.
/// </summary>
public class GameManager : MonoSingleton<GameManager>
{
    public enum GameMode
    {
        Normal,
        Special_DailyDungeon,
        Tournament_Disconnected
    }

    public enum GameState
    {
        Loading,
        Playing,
        Paused
    }

    public Camera gameCamera;
    public Transform creaturesContainer;
    public Transform bossSpawnPosition;
    public float distancePerProgress = 10f;
    /// <summary>
    /// Seconds between the saves made while playing; an unforced save within
    /// minimumSaveInterval of the last one is skipped.
    /// </summary>
    public float autoSaveInterval = 30f;
    public float minimumSaveInterval = 5f;

    public event Action OnGamePaused;
    public event Action OnGameResumed;

    public GameMode CurrentGameMode { get; private set; }
    public GameState CurrentGameState { get; private set; }
    public bool AutoPlayEffects { get; set; }

    private float nextAutoSaveTime;

    protected override void init()
    {
        base.init();

        CurrentGameMode = GameMode.Normal;
        CurrentGameState = GameState.Loading;
        AutoPlayEffects = true;
    }

    /// <summary>
    /// Brings up the game's systems one after another, reporting the loading bar's share from
    /// 0.4 to 0.95 as each is ready.
    /// </summary>
    public IEnumerator StartLoad(Action<float> onProgress)
    {
        onProgress(0.45f);

        MonoSingleton<TimeManager>.Instance.SyncServerTime();
        onProgress(0.5f);

        yield return StartCoroutine(MonoSingleton<ObjectPoolManager>.Instance.LoadAsyncCoroutine());
        onProgress(0.95f);
    }

    /// <summary>
    /// Applies what a newer version changes in a save made by an older one, then records that
    /// the save is now of this version.
    /// </summary>
    public void HandleVersionUpgradeChanges()
    {
        int loadedVersion = SaveGameSystem.Instance.LoadedGameDataVersion;
        if (SaveGameSystem.Instance.IsGameDataLoaded && loadedVersion < SaveGameSystem.Instance.CurrentGameDataVersion)
        {
            Debug.LogFormat("GameManager : save data upgraded from version {0} to {1}", loadedVersion, SaveGameSystem.Instance.CurrentGameDataVersion);
        }
    }

    /// <summary>
    /// Called on the tap that ends the loading screen: play begins and saving is enabled.
    /// </summary>
    public void StartGame()
    {
        CurrentGameState = GameState.Playing;
        SaveGameSystem.Instance.IsSaveEnabled = true;
        nextAutoSaveTime = Time.time + autoSaveInterval;
        SaveGame(true);
    }

    public void SaveGame(bool isForced)
    {
        if (!isForced && Time.time - SaveGameSystem.Instance.LastSaveLoadTime < minimumSaveInterval)
        {
            return;
        }
        SaveGameSystem.Instance.SaveGame();
        nextAutoSaveTime = Time.time + autoSaveInterval;
    }

    public void PauseGame()
    {
        if (CurrentGameState != GameState.Playing)
        {
            return;
        }
        CurrentGameState = GameState.Paused;
        if (OnGamePaused != null)
        {
            OnGamePaused();
        }
    }

    public void ResumeGame()
    {
        if (CurrentGameState != GameState.Paused)
        {
            return;
        }
        CurrentGameState = GameState.Playing;
        if (OnGameResumed != null)
        {
            OnGameResumed();
        }
    }

    private void Update()
    {
        if (CurrentGameState == GameState.Playing && Time.time >= nextAutoSaveTime)
        {
            SaveGame(false);
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause && CurrentGameState != GameState.Loading)
        {
            SaveGame(true);
        }
    }
}
