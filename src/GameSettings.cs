using System;
using System.Collections;
using System.Globalization;
using System.Threading.Tasks;
using Parse;
using UnityEngine;

/// <summary>
/// Settings the game reads from the server's remote config at loading: the lowest version code
/// still allowed to play (MinimumVersion) and the newest one released (CurrentVersion), per
/// platform. IsLoaded stays false when the config could not be fetched, and the version checks
/// are then skipped.
/// </summary>
public class GameSettings : MonoSingleton<GameSettings>
{
    private const string MINIMUM_VERSION_KEY = "minimumVersion";
    private const string CURRENT_VERSION_KEY = "currentVersion";

    public float loadTimeout = 10f;

    private bool isLoading;

    public bool IsLoaded { get; private set; }
    public int MinimumVersion { get; private set; }
    public int CurrentVersion { get; private set; }

    /// <summary>The platform name the server's functions expect.</summary>
    public string Platform
    {
        get
        {
#if UNITY_IOS
            return "ios";
#else
            return "android";
#endif
        }
    }

    /// <summary>
    /// Fetches the remote config, waiting at most loadTimeout seconds, then calls back with
    /// whether the settings were loaded. A second call while one is running waits for it.
    /// Version keys are read per platform first ("minimumVersion_android"), then shared
    /// ("minimumVersion"); a missing key leaves 0, which never asks for an update.
    /// </summary>
    public IEnumerator LoadSettingsCoroutine(Action<bool> callback)
    {
        if (isLoading)
        {
            while (isLoading)
            {
                yield return null;
            }
        }
        else
        {
            isLoading = true;

            Task<ParseConfig> task = null;
            try
            {
                task = ParseConfig.GetAsync();
            }
            catch (Exception e)
            {
                Debug.LogWarning("GameSettings: config request failed: " + e.Message);
            }

            if (task != null)
            {
                var timeout = new Timeout(loadTimeout, true);
                while (!task.IsCompleted && !timeout.HasReached)
                {
                    yield return null;
                }

                if (ParseUtils.CheckTaskSuccess("LoadSettingsCoroutine", task, timeout))
                {
                    ParseConfig config = task.Result;
                    MinimumVersion = ReadVersion(config, MINIMUM_VERSION_KEY);
                    CurrentVersion = ReadVersion(config, CURRENT_VERSION_KEY);
                    IsLoaded = true;
                }
            }

            isLoading = false;
        }

        if (callback != null)
        {
            callback(IsLoaded);
        }
    }

    private int ReadVersion(ParseConfig config, string key)
    {
        object value;
        if (config.TryGetValue(key + "_" + Platform, out value) || config.TryGetValue(key, out value))
        {
            try
            {
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                Debug.LogWarningFormat("GameSettings: {0} is not a number: {1}", key, value);
            }
        }
        return 0;
    }
}
