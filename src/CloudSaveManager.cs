using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Parse;
using UnityEngine;

/// <summary>
/// Keeps the player's save in the cloud: signs in to the game server (with the game-service account,
/// or anonymously), uploads the local save each time the game saves while cloud save is enabled,
/// and on a check compares the cloud copy with the local one and keeps the right one. A cloud save
/// is one "CloudSaves" row per user (user, data, saveVersion). Requests are polled in coroutines,
/// so every callback runs on the main thread.
/// </summary>
public class CloudSaveManager : MonoSingleton<CloudSaveManager>
{
    public enum CloudResult
    {
        /// <summary>Local and cloud saves agree (the local one was uploaded when needed).</summary>
        SUCCESS,
        /// <summary>The local save was replaced by the cloud one; the game must load it again.</summary>
        REQUIRE_RESTART,
        /// <summary>The signed-in account is not the device's game-service account any more; its
        /// progress was kept in its own cloud save, and it must be signed out.</summary>
        ACCOUNT_INVALID_MERGED,
        NOT_LOGGED_IN,
        CONNECTION_FAILED,
        AUTHENTICATION_FAILED,
        /// <summary>The player kept the local progress instead of changing account.</summary>
        CANCELED,
    }

    private const string CLOUD_SAVE_CLASS = "CloudSaves";
    private const string GAME_SERVICE_PREFIX = "gs_";
    private const string ANONYMOUS_PREFIX = "anon_";
    private const float REQUEST_TIMEOUT = 15f;
    // The account the local save was last synced with, and that cloud copy's UpdatedAt (ticks).
    private const string PREFS_OWNER = "CloudSaveOwner";
    private const string PREFS_SYNCED_AT = "CloudSaveSyncedAt";
    // When the local save was last written (server time, ticks).
    private const string PREFS_LOCAL_TIME = "CloudSaveLocalTime";
    // This device's anonymous account.
    private const string PREFS_ANONYMOUS_NAME = "CloudSaveAnonymousName";
    private const string PREFS_ANONYMOUS_PASS = "CloudSaveAnonymousPass";

    private SaveGameSystem watchedSaveSystem;
    private ParseObject cloudRow;
    private string cloudRowUserId;
    private string pendingUpload;
    private bool isUploading;
    private int runningFlows;

    public bool IsCloudSaveEnabled { get; set; }

    public bool IsUserLoggedIn
    {
        get { return ParseUser.CurrentUser != null; }
    }

    /// <summary>The signed-in user's id on the game server, or an empty string.</summary>
    public string UserId
    {
        get { return IsUserLoggedIn ? ParseUser.CurrentUser.ObjectId ?? string.Empty : string.Empty; }
    }

    protected override void init()
    {
        base.init();
        WatchSaveSystem();
    }

    private void Update()
    {
        WatchSaveSystem();
        if (pendingUpload != null && !isUploading && runningFlows == 0 && IsCloudSaveEnabled && IsUserLoggedIn)
        {
            StartCoroutine(UploadPendingCoroutine());
        }
    }

    private void OnDestroy()
    {
        if (watchedSaveSystem != null)
        {
            watchedSaveSystem.OnGameSaved -= GameSavedHandler;
        }
    }

    #region Public calls

    /// <summary>
    /// Compares the signed-in account's cloud save with <paramref name="saveData"/> (the local save)
    /// and keeps the right one: the newer one wins, the local one is uploaded or the cloud one is
    /// written locally (REQUIRE_RESTART).
    /// </summary>
    public void CheckCloudData(string saveData, Action<CloudResult> callback)
    {
        StartCoroutine(RunFlow(done => CheckFlow(saveData, done), callback));
    }

    /// <summary>Signs in to the game server with the device's game-service account and syncs the save.</summary>
    public void LoginWithGameService(Action<CloudResult> callback)
    {
        StartCoroutine(RunFlow(done => LoginFlow(SaveGameSystem.Instance.GetSaveData(), done), callback));
    }

    /// <summary>Signs in with this device's anonymous account (created on first use); SUCCESS at once when signed in.</summary>
    public void SignInAsAnonymous(Action<CloudResult> callback)
    {
        StartCoroutine(RunFlow(AnonymousFlow, callback));
    }

    /// <summary>Signs out of the game server; cloud save stops.</summary>
    public void Logout(Action<CloudResult> callback)
    {
        StartCoroutine(RunFlow(LogoutFlow, callback));
    }

    /// <summary>
    /// Answer to a game-service sign-in made by the player during play: switches the cloud save to
    /// that account; when its cloud progress replaces the local one the game restarts.
    /// </summary>
    public void GameAgentLoginHandler(GSCode code)
    {
        string account = GameServiceAccount();
        if (code != GSCode.SUCCESS || account == null || runningFlows > 0 || IsGameServiceUser(account))
        {
            return;
        }

        bool wasEnabled = IsCloudSaveEnabled;
        IsCloudSaveEnabled = false;
        LoginWithGameService(result =>
        {
            IsCloudSaveEnabled = result == CloudResult.SUCCESS || result == CloudResult.REQUIRE_RESTART
                || (result == CloudResult.CANCELED && wasEnabled && IsUserLoggedIn);
            if (result == CloudResult.REQUIRE_RESTART)
            {
                RequestRestart();
            }
        });
    }

    #endregion

    #region Flows

    private IEnumerator RunFlow(Func<Action<CloudResult>, IEnumerator> flow, Action<CloudResult> callback)
    {
        runningFlows++;
        while (isUploading)
        {
            yield return null;
        }

        CloudResult result = CloudResult.CONNECTION_FAILED;
        yield return flow(r => result = r);
        runningFlows--;

        if (callback != null)
        {
            callback(result);
        }
    }

    private IEnumerator CheckFlow(string localData, Action<CloudResult> done)
    {
        if (!IsUserLoggedIn)
        {
            done(CloudResult.NOT_LOGGED_IN);
            yield break;
        }

        string account = GameServiceAccount();
        bool isOtherAccount = account != null && !IsGameServiceUser(account);
        if (isOtherAccount && !Username().StartsWith(GAME_SERVICE_PREFIX, StringComparison.Ordinal))
        {
            // An anonymous account while the game service is signed in: the progress moves to the
            // service account.
            yield return LoginFlow(localData, done);
            yield break;
        }

        ParseObject row = null;
        Exception error = null;
        yield return FindRow(r => row = r, e => error = e);
        if (error != null)
        {
            done(Failure(error));
            yield break;
        }

        if (isOtherAccount)
        {
            // The device is signed in to another service account: this account keeps its progress
            // in its own cloud save and is signed out by the caller.
            CloudResult kept = CloudResult.CONNECTION_FAILED;
            yield return Resolve(row, localData, true, r => kept = r);
            done(kept == CloudResult.SUCCESS ? CloudResult.ACCOUNT_INVALID_MERGED : kept);
            yield break;
        }

        yield return Resolve(row, localData, false, done);
    }

    private IEnumerator LoginFlow(string localData, Action<CloudResult> done)
    {
        string account = GameServiceAccount();
        if (account == null)
        {
            done(CloudResult.AUTHENTICATION_FAILED);
            yield break;
        }

        Exception error = null;
        string previousSession = IsUserLoggedIn ? ParseUser.CurrentUser.SessionToken : null;
        if (!IsGameServiceUser(account))
        {
            string name = GAME_SERVICE_PREFIX + account;
            string password = ServicePassword(account);
            yield return TimeoutHelper.AwaitTask(ParseUser.LogInAsync(name, password), REQUEST_TIMEOUT, e => error = e);
            if (IsNotFound(error))
            {
                // First sign-in of this service account: it gets its own game-server account.
                error = null;
                ParseUser user = new ParseUser { Username = name, Password = password };
                yield return TimeoutHelper.AwaitTask(user.SignUpAsync(), REQUEST_TIMEOUT, e => error = e);
            }
            if (error != null)
            {
                done(Failure(error));
                yield break;
            }
            ForgetAccountState();
        }

        ParseObject row = null;
        yield return FindRow(r => row = r, e => error = e);
        if (error != null)
        {
            done(Failure(error));
            yield break;
        }

        string cloudData = CloudData(row);
        bool isLocalOwned = PlayerPrefs.GetString(PREFS_OWNER) == UserId;
        if (!isLocalOwned && !string.IsNullOrEmpty(localData) && !string.IsNullOrEmpty(cloudData) && cloudData != localData)
        {
            // Local progress from another account (or none) against this account's own: the player
            // chooses. With no pop-up to ask (loading screen), the account's progress is taken.
            bool? change = null;
            ChangeAccountPopUp popUp = MonoSingleton<UIManager>.isInstanceReady
                ? PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.CHANGE_ACCOUNT) as ChangeAccountPopUp
                : null;
            if (popUp == null)
            {
                change = true;
            }
            else
            {
                UIManager.Instance.ShowChangeAccountPopUp(() =>
                {
                    change = true;
                    popUp.HidePopUp();
                }, () => change = false);
                while (change == null && popUp != null)
                {
                    yield return null;
                }
            }

            if (change == true)
            {
                Download(row);
                done(CloudResult.REQUIRE_RESTART);
            }
            else
            {
                // The player keeps the local progress: back to the previous account, if any.
                ParseUser.LogOut();
                ForgetAccountState();
                if (previousSession != null)
                {
                    yield return TimeoutHelper.AwaitTask(ParseUser.BecomeAsync(previousSession), REQUEST_TIMEOUT, e => error = e);
                }
                done(CloudResult.CANCELED);
            }
            yield break;
        }

        yield return Resolve(row, localData, false, done);
    }

    private IEnumerator AnonymousFlow(Action<CloudResult> done)
    {
        if (IsUserLoggedIn)
        {
            done(CloudResult.SUCCESS);
            yield break;
        }

        Exception error = null;
        string name = PlayerPrefs.GetString(PREFS_ANONYMOUS_NAME);
        string password = PlayerPrefs.GetString(PREFS_ANONYMOUS_PASS);
        if (!string.IsNullOrEmpty(name))
        {
            yield return TimeoutHelper.AwaitTask(ParseUser.LogInAsync(name, password), REQUEST_TIMEOUT, e => error = e);
            if (!IsNotFound(error))
            {
                done(error == null ? CloudResult.SUCCESS : Failure(error));
                yield break;
            }
        }

        // No account yet on this device (or it is gone from the server): a new one with random credentials.
        name = ANONYMOUS_PREFIX + Guid.NewGuid().ToString("N");
        password = Guid.NewGuid().ToString("N");
        error = null;
        yield return TimeoutHelper.AwaitTask(new ParseUser { Username = name, Password = password }.SignUpAsync(), REQUEST_TIMEOUT, e => error = e);
        if (error != null)
        {
            done(Failure(error));
            yield break;
        }
        PlayerPrefs.SetString(PREFS_ANONYMOUS_NAME, name);
        PlayerPrefs.SetString(PREFS_ANONYMOUS_PASS, password);
        PlayerPrefs.Save();
        ForgetAccountState();
        done(CloudResult.SUCCESS);
    }

    private IEnumerator LogoutFlow(Action<CloudResult> done)
    {
        IsCloudSaveEnabled = false;
        Exception error = null;
        yield return TimeoutHelper.AwaitTask(ParseUser.LogOutAsync(), REQUEST_TIMEOUT, e => error = e);
        ForgetAccountState();
        done(error == null ? CloudResult.SUCCESS : CloudResult.CONNECTION_FAILED);
    }

    /// <summary>
    /// Keeps the right copy of the save. Same data: nothing to do. The cloud copy is taken when the
    /// local save is empty, when it was made by a newer game version, or when another device
    /// uploaded since the last sync and its UpdatedAt is later than the local save; otherwise the
    /// local save is uploaded. With <paramref name="uploadOnly"/> a cloud copy is never taken.
    /// </summary>
    private IEnumerator Resolve(ParseObject row, string localData, bool uploadOnly, Action<CloudResult> done)
    {
        string cloudData = CloudData(row);
        if (string.IsNullOrEmpty(localData) && string.IsNullOrEmpty(cloudData) || cloudData == localData)
        {
            MarkSynced(row);
            done(CloudResult.SUCCESS);
            yield break;
        }

        bool takeCloud;
        int currentVersion = SaveGameSystem.Instance.CurrentGameDataVersion;
        int cloudVersion;
        if (string.IsNullOrEmpty(cloudData))
        {
            takeCloud = false;
        }
        else if (string.IsNullOrEmpty(localData)
            || (currentVersion >= 0 && row.TryGetValue("saveVersion", out cloudVersion) && cloudVersion > currentVersion))
        {
            takeCloud = true;
        }
        else
        {
            bool isKnownCopy = PlayerPrefs.GetString(PREFS_OWNER) == UserId && PlayerPrefs.GetString(PREFS_SYNCED_AT) == Stamp(row.UpdatedAt);
            takeCloud = !isKnownCopy && row.UpdatedAt.HasValue && Utc(row.UpdatedAt.Value) > ReadTime(PREFS_LOCAL_TIME);
        }

        if (takeCloud)
        {
            if (!uploadOnly)
            {
                Download(row);
            }
            done(uploadOnly ? CloudResult.SUCCESS : CloudResult.REQUIRE_RESTART);
            yield break;
        }

        Exception error = null;
        yield return Upload(row, localData, e => error = e);
        done(error == null ? CloudResult.SUCCESS : Failure(error));
    }

    #endregion

    #region Save rows

    private void WatchSaveSystem()
    {
        SaveGameSystem saveSystem = SaveGameSystem.Instance;
        if (saveSystem == watchedSaveSystem)
        {
            return;
        }
        if (watchedSaveSystem != null)
        {
            watchedSaveSystem.OnGameSaved -= GameSavedHandler;
        }
        watchedSaveSystem = saveSystem;
        watchedSaveSystem.OnGameSaved += GameSavedHandler;
    }

    private void GameSavedHandler()
    {
        PlayerPrefs.SetString(PREFS_LOCAL_TIME, Stamp(MonoSingleton<TimeManager>.Instance.ServerUtcTime));
        if (IsCloudSaveEnabled && IsUserLoggedIn)
        {
            // Uploaded from Update; saves made meanwhile replace it, so only the latest goes up.
            pendingUpload = watchedSaveSystem.LastSaveGameData;
        }
    }

    private IEnumerator UploadPendingCoroutine()
    {
        isUploading = true;
        string data = pendingUpload;
        pendingUpload = null;
        string userId = UserId;

        Exception error = null;
        ParseObject row = cloudRowUserId == userId ? cloudRow : null;
        if (row == null)
        {
            yield return FindRow(r => row = r, e => error = e);
        }
        if (error == null && userId == UserId && IsCloudSaveEnabled)
        {
            yield return Upload(row, data, e => error = e);
        }
        if (error != null)
        {
            Debug.LogWarning("CloudSaveManager: upload failed, retried at the next save. " + error.Message);
        }
        isUploading = false;
    }

    private IEnumerator FindRow(Action<ParseObject> found, Action<Exception> failed)
    {
        string userId = UserId;
        Task<ParseObject> task = new ParseQuery<ParseObject>(CLOUD_SAVE_CLASS)
            .WhereEqualTo("user", ParseUser.CurrentUser)
            .OrderByDescending("updatedAt")
            .FirstOrDefaultAsync();
        Exception error = null;
        yield return TimeoutHelper.AwaitTask(task, REQUEST_TIMEOUT, e => error = e);
        if (error != null)
        {
            failed(error);
            yield break;
        }
        cloudRow = task.Result;
        cloudRowUserId = userId;
        found(task.Result);
    }

    private IEnumerator Upload(ParseObject row, string data, Action<Exception> done)
    {
        ParseUser user = ParseUser.CurrentUser;
        if (user == null)
        {
            done(new ParseException(ParseException.ErrorCode.SessionMissing, "Not signed in."));
            yield break;
        }
        if (row == null)
        {
            row = new ParseObject(CLOUD_SAVE_CLASS);
            row["user"] = user;
        }
        row["data"] = data;
        row["saveVersion"] = SaveGameSystem.Instance.CurrentGameDataVersion;

        Exception error = null;
        yield return TimeoutHelper.AwaitTask(row.SaveAsync(), REQUEST_TIMEOUT, e => error = e);
        if (error == null && user == ParseUser.CurrentUser)
        {
            cloudRow = row;
            cloudRowUserId = user.ObjectId;
            MarkSynced(row);
        }
        done(error);
    }

    /// <summary>Writes the cloud copy as the local save; it takes effect at the next load.</summary>
    private void Download(ParseObject row)
    {
        pendingUpload = null;
        SaveGameSystem.Instance.SetSaveData(CloudData(row));
        PlayerPrefs.SetString(PREFS_LOCAL_TIME, Stamp(row.UpdatedAt));
        MarkSynced(row);
    }

    private void MarkSynced(ParseObject row)
    {
        PlayerPrefs.SetString(PREFS_OWNER, UserId);
        PlayerPrefs.SetString(PREFS_SYNCED_AT, row != null ? Stamp(row.UpdatedAt) : string.Empty);
        PlayerPrefs.Save();
    }

    /// <summary>Drops what belonged to the previous account (cached row, queued upload).</summary>
    private void ForgetAccountState()
    {
        cloudRow = null;
        cloudRowUserId = null;
        pendingUpload = null;
    }

    #endregion

    #region Helpers

    private void RequestRestart()
    {
        // The local save now holds the account's cloud progress: the running game must not save
        // over it before it restarts.
        SaveGameSystem.Instance.IsSaveEnabled = false;
        PluginAgent.Instance.callDialogBox(Evmevan.Language.Get("ui_dialog_restart_title", "Game"),
            Evmevan.Language.Get("ui_dialog_restart_message", "Game"), Evmevan.Language.Get("ui_text_ok", "Game"),
            Application.Quit, false);
    }

    private static CloudResult Failure(Exception error)
    {
        ParseException parseError = error as ParseException;
        if (parseError != null && (parseError.Code == ParseException.ErrorCode.InvalidSessionToken
            || parseError.Code == ParseException.ErrorCode.SessionMissing
            || parseError.Code == ParseException.ErrorCode.ObjectNotFound))
        {
            return CloudResult.AUTHENTICATION_FAILED;
        }
        return CloudResult.CONNECTION_FAILED;
    }

    private static bool IsNotFound(Exception error)
    {
        ParseException parseError = error as ParseException;
        return parseError != null && parseError.Code == ParseException.ErrorCode.ObjectNotFound;
    }

    /// <summary>The game-service account the device is signed in to, or null.</summary>
    private static string GameServiceAccount()
    {
        string account = GameAgent.Instance.isLogined() ? GameAgent.Instance.getAccountId() : null;
        return string.IsNullOrEmpty(account) ? null : account;
    }

    private static string Username()
    {
        return ParseUser.CurrentUser != null ? ParseUser.CurrentUser.Username ?? string.Empty : string.Empty;
    }

    private static bool IsGameServiceUser(string account)
    {
        return Username() == GAME_SERVICE_PREFIX + account;
    }

    /// <summary>The game-server password of a game-service account, derived from its id.</summary>
    private static string ServicePassword(string account)
    {
        using (SHA256 sha = SHA256.Create())
        {
            return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes("cloudsave|" + account))).Replace("-", string.Empty);
        }
    }

    private static string CloudData(ParseObject row)
    {
        string data;
        return row != null && row.TryGetValue("data", out data) ? data : null;
    }

    private static string Stamp(DateTime? time)
    {
        return time.HasValue ? Utc(time.Value).Ticks.ToString() : string.Empty;
    }

    private static DateTime Utc(DateTime time)
    {
        return time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : DateTime.SpecifyKind(time, DateTimeKind.Utc);
    }

    private static DateTime ReadTime(string key)
    {
        long ticks;
        return long.TryParse(PlayerPrefs.GetString(key), out ticks) ? new DateTime(ticks, DateTimeKind.Utc) : DateTime.MinValue;
    }

    #endregion
}
