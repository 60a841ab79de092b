using System;
using System.Collections;
using System.Globalization;
using System.Threading.Tasks;
using Parse;
using UnityEngine;

/// <summary>
/// Settings the game reads from the game server at loading: the lowest version code still allowed
/// to play (MinimumVersion) and the newest one released (CurrentVersion). They are the row of the
/// server class "GameSettings" whose "platform" is this platform ("minimumVersion",
/// "currentVersion"). IsLoaded stays false when the server could not be reached in time, and the
/// version checks are then skipped.
/// </summary>
public class GameSettings : MonoSingleton<GameSettings>
{
    private const string SETTINGS_CLASS_NAME = "GameSettings";
    private const string PLATFORM_KEY = "platform";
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
    /// Fetches the settings, waiting at most loadTimeout seconds, then calls back with whether
    /// they were loaded. A second call while one is running waits for it. A missing row or key
    /// gives 0, which never asks for an update.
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

            Task<ParseObject> task = null;
            try
            {
                task = ParseObject.GetQuery(SETTINGS_CLASS_NAME).WhereEqualTo(PLATFORM_KEY, Platform).FirstOrDefaultAsync();
            }
            catch (Exception e)
            {
                Debug.LogWarning("GameSettings: settings request failed: " + e.Message);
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
                    ParseObject settings = task.Result;
                    MinimumVersion = ReadVersion(settings, MINIMUM_VERSION_KEY);
                    CurrentVersion = ReadVersion(settings, CURRENT_VERSION_KEY);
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

    private static int ReadVersion(ParseObject settings, string key)
    {
        object value;
        if (settings != null && settings.TryGetValue(key, out value) && value != null)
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
