/*
 * Saves and loads all game state as one JSON map in ObscuredPrefs: each registered handler
 * supplies a string under its key, a version entry is added, and the whole map is serialized.
 * Loading parses the map, refuses data newer than CurrentGameDataVersion, and hands each handler
 * its own string along with the loaded version. One shared instance is created lazily, and saving
 * does nothing until IsSaveEnabled is set.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;

public class SaveGameSystem
{
    private const string SAVEKEY_GAME_DATA = "GAMEDATA";
    public const string SAVEKEY_VERSION = "VERSION";

    public event Action OnGameSaved;
    public event Action OnGameLoaded;
    public event Action OnBeforeGameSaved;

    private Dictionary<string, ISaveGameDataHandler> handlers = new Dictionary<string, ISaveGameDataHandler>();

    #region singleton

    private static SaveGameSystem instance;

    public static SaveGameSystem Instance
    {
        get
        {
            if (instance == null)
                instance = new SaveGameSystem();
            return instance;
        }
    }

    #endregion

    public static void DestroyInstance()
    {
        instance = null;
    }

    public bool IsSaveEnabled { get; set; }
    public bool IsGameDataLoaded { get { return loadedGameDataDictionary != null; } }
    public int LoadedGameDataVersion
    {
        get
        {
            // The stored version is parsed on first read and cached, and 0 means not yet parsed.
            if (IsGameDataLoaded && loadedGameDataVersion == 0)
            {
                loadedGameDataVersion = JsonConvert.DeserializeObject<int>(loadedGameDataDictionary[SAVEKEY_VERSION]);
            }
            return loadedGameDataVersion;
        }
    }

    private int currentGameDataVersion = -1;
    public int CurrentGameDataVersion
    {
        get
        {
            return currentGameDataVersion;
        }
        set
        {
            // -1 means unset, and only the first non-negative assignment sticks: setting 3 and
            // then 4 leaves 3 and logs a warning.
            if (currentGameDataVersion < 0)
            {
                currentGameDataVersion = value;
            }
            else
            {
                Debug.LogWarning("Game Data Version cannot be changed twice!");
            }
        }
    }

    private Dictionary<string, string> loadedGameDataDictionary;
    private int loadedGameDataVersion;

    public SaveGameSystem()
    {
        IsSaveEnabled = false;
    }

    public float LastSaveLoadTime { get; private set; }
    public string LastSaveGameData { get; private set; }

    public void RegisterSaveGameData(string key, ISaveGameDataHandler handler)
    {
        if (!handlers.ContainsKey(key))
        {
            handlers.Add(key, handler);
        }
        else
        {
            Debug.LogWarning("SaveGameSystem : Key [" + key + "] already exists! Overwriting with new handler!");
            handlers[key] = handler;
        }

        // A handler registered after a load gets its stored data right away instead of waiting for
        // the next LoadGame.
        if (IsGameDataLoaded)
        {
            LoadGameDataToHandler(key, handler);
        }
    }

    public string SaveGame()
    {
        if (!IsSaveEnabled)
        {
            return null;
        }

        // Fires before any handler is asked for data, so listeners can update state that goes into
        // this save.
        if (OnBeforeGameSaved != null)
        {
            OnBeforeGameSaved();
        }

        Dictionary<string, string> key_data = new Dictionary<string, string>();

        foreach (KeyValuePair<string, ISaveGameDataHandler> pair in handlers)
        {
            key_data.Add(pair.Key, pair.Value.GetSaveGameData());
        }

        key_data.Add(SAVEKEY_VERSION, JsonConvert.SerializeObject(currentGameDataVersion));

        string saveData = JsonConvert.SerializeObject(key_data);
        ObscuredPrefs.SetString(SAVEKEY_GAME_DATA, saveData);

        LastSaveLoadTime = Time.time;
        LastSaveGameData = saveData;

        if (OnGameSaved != null)
        {
            OnGameSaved();
        }

        return saveData;
    }

    public bool LoadGame()
    {
        string stringDictionary = GetSaveData();

        // No stored data counts as a successful load: nothing is parsed, no handler or
        // OnGameLoaded is called, and IsGameDataLoaded stays as it was.
        if (stringDictionary == string.Empty)
        {
            return true;
        }

        loadedGameDataDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(stringDictionary);

        // Data saved by a newer version is refused, handlers are not called and the dictionary
        // is not kept.
        if (LoadedGameDataVersion > currentGameDataVersion)
        {
            loadedGameDataDictionary = null;
            loadedGameDataVersion = 0;
            return false;
        }

        if (loadedGameDataDictionary != null)
        {
            foreach (KeyValuePair<string, ISaveGameDataHandler> pair in handlers)
            {
                LoadGameDataToHandler(pair.Key, pair.Value);
            }
        }

        LastSaveLoadTime = Time.time;
        LastSaveGameData = stringDictionary;

        if (OnGameLoaded != null)
        {
            OnGameLoaded();
        }

        return true;
    }

    private void LoadGameDataToHandler(string key, ISaveGameDataHandler handler)
    {
        try
        {
            // Missing or empty entries are skipped, and an exception from one handler is logged
            // and swallowed so the other handlers still load.
            if (loadedGameDataDictionary.ContainsKey(key) && !string.IsNullOrEmpty(loadedGameDataDictionary[key]))
            {
                handler.LoadSaveGameData(LoadedGameDataVersion, loadedGameDataDictionary[key]);
            }
        }
        catch (Exception e)
        {
            Debug.LogWarningFormat("SaveGameSystem.LoadGameDataToHandler : Error when loading game data to key {0}.\n{1}\n{2}", key, e.Message, e.StackTrace);
            return;
        }
    }

    /// <summary>
    /// Writes the raw string without parsing it or notifying handlers, so LoadGame must run to
    /// apply it.
    /// </summary>
    public void SetSaveData(string newSaveData)
    {
        ObscuredPrefs.SetString(SAVEKEY_GAME_DATA, newSaveData);
    }

    public string GetSaveData()
    {
        return ObscuredPrefs.GetString(SAVEKEY_GAME_DATA);
    }

    public void ClearSaveData()
    {
        // Only the stored key is removed, and data already loaded into memory stays.
        ObscuredPrefs.DeleteKey(SAVEKEY_GAME_DATA);
    }
}
