/*
 * Tracks one player's part in a timed, server-hosted tournament. It asks a Parse cloud function
 * when joining opens, joins a room, uploads progress, pulls the room ranking and stores its state
 * through the save-game system. Public entry points check connectivity, login and in-flight flags,
 * then start coroutines that poll a Parse task each frame until it completes or a timeout expires,
 * and report a ServerResult through a callback. The room and room-player records are cached in
 * fields and fetched again when missing. Update derives the tournament status from those records
 * and server time on every frame and raises events when the status changes. Progress that cannot
 * be sent is kept as a pending upload and retried later, while trophies and tier settings drive
 * tier promotion.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Parse;
using System.Linq;
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;

/// <summary>
/// A singleton component that registers itself in init as the save-game handler under the key
/// "Tournament", so GetSaveGameData and LoadSaveGameData are called by that system rather than by
/// code in this class.
/// </summary>
public class TournamentManager : MonoSingleton<TournamentManager>, ISaveGameDataHandler
{
    #region Constants and Variables
    public const int MAX_UPLOAD_GAP = 50;
    /// <summary>
    /// Attempt limit shared by the join loop and the room and room-player lookups; because those
    /// loops test `count++ &lt; AUTO_RETRY_COUNT`, each runs its body at most three times.
    /// </summary>
    private const int AUTO_RETRY_COUNT = 3;

    /// <summary>
    /// This user's entry in the current room. Its ObjectId names the row that uploads update, and
    /// its joinRoomTime sets the player end time. JoinTournamentCoroutine and ResetTournament set
    /// it to null so the next lookup fetches it again.
    /// </summary>
    private ParseObject tournamentRoomPlayer;
    /// <summary>
    /// The cached room record. TournamentEndTime and TournamentDate read from it and fall back to
    /// DateTime.MaxValue while it is null.
    /// </summary>
    private ParseObject tournamentRoom;

    //Parameters to manage requests
    private bool isUploadInProgress = false;
    /// <summary>
    /// Set by RetrieveTournamentRoomPlayersRanking and cleared on every exit of the ranking
    /// coroutine, including the run started after a join, which never set it.
    /// </summary>
    private bool isRetrieveInProgress = false;
    /// <summary>
    /// Blocks a second time check while one is running; the coroutine sets it itself and clears it
    /// on each of its exit paths.
    /// </summary>
    private bool isCheckingTimeForTournament = false;

    //Parameters for tournament settings
    private int playerTier;
    /// <summary>
    /// Counts AddTrophy calls since the trophy value last got a fresh crypto key; it goes back to 0
    /// after the fifth call.
    /// </summary>
    private int trophiesSetCount;

    //Parameters related to ranking
    private int playerCurrentRankingIndex = 0;

    /// <summary>
    /// The defaults (end at MinValue, start at MaxValue) make IsTournamentAvailableForJoin false
    /// until a successful time check replaces them.
    /// </summary>
    private DateTime tournamentJoinEndTime = DateTime.MinValue;
    private DateTime tournamentJoinStartTime = DateTime.MaxValue;
    /// <summary>
    /// Null until a room-player record with joinRoomTime is read or a save is loaded; once set, it
    /// holds that join time plus 24 hours.
    /// </summary>
    private DateTime? _tournamentPlayerEndTime;

    /// <summary>
    /// string.Empty means the player is not in a room; a join sets it and ResetTournament clears
    /// it.
    /// </summary>
    private string _tournamentId = string.Empty;

    /// <summary>
    /// An ObscuredInt from the anti-cheat library keeps the value encrypted in memory; AddTrophy
    /// changes its key every fifth call.
    /// </summary>
    private ObscuredInt trophies;

    /// <summary>
    /// Progress that the server has not yet confirmed. Most writes go through
    /// PendingUploadProgress, whose setter keeps the higher value, but loading a save and
    /// ResetTournament assign this field directly.
    /// </summary>
    private TournamentUploadProgressData pendingUploadProgress;

    /// <summary>
    /// Filled in init from allTiers and keyed by tier number; Dictionary.Add throws if two entries
    /// share a tier number.
    /// </summary>
    private Dictionary<int, TournamentTierSettings> allTiersDictionary = new Dictionary<int, TournamentTierSettings>();

    /// <summary>
    /// Rebuilt only after a ranking query succeeds, so a failed query leaves the previous ranking
    /// in place.
    /// </summary>
    private List<TournamentRankingData> rankingDataList = new List<TournamentRankingData>();
    /// <summary>
    /// The player's ranking entry and its neighbours, copied out of rankingDataList by
    /// CachePlayerAdjacentRankingData.
    /// </summary>
    private List<TournamentRankingData> adjacentRankingDataList = new List<TournamentRankingData>();
    #endregion

    public int defaultMaxPlayersPerRoom;
    /// <summary>
    /// The promotion ladder in array order: index 0 is the default tier, and GetNextTierSettings
    /// and ConvertFromOldTier walk forward through it, so minimumTrophies should grow with the
    /// index.
    /// </summary>
    public TournamentTierSettings[] tiers;
    /// <summary>
    /// Source for GetTierSettings; a tier number missing here resolves to the default tier, with a
    /// warning logged.
    /// </summary>
    public TournamentTierSettings[] allTiers;

    /// <summary>
    /// Raised by SetJoinedTournament, not by a successful join request, so callers decide when the
    /// player counts as joined.
    /// </summary>
    public event Action OnJoinTournament;
    /// <summary>
    /// Raised by both LeaveTournament and ResetTournament.
    /// </summary>
    public event Action OnLeaveTournament;
    public event Action OnTournamentTimeUpdated;
    /// <summary>
    /// Update raises this and OnTournamentEnded once each time the status changes to the matching
    /// value, not on every frame.
    /// </summary>
    public event Action OnPlayerTournamentEnded;
    public event Action OnTournamentEnded;
    public event Action OnRankingUpdated;

    /// <summary>
    /// Code in this class only ever sets this to true, on end transitions and on leaving; clearing
    /// it is left to the code that shows the alert.
    /// </summary>
    public bool showAlert = true;

    #region Getter Setter
    public PlayerStatus CurrentPlayerStatus { get; set; }
    public TournamentStatus CurrentTournamentStatus { get; private set; }

    /// <summary>
    /// Reads the status that Update last set, so it can lag behind the clock by up to one frame.
    /// </summary>
    public bool IsPlayerTournamentActive
    {
        get
        {
            return CurrentPlayerStatus == PlayerStatus.Joined && CurrentTournamentStatus == TournamentStatus.InProgress;
        }
    }

    public List<TournamentRankingData> RankingsList
    {
        get { return rankingDataList; }
    }

    public List<TournamentRankingData> AdjacentRankingList
    {
        get { return adjacentRankingDataList; }
    }

    public int PlayerCurrentRankingIndex
    {
        get { return playerCurrentRankingIndex; }
    }

    public DateTime? LastRankingUpdateTime { get; private set; }

    public DateTime TournamentJoinEndTime
    {
        get { return tournamentJoinEndTime; }
    }

    public DateTime TournamentJoinStartTime
    {
        get { return tournamentJoinStartTime; }
    }

    /// <summary>
    /// Both ends are inclusive. Example: with a start ten seconds ago and an end an hour from now,
    /// the current server time lies inside the window and this returns true.
    /// </summary>
    public bool IsTournamentAvailableForJoin
    {
        get
        {
            if (tournamentJoinStartTime.CompareTo(TimeManager.Instance.ServerUtcTime) <= 0 && tournamentJoinEndTime.CompareTo(TimeManager.Instance.ServerUtcTime) >= 0)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Compares with string.Empty exactly, matching what ResetTournament writes.
    /// </summary>
    public bool HasTournamentRoomId
    {
        get
        {
            return _tournamentId != string.Empty;
        }
    }

    /// <summary>
    /// TournamentPlayerEndTime falls back to MinValue, so this reads true while the end time is
    /// unknown; the upload paths and Update check HasValueForTournamentPlayerEndTime first.
    /// </summary>
    public bool HasPlayerTournamentEnded
    {
        get
        {
            return TimeManager.Instance.ServerUtcTime.CompareTo(TournamentManager.Instance.TournamentPlayerEndTime) > 0;
        }
    }

    /// <summary>
    /// TournamentEndTime falls back to MaxValue, so this stays false until the room record is
    /// cached.
    /// </summary>
    public bool HasTournamentEnded
    {
        get
        {
            return TimeManager.Instance.ServerUtcTime.CompareTo(TournamentManager.Instance.TournamentEndTime) > 0;
        }
    }

    public string TournamentRoomId
    {
        get { return _tournamentId; }
    }

    public DateTime TournamentPlayerEndTime
    {
        get
        {
            if (_tournamentPlayerEndTime != null)
            {
                return _tournamentPlayerEndTime.Value;
            }

            return DateTime.MinValue;
        }
    }

    public DateTime TournamentEndTime
    {
        get
        {
            DateTime endTime;
            // TryGetValue returns false when the field is missing or cannot be read as a DateTime,
            // and the MaxValue fallback is used then.
            if (tournamentRoom != null && tournamentRoom.TryGetValue<DateTime>("tournamentEndTime", out endTime))
            {
                return endTime;
            }

            return DateTime.MaxValue;
        }
    }

    public DateTime TournamentDate
    {
        get
        {
            DateTime endTime;
            if (tournamentRoom != null && tournamentRoom.TryGetValue<DateTime>("tournamentDate", out endTime))
            {
                return endTime;
            }

            return DateTime.MaxValue;
        }
    }

    public bool HasValueForTournamentPlayerEndTime
    {
        get { return _tournamentPlayerEndTime != null; }
    }

    /// <summary>
    /// True whenever the room record is cached, even if the record lacks the field; the getter then
    /// returns its fallback.
    /// </summary>
    public bool HasValueForTournamentEndTime
    {
        get { return tournamentRoom != null; }
    }

    public bool HasValueForTournamentDate
    {
        get { return tournamentRoom != null; }
    }

    /// <summary>
    /// Reflects only the device's network state; a request can still fail, so every call also
    /// handles faults and timeouts.
    /// </summary>
    public bool IsConnectionReachable
    {
        get
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }
    }

    public bool IsUserLoggedIn
    {
        get
        {
            // JoinTournament signs in anonymously when this is false, so it normally holds after a
            // successful join.
            return ParseUser.CurrentUser != null;
        }
    }

    public TournamentUploadProgressData PendingUploadProgress
    {
        get
        {
            return pendingUploadProgress;
        }
        // Keeps the furthest progress. Example: with 120 pending, assigning 100 keeps 120 and
        // assigning 150 replaces it. Assigning null, or assigning anything while none is held,
        // always takes effect.
        set
        {
            if (pendingUploadProgress != null && value != null)
            {
                if (pendingUploadProgress.progress < value.progress)
                {
                    pendingUploadProgress = value;
                }
            }
            else
            {
                pendingUploadProgress = value;
            }
        }
    }

    public bool HasPendingUploadProgress
    {
        get
        {
            return PendingUploadProgress != null;
        }
    }

    /// <summary>
    /// The highest progress the server is known to hold. A join sets it to the starting progress,
    /// and successful uploads and ranking results raise it; uploads at or below it are skipped
    /// without a request.
    /// </summary>
    public int HighestUploadedProgress { get; private set; }

    public bool IsRetrieveInProgress
    {
        get
        {
            return isRetrieveInProgress;
        }
    }

    public bool IsUploadInProgress
    {
        get
        {
            return isUploadInProgress;
        }
    }

    public int PlayerTier
    {
        get
        {
            return playerTier;
        }
    }

    public int PlayerTrophies
    {
        get
        {
            // The implicit conversion from ObscuredInt decrypts the value into a plain int.
            return trophies;
        }
    }

    /// <summary>
    /// The counters passed with the most recent UpdateTournamentRoomPlayer call, kept so they
    /// survive a save and load.
    /// </summary>
    public ObscuredInt WarpCount { get; private set; }
    public ObscuredInt ChargeCount { get; private set; }
    public ObscuredInt SuperChargeCount { get; private set; }

    /// <summary>
    /// Left comes from LeaveTournament; NotJoined comes from init and ResetTournament.
    /// </summary>
    public enum PlayerStatus { NotJoined, Joined, Left };
    /// <summary>
    /// NotStarted means no room id is set, not that a scheduled start time is still ahead.
    /// </summary>
    public enum TournamentStatus { NotStarted, InProgress, PlayerEnded, TournamentEnded };
    /// <summary>
    /// FAILED, NO_INTERNET and UPLOAD_IN_PROGRESS follow SUCCESS implicitly as 2, 3 and 4. Server
    /// statusCode numbers are cast straight to this enum and passed to callbacks, so the explicit
    /// values must match what the server sends.
    /// </summary>
    public enum ServerResult { NONE = -2, CHEATER = -1, SERVER_ERROR = 0, SUCCESS = 1, FAILED, NO_INTERNET, UPLOAD_IN_PROGRESS, FEATURE_NOT_AVAILABLE = 401, VERSION_MISMATCH = 402 }

    /// <summary>
    /// One row of the ranking. Equal progress shares a rank, and isSamePlayer marks the current
    /// user's row.
    /// </summary>
    public class TournamentRankingData
    {
        public int rank;
        public string playerName;
        public int progress;
        public bool isSamePlayer;
        public int trophies;
    }

    /// <summary>
    /// A progress snapshot for upload. The two shorter constructors default warpMultiplier to 1;
    /// Json.NET uses the parameterless one when a save is loaded, so a stored record that lacks
    /// warpMultiplier also gets 1.
    /// </summary>
    public class TournamentUploadProgressData
    {
        public int progress;
        public int warpCount;
        public int warpDistance;
        public float warpMultiplier;
        public int chargeCount;
        public int superChargeCount;

        public TournamentUploadProgressData()
        {
            warpMultiplier = 1;
        }

        public TournamentUploadProgressData(int progress)
        {
            this.progress = progress;
            this.warpMultiplier = 1;
        }

        public TournamentUploadProgressData(int progress, int warpCount, int warpDistance, float warpMultiplier, int chargeCount, int superChargeCount)
        {
            this.progress = progress;
            this.warpCount = warpCount;
            this.warpDistance = warpDistance;
            this.warpMultiplier = warpMultiplier;
            this.chargeCount = chargeCount;
            this.superChargeCount = superChargeCount;
        }
    }
    #endregion

    #region Setup
    /// <summary>
    /// Sets defaults before any save is loaded. playerTier starts at tiers[0], and LoadSaveGameData
    /// later replaces it with the stored tier.
    /// </summary>
    protected override void init()
    {
        base.init();

        LastRankingUpdateTime = null;
        CurrentPlayerStatus = PlayerStatus.NotJoined;
        playerTier = GetDefaultTierSettings().tier;
        for (int i = 0; i < allTiers.Length; i++) { allTiersDictionary.Add(allTiers[i].tier, allTiers[i]); }

        SaveGameSystem.Instance.RegisterSaveGameData("Tournament", this);
    }

    /// <summary>
    /// Restores the cached records for a saved room id, fetching the player entry first and then
    /// the room, and then refreshes the join window. With no network it does nothing.
    /// </summary>
    public IEnumerator LoadAsyncCoroutine()
    {
        if (IsConnectionReachable)
        {
            if (HasTournamentRoomId)
            {
                if (tournamentRoomPlayer == null)
                {
                    yield return StartCoroutine(GetTournamentRoomPlayer(_tournamentId));
                }

                if (tournamentRoom == null)
                {
                    yield return StartCoroutine(GetTournamentRoom(_tournamentId));
                }
            }

            // Passes no callback. The coroutine raises isCheckingTimeForTournament itself, so a
            // public time check made during this run returns FAILED.
            yield return StartCoroutine(CheckTimeLeftToJoinTournamentCoroutine(null));
        }
    }

    void Update()
    {
        // Uses IsNullOrEmpty, so both null and an empty id count as having no room.
        if (string.IsNullOrEmpty(TournamentRoomId))
        {
            if (CurrentTournamentStatus != TournamentStatus.NotStarted)
            {
                CurrentTournamentStatus = TournamentStatus.NotStarted;
            }
        }
        else
        {
            // The player's 24-hour window is tested before the room's end, so once it has passed
            // the status stays PlayerEnded; TournamentEnded is reached only while the player end
            // time is unknown or still ahead. Without server time sync both tests are skipped and
            // the status becomes InProgress.
            if (TimeManager.Instance.IsServerTimeSync && HasValueForTournamentPlayerEndTime && HasPlayerTournamentEnded)
            {
                if (CurrentTournamentStatus != TournamentStatus.PlayerEnded)
                {
                    CurrentTournamentStatus = TournamentStatus.PlayerEnded;
                    showAlert = true;

                    if (OnPlayerTournamentEnded != null)
                    {
                        OnPlayerTournamentEnded();
                    }
                }
            }
            else if (TimeManager.Instance.IsServerTimeSync && HasTournamentEnded)
            {
                if (CurrentTournamentStatus != TournamentStatus.TournamentEnded)
                {
                    CurrentTournamentStatus = TournamentStatus.TournamentEnded;
                    showAlert = true;

                    if (OnTournamentEnded != null)
                    {
                        OnTournamentEnded();
                    }
                }
            }
            else
            {
                if (CurrentTournamentStatus != TournamentStatus.InProgress)
                {
                    CurrentTournamentStatus = TournamentStatus.InProgress;
                }
            }
        }
    }
    #endregion

    #region Tournament start time
    /// <summary>
    /// Rejects the call when offline or when a check is already running; otherwise the coroutine
    /// reports through the callback.
    /// </summary>
    public void CheckTimeLeftToJoinTournament(Action<ServerResult> callback)
    {
        if (!IsConnectionReachable)
        {
            if (callback != null)
            {
                callback(ServerResult.NO_INTERNET);
            }

            return;
        }

        if (isCheckingTimeForTournament)
        {
            if (callback != null)
            {
                callback(ServerResult.FAILED);
            }

            return;
        }

        isCheckingTimeForTournament = true;

        StartCoroutine(CheckTimeLeftToJoinTournamentCoroutine(callback));
    }

    /// <summary>
    /// Calls the cloud function with a 10 second wait. When the wait expires the task is abandoned,
    /// not cancelled, and any later result is ignored.
    /// </summary>
    private IEnumerator CheckTimeLeftToJoinTournamentCoroutine(Action<ServerResult> callback)
    {
        isCheckingTimeForTournament = true;

        var requestParams = new Dictionary<string, object>();
        requestParams.Add("platform", GameSettings.Instance.Platform);

        Task<string> task = ParseCloud.CallFunctionAsync<string>("getTournamentTime2", requestParams);

        Timeout timeout = TimeoutHelper.CreateTimeout(10.0f);

        while (!task.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        try
        {
            if (task.IsFaulted || task.IsCanceled || timeout.HasReached)
            {
                if (callback != null)
                {
                    callback(ServerResult.FAILED);
                    callback = null;
                }

                if (task.IsFaulted)
                {
                    Debug.LogWarning("CheckTimeLeftToJoinTournamentCoroutine Error " + task.Exception.InnerExceptions[0].Message);
                }

                isCheckingTimeForTournament = false;

                yield break;
            }

            // The reply is an encrypted string that SecureUtils turns into a key/value map; a
            // failure here lands in the catch below.
            var resultJson = SecureUtils.DecryptDictionary(task.Result);

            if (resultJson.ContainsKey("statusCode"))
            {
                // Convert.ToInt64 accepts whichever numeric type the JSON parser produced for the
                // code.
                var statusCode = (ServerResult)System.Convert.ToInt64(resultJson["statusCode"]);

                if (statusCode == ServerResult.SUCCESS)
                {
                    if (resultJson.ContainsKey("tournamentJoinStartTimeInSeconds"))
                    {
                        // The server sends offsets in seconds, which become absolute times from
                        // the server clock at the moment of receipt. Example: offsets 0 and 3600
                        // give a window that opens now and closes one hour later. A missing key
                        // keeps the previous value.
                        tournamentJoinStartTime = TimeManager.Instance.ServerUtcTime.AddSeconds(System.Convert.ToDouble(resultJson["tournamentJoinStartTimeInSeconds"]));
                    }

                    if (resultJson.ContainsKey("tournamentJoinEndTimeInSeconds"))
                    {
                        tournamentJoinEndTime = TimeManager.Instance.ServerUtcTime.AddSeconds(System.Convert.ToDouble(resultJson["tournamentJoinEndTimeInSeconds"]));
                    }
                }
                else
                {
                    if (callback != null)
                    {
                        callback(statusCode);
                        callback = null;
                    }

                    isCheckingTimeForTournament = false;

                    yield break;
                }
            }
            else
            {
                if (callback != null)
                {
                    callback(ServerResult.FAILED);
                    callback = null;
                }

                isCheckingTimeForTournament = false;

                yield break;
            }

            // The callback runs before OnTournamentTimeUpdated, so listeners of both see the new
            // window.
            if (callback != null)
            {
                callback(ServerResult.SUCCESS);
                callback = null;
            }

            if (OnTournamentTimeUpdated != null)
            {
                OnTournamentTimeUpdated();
            }

            isCheckingTimeForTournament = false;
        }
        catch (Exception)
        {
            if (callback != null)
            {
                callback(ServerResult.FAILED);
                callback = null;
            }
            isCheckingTimeForTournament = false;
        }
    }
    #endregion

    #region Join / Get / Update Tournament Queries
    /// <summary>
    /// Signs in anonymously first when no user is logged in and reports FAILED if that sign-in
    /// fails. A successful join stores the room id but does not change CurrentPlayerStatus;
    /// SetJoinedTournament does that.
    /// </summary>
    public void JoinTournament(int prestigeLevel, string playerName, int startingProgress, List<string> cheatAttempts, Action<ServerResult> callback)
    {
        if (!IsConnectionReachable)
        {
            if (callback != null)
            {
                callback(ServerResult.NO_INTERNET);
            }

            return;
        }

        if (!IsUserLoggedIn)
        {
            CloudSaveManager.Instance.SignInAsAnonymous((result) =>
            {
                if (result == CloudSaveManager.CloudResult.SUCCESS)
                {
                    StartCoroutine(JoinTournamentCoroutine(prestigeLevel, playerName, startingProgress, cheatAttempts, callback));
                }
                else
                {
                    if (callback != null)
                    {
                        callback(ServerResult.FAILED);
                        callback = null;
                    }
                }
            });
        }
        else
        {
            StartCoroutine(JoinTournamentCoroutine(prestigeLevel, playerName, startingProgress, cheatAttempts, callback));
        }
    }

    /// <summary>
    /// The request carries the player's gem count, key hash, version code and trophies, and is
    /// encrypted before it is sent.
    /// </summary>
    private IEnumerator JoinTournamentCoroutine(int prestigeLevel, string playerName, int startingProgress, List<string> cheatAttempts, Action<ServerResult> callback)
    {
        var requestParams = new Dictionary<string, object>();
        requestParams.Add("prestigeLevel", prestigeLevel);
        requestParams.Add("playerName", playerName);
        requestParams.Add("startingProgress", startingProgress);
        requestParams.Add("cheatAttempts", cheatAttempts);
        requestParams.Add("platform", GameSettings.Instance.Platform);
        requestParams.Add("currency", (int)PlayerSystem.Instance.Gems);
        requestParams.Add("keyhash", PluginAgent.Instance.getAPKKeyHash().Trim());
        requestParams.Add("gameVersionCode", GameVersion.Instance.GetVersionCode());
        requestParams.Add("trophies", (int)trophies);

        int tryCount = 0;
        string joinedTournamentId = string.Empty;

        // Up to three attempts. The request is repeated when the reply is empty, lacks statusCode,
        // is SERVER_ERROR, or is SUCCESS without a room id. Any other code ends the join with that
        // code, and a fault or timeout ends it with FAILED at once.
        while (tryCount++ < AUTO_RETRY_COUNT)
        {
            // Each attempt waits up to 60 seconds, far longer than the other calls.
            Timeout timeout = TimeoutHelper.CreateTimeout(60.0f);
            Task<string> task = ParseCloud.CallFunctionAsync<string>("joinTournamentEnc2", SecureUtils.EncryptCloudCodeParams(requestParams));

            while (!task.IsCompleted && !timeout.HasReached)
            {
                yield return null;
            }

            try
            {
                if (task.IsFaulted || task.IsCanceled || timeout.HasReached)
                {
                    if (callback != null)
                    {
                        callback(ServerResult.FAILED);
                        callback = null;
                    }

                    if (task.IsFaulted)
                    {
                        Debug.LogWarning("JoinTournamentCoroutine Error " + task.Exception.InnerExceptions[0].Message);
                    }

                    yield break;
                }
                if (string.IsNullOrEmpty(task.Result))
                {
                    continue;
                }

                var resultJson = SecureUtils.DecryptDictionary(task.Result);

                if (resultJson.ContainsKey("statusCode"))
                {
                    // A direct cast, so statusCode must arrive as a boxed long; any other type
                    // throws and the catch below reports FAILED.
                    var statusCode = (ServerResult)(long)resultJson["statusCode"];

                    if (statusCode == ServerResult.SUCCESS)
                    {
                        if (resultJson.ContainsKey("tournamentRoomId"))
                        {
                            joinedTournamentId = (string)resultJson["tournamentRoomId"];
                            break;
                        }
                    }
                    else if (statusCode != ServerResult.SERVER_ERROR)
                    {
                        if (callback != null)
                        {
                            callback(statusCode);
                            callback = null;
                        }

                        yield break;
                    }
                }
            }
            catch (Exception)
            {
                if (callback != null)
                {
                    callback(ServerResult.FAILED);
                    callback = null;
                }

                yield break;
            }
        }

        // Still empty here means all three attempts ended without a room id.
        if (joinedTournamentId != string.Empty)
        {
            // The lookup loops run only while these fields are null, so they are cleared to make
            // the lookups fetch the new room instead of keeping records from the previous one.
            tournamentRoomPlayer = null;
            tournamentRoom = null;
            _tournamentPlayerEndTime = null;

            _tournamentId = joinedTournamentId;
            // Uploads at or below the starting progress are skipped, because the join request
            // already sent it.
            HighestUploadedProgress = startingProgress;

            yield return StartCoroutine(GetTournamentRoom(joinedTournamentId));
            // The room-player lookup also sets the 24-hour player end time from joinRoomTime.
            yield return StartCoroutine(GetTournamentRoomPlayer(joinedTournamentId));

            // SUCCESS is reported once the room id is known, whether or not both lookups filled
            // their caches.
            if (callback != null)
            {
                callback(ServerResult.SUCCESS);
                callback = null;
            }

            // Loads the first ranking without a callback and without a room refresh; the coroutine
            // clears isRetrieveInProgress when it ends.
            StartCoroutine(RetrieveTournamentRoomPlayersRankingInternal(_tournamentId, false, null));
        }
        else if (callback != null)
        {
            callback(ServerResult.FAILED);
            callback = null;
        }
    }

    /// <summary>
    /// Resends the stored pending progress. Each check below either reports why nothing was sent or
    /// starts exactly one upload.
    /// </summary>
    public void RetryUpdateTournamentRoomPlayer(string tournamentRoomId, string playerName, int prestigeLevel, Action<ServerResult> callback)
    {
        if (!IsConnectionReachable)
        {
            if (callback != null)
            {
                callback(ServerResult.NO_INTERNET);
            }

            return;
        }

        if (CurrentPlayerStatus != PlayerStatus.Joined)
        {
            if (callback != null)
            {
                callback(ServerResult.FAILED);
            }

            return;
        }

        // Starts the record lookup that sets the end time and fails this call, so a later retry
        // can pass.
        if (!HasValueForTournamentPlayerEndTime)
        {
            StartCoroutine(GetTournamentRoomPlayer(TournamentRoomId));

            if (callback != null)
            {
                callback(ServerResult.FAILED);
            }

            return;
        }

        if (!TimeManager.Instance.IsServerTimeSync)
        {
            TimeManager.Instance.SyncServerTime();

            if (callback != null)
            {
                callback(ServerResult.NO_INTERNET);
            }

            return;
        }

        // The window has closed, so the pending progress can no longer count and is discarded.
        if (HasPlayerTournamentEnded)
        {
            PendingUploadProgress = null;

            if (callback != null)
            {
                callback(ServerResult.FAILED);
            }

            return;
        }

        if (!IsUserLoggedIn)
        {
            if (callback != null)
            {
                callback(ServerResult.FAILED);
            }

            return;
        }

        if (isUploadInProgress)
        {
            if (callback != null)
            {
                callback(ServerResult.UPLOAD_IN_PROGRESS);
            }

            return;
        }

        // Nothing is waiting to be sent, so the call counts as done.
        if (PendingUploadProgress == null)
        {
            if (callback != null)
            {
                callback(ServerResult.SUCCESS);
            }

            return;
        }

        isUploadInProgress = true;

        StartCoroutine(UpdateTournamentRoomPlayerInternal(tournamentRoomId, PendingUploadProgress.progress, playerName, prestigeLevel, PendingUploadProgress.warpCount, PendingUploadProgress.warpDistance, PendingUploadProgress.warpMultiplier, PendingUploadProgress.chargeCount, PendingUploadProgress.superChargeCount, callback));
    }

    /// <summary>
    /// Most early exits keep the values as pending so a later retry can send them; only the
    /// not-joined and player-ended cases drop them. Example: offline with 450 pending, a call with
    /// progress 500 stores 500 and reports NO_INTERNET.
    /// </summary>
    public void UpdateTournamentRoomPlayer(string tournamentRoomId, int progress, string playerName, int prestigeLevel, int warpCount, int warpDistance, float warpMultiplier, int chargeCount, int superChargeCount, Action<ServerResult> callback)
    {
        if (CurrentPlayerStatus != PlayerStatus.Joined)
        {
            if (callback != null)
            {
                callback(ServerResult.FAILED);
            }

            return;
        }

        if (!HasValueForTournamentPlayerEndTime)
        {
            WarpCount = warpCount;
            ChargeCount = chargeCount;
            SuperChargeCount = superChargeCount;

            PendingUploadProgress = new TournamentUploadProgressData(progress, warpCount, warpDistance, warpMultiplier, chargeCount, superChargeCount);
            StartCoroutine(GetTournamentRoomPlayer(TournamentRoomId));

            if (callback != null)
            {
                callback(ServerResult.FAILED);
            }

            return;
        }

        if (!TimeManager.Instance.IsServerTimeSync)
        {
            WarpCount = warpCount;
            ChargeCount = chargeCount;
            SuperChargeCount = superChargeCount;

            PendingUploadProgress = new TournamentUploadProgressData(progress, warpCount, warpDistance, warpMultiplier, chargeCount, superChargeCount);
            TimeManager.Instance.SyncServerTime();

            if (callback != null)
            {
                callback(ServerResult.NO_INTERNET);
            }

            return;
        }

        if (HasPlayerTournamentEnded)
        {
            if (callback != null)
            {
                callback(ServerResult.FAILED);
            }

            return;
        }

        if (!IsConnectionReachable)
        {
            WarpCount = warpCount;
            ChargeCount = chargeCount;
            SuperChargeCount = superChargeCount;

            PendingUploadProgress = new TournamentUploadProgressData(progress, warpCount, warpDistance, warpMultiplier, chargeCount, superChargeCount);

            if (callback != null)
            {
                callback(ServerResult.NO_INTERNET);
            }

            return;
        }

        if (!IsUserLoggedIn)
        {
            WarpCount = warpCount;
            ChargeCount = chargeCount;
            SuperChargeCount = superChargeCount;

            PendingUploadProgress = new TournamentUploadProgressData(progress, warpCount, warpDistance, warpMultiplier, chargeCount, superChargeCount);

            if (callback != null)
            {
                callback(ServerResult.FAILED);
            }

            return;
        }

        // An upload is already in flight; the higher progress is kept as pending, and the running
        // upload chains a retry for it when it finishes.
        if (isUploadInProgress)
        {
            WarpCount = warpCount;
            ChargeCount = chargeCount;
            SuperChargeCount = superChargeCount;

            PendingUploadProgress = new TournamentUploadProgressData(progress, warpCount, warpDistance, warpMultiplier, chargeCount, superChargeCount);

            if (callback != null)
            {
                callback(ServerResult.UPLOAD_IN_PROGRESS);
            }

            return;
        }

        // The flag is raised before the coroutine starts, and the coroutine clears it on each
        // exit.
        isUploadInProgress = true;

        WarpCount = warpCount;
        ChargeCount = chargeCount;
        SuperChargeCount = superChargeCount;

        StartCoroutine(UpdateTournamentRoomPlayerInternal(tournamentRoomId, progress, playerName, prestigeLevel, warpCount, warpDistance, warpMultiplier, chargeCount, superChargeCount, callback));
    }

    /// <summary>
    /// Sends one progress update and keeps the pending state consistent with the result; on success
    /// it may chain RetryUpdateTournamentRoomPlayer, which then answers the same callback.
    /// </summary>
    private IEnumerator UpdateTournamentRoomPlayerInternal(string tournamentRoomId, int progress, string playerName, int prestigeLevel, int warpCount, int warpDistance, float warpMultiplier, int chargeCount, int superChargeCount, Action<ServerResult> callback)
    {
        if (tournamentRoomPlayer == null)
        {
            yield return StartCoroutine(GetTournamentRoomPlayer(tournamentRoomId));

            // The lookup can still leave the record null, for example when another lookup was
            // already running; the progress is then kept for a later retry.
            if (tournamentRoomPlayer == null)
            {
                isUploadInProgress = false;

                PendingUploadProgress = new TournamentUploadProgressData(progress, warpCount, warpDistance, warpMultiplier, chargeCount, superChargeCount);

                if (callback != null)
                {
                    callback(ServerResult.FAILED);
                    callback = null;
                }

                yield break;
            }
        }

        if (tournamentRoomPlayer != null)
        {
            // The server already holds this much or more. Example: with 800 recorded, progress 750
            // clears pending and reports SUCCESS without a request.
            if (HighestUploadedProgress >= progress)
            {
                isUploadInProgress = false;
                PendingUploadProgress = null;

                if (callback != null)
                {
                    callback(ServerResult.SUCCESS);
                    callback = null;
                }

                yield break;
            }

            var requestParams = new Dictionary<string, object>();
            requestParams.Add("tournamentRoomPlayerId", tournamentRoomPlayer.ObjectId);
            requestParams.Add("playerName", playerName);
            requestParams.Add("prestigeLevel", prestigeLevel);
            requestParams.Add("currency", (int)PlayerSystem.Instance.Gems);
            requestParams.Add("warpCount", warpCount);
            requestParams.Add("warpDistance", warpDistance);
            requestParams.Add("warpMultiplier", warpMultiplier);
            requestParams.Add("chargeCount", chargeCount);
            requestParams.Add("superChargeCount", superChargeCount);
            requestParams.Add("progress", progress);

            // The boolean result is not read; only a fault, cancellation or timeout counts as
            // failure.
            Task<bool> task = ParseCloud.CallFunctionAsync<bool>("updateTournamentRoomPlayerEnc", SecureUtils.EncryptCloudCodeParams(requestParams));

            Timeout timeout = TimeoutHelper.CreateTimeout(15.0f);

            while (!task.IsCompleted && !timeout.HasReached)
            {
                yield return null;
            }

            // Cleared before branching so that the chained retry below can start a new upload.
            isUploadInProgress = false;

            if (task.IsFaulted || task.IsCanceled || timeout.HasReached)
            {
                PendingUploadProgress = new TournamentUploadProgressData(progress, warpCount, warpDistance, warpMultiplier, chargeCount, superChargeCount);

                if (callback != null)
                {
                    callback(ServerResult.FAILED);
                    callback = null;
                }

                yield break;
            }

            if (HighestUploadedProgress < progress)
            {
                HighestUploadedProgress = progress;
            }

            // While this request was in flight, a call may have stored higher progress. Example:
            // 600 was sent and 650 became pending, so the retry sends 650. A retry that sent the
            // pending value itself finds equal progress here and clears it.
            if (PendingUploadProgress != null && progress < PendingUploadProgress.progress)
            {
                RetryUpdateTournamentRoomPlayer(tournamentRoomId, playerName, prestigeLevel, callback);
            }
            else
            {
                PendingUploadProgress = null;

                if (callback != null)
                {
                    callback(ServerResult.SUCCESS);
                    callback = null;
                }
            }
        }
        else
        {
            // Same outcome as a failed lookup: the progress is kept as pending and FAILED is
            // reported.
            isUploadInProgress = false;

            PendingUploadProgress = new TournamentUploadProgressData(progress, warpCount, warpDistance, warpMultiplier, chargeCount, superChargeCount);

            if (callback != null)
            {
                callback(ServerResult.FAILED);
                callback = null;
            }
        }
    }

    /// <summary>
    /// Guards the lookup. A second call made while one is running returns at once without waiting,
    /// so its caller can find the record still null after yielding on it.
    /// </summary>
    private bool isGettingTournamentRoomPlayer = false;

    private IEnumerator GetTournamentRoomPlayer(string tournamentRoomId)
    {
        if (isGettingTournamentRoomPlayer)
        {
            yield break;
        }

        isGettingTournamentRoomPlayer = true;
        int retryCount = 0;

        // Finds this user's row in the room by matching a room pointer built from the id and the
        // current user.
        ParseQuery<ParseObject> query =
            ParseObject.GetQuery("TournamentRoomPlayers")
            .WhereEqualTo("tournamentRoom", ParseObject.CreateWithoutData("TournamentRooms", tournamentRoomId))
            .WhereEqualTo("user", ParseUser.CurrentUser);

        // Stops after the first found record or after three attempts. Timeouts are retried without
        // logging, and an empty result also leads to another attempt.
        while (tournamentRoomPlayer == null && retryCount++ < AUTO_RETRY_COUNT)
        {
            Task<ParseObject> task = query.FirstOrDefaultAsync();

            Timeout timeout = TimeoutHelper.CreateTimeout(10.0f);

            while (!task.IsCompleted && !timeout.HasReached)
            {
                yield return null;
            }

            if (task.IsFaulted || task.IsCanceled)
            {
                Debug.LogWarningFormat("GetTournamentRoomPlayer Error {0}", task.Exception != null ? task.Exception.InnerExceptions[0].Message : string.Empty);
            }
            else if (!timeout.HasReached)
            {
                if (task.Result != null)
                {
                    tournamentRoomPlayer = task.Result;

                    DateTime roomJoinTime;
                    if (tournamentRoomPlayer != null && tournamentRoomPlayer.TryGetValue<DateTime>("joinRoomTime", out roomJoinTime))
                    {
                        // The player's own tournament window ends 24 hours after they joined the
                        // room.
                        _tournamentPlayerEndTime = roomJoinTime.AddHours(24);
                    }
                }
            }
        }

        isGettingTournamentRoomPlayer = false;
    }

    private bool isGettingTournamentRoom = false;

    /// <summary>
    /// Loads the room by id, with the same three attempts, guard flag and 10 second waits as the
    /// room-player lookup.
    /// </summary>
    private IEnumerator GetTournamentRoom(string tournamentRoomId)
    {
        if (isGettingTournamentRoom)
        {
            yield break;
        }

        isGettingTournamentRoom = true;
        int retryCount = 0;

        while (tournamentRoom == null && retryCount++ < AUTO_RETRY_COUNT)
        {
            Task<ParseObject> task = ParseObject.GetQuery("TournamentRooms").GetAsync(tournamentRoomId);

            Timeout timeout = TimeoutHelper.CreateTimeout(10.0f);

            while (!task.IsCompleted && !timeout.HasReached)
            {
                yield return null;
            }

            if (task.IsFaulted || task.IsCanceled)
            {
                Debug.LogWarningFormat("GetTournamentRoom Error {0}", task.Exception != null ? task.Exception.InnerExceptions[0].Message : string.Empty);
            }
            else if (!timeout.HasReached)
            {
                if (task.Result != null)
                {
                    tournamentRoom = task.Result;
                }
            }
        }

        isGettingTournamentRoom = false;
    }

    /// <summary>
    /// Loads the room when nothing is cached, and otherwise refreshes the cached object in place
    /// through FetchAsync. In the refresh loop a timeout leads to another attempt and a fault stops
    /// it.
    /// </summary>
    private IEnumerator FetchTournamentRoom()
    {
        if (tournamentRoom == null)
        {
            yield return StartCoroutine(GetTournamentRoom(_tournamentId));

            if (tournamentRoom == null)
            {
                yield break;
            }
        }
        else
        {
            int retryCount = 0;
            bool isTaskSuccess = false;

            while (isTaskSuccess == false && retryCount++ < AUTO_RETRY_COUNT)
            {
                Task<ParseObject> task = tournamentRoom.FetchAsync();

                Timeout timeout = TimeoutHelper.CreateTimeout(10.0f);

                while (!task.IsCompleted && !timeout.HasReached)
                {
                    yield return null;
                }

                if (task.IsFaulted || task.IsCanceled)
                {
                    Debug.LogWarningFormat("FetchTournamentRoom Error {0}", task.Exception != null ? task.Exception.InnerExceptions[0].Message : string.Empty);
                    yield break;
                }
                else if (timeout.HasReached)
                {
                    continue;
                }

                isTaskSuccess = true;
            }
        }
    }
    #endregion

    #region Ranking and Prizes
    /// <summary>
    /// Public ranking refresh. It rejects the call when offline, logged out or already running, and
    /// also refreshes the room record afterwards.
    /// </summary>
    public void RetrieveTournamentRoomPlayersRanking(string tournamentRoomId, Action<ServerResult> callback)
    {
        if (!IsConnectionReachable)
        {
            if (callback != null)
            {
                callback(ServerResult.NO_INTERNET);
            }

            return;
        }

        if (!IsUserLoggedIn)
        {
            if (callback != null)
            {
                callback(ServerResult.FAILED);
            }

            return;
        }

        if (isRetrieveInProgress)
        {
            if (callback != null)
            {
                callback(ServerResult.FAILED);
            }

            return;
        }

        isRetrieveInProgress = true;

        StartCoroutine(RetrieveTournamentRoomPlayersRankingInternal(tournamentRoomId, true, callback));
    }

    private IEnumerator RetrieveTournamentRoomPlayersRankingInternal(string tournamentRoomId, bool fetchRoom, Action<ServerResult> callback)
    {
        ParseQuery<ParseObject> subQuery1 = ParseObject.GetQuery("TournamentRoomPlayers").WhereEqualTo("user", ParseUser.CurrentUser);
        ParseQuery<ParseObject> subQuery2 = ParseObject.GetQuery("TournamentRoomPlayers").WhereEqualTo("isGhost", false);
        // Selects the current user's row and every non-ghost row in the room, sorted by progress
        // from highest to lowest and limited to 200. The user's own row is therefore included even
        // when it is a ghost.
        ParseQuery<ParseObject> query = subQuery1.Or(subQuery2)
                                            .WhereEqualTo("tournamentRoom", ParseObject.CreateWithoutData("TournamentRooms", tournamentRoomId))
                                            .Select("playerName")
                                            .Select("progress")
                                            .Select("trophies")
                                            .Select("user")
                                            .OrderByDescending("progress")
                                            .Limit(200);

        Task<IEnumerable<ParseObject>> task = query.FindAsync();

        // Waits up to 30 seconds, since this query returns many rows.
        Timeout timeout = TimeoutHelper.CreateTimeout(30.0f);

        while (!task.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        if (task.IsFaulted || task.IsCanceled || timeout.HasReached)
        {
            if (task.IsFaulted)
            {
                Debug.LogWarningFormat("RetrieveTournamentRoomPlayersRankingInternal Error {0}", task.Exception.InnerExceptions[0].Message);
            }

            if (callback != null)
            {
                callback(ServerResult.FAILED);
                callback = null;
            }

            isRetrieveInProgress = false;

            yield break;
        }

        var parseObjects = new List<ParseObject>(task.Result);

        rankingDataList.Clear();

        for (int i = 0; i < parseObjects.Count; i++)
        {
            var po = parseObjects[i];

            TournamentRankingData data = new TournamentRankingData();
            data.playerName = po.Get<string>("playerName");
            data.progress = po.Get<int>("progress");
            // Equal progress shares the earlier rank, and the next distinct value takes its list
            // position. Example: progress 900, 900, 850 gives ranks 1, 1, 3.
            data.rank = rankingDataList.Count + 1;
            if (po.ContainsKey("trophies"))
            {
                data.trophies = po.Get<int>("trophies");
            }

            if (rankingDataList.Count > 0)
            {
                var lastRank = rankingDataList[rankingDataList.Count - 1];
                if (lastRank.progress == data.progress)
                {
                    data.rank = lastRank.rank;
                }
            }

            try
            {
                // Get throws KeyNotFoundException when a row has no user, and the catch marks such
                // a row as another player. The index stored is 0-based, and if the user is not
                // among the rows it keeps its earlier value.
                if (po.Get<ParseObject>("user").HasSameId(ParseUser.CurrentUser))
                {
                    playerCurrentRankingIndex = rankingDataList.Count;

                    data.isSamePlayer = true;

                    // The ranking shows what the server holds, so later uploads at or below it are
                    // skipped.
                    if (HighestUploadedProgress < data.progress)
                    {
                        HighestUploadedProgress = data.progress;
                    }
                }
                else
                {
                    data.isSamePlayer = false;
                }
            }
            catch (KeyNotFoundException)
            {
                data.isSamePlayer = false;
            }

            rankingDataList.Add(data);
        }

        LastRankingUpdateTime = TimeManager.Instance.ServerUtcTime;

        CachePlayerAdjacentRankingData(1);

        // Refreshes the room record after the ranking is built, so the callback and event come
        // after that refresh.
        if (fetchRoom)
        {
            yield return StartCoroutine(FetchTournamentRoom());
        }

        if (callback != null)
        {
            callback(ServerResult.SUCCESS);
            callback = null;
        }

        if (OnRankingUpdated != null)
        {
            OnRankingUpdated();
        }

        isRetrieveInProgress = false;
    }

    /// <summary>
    /// Copies the entries from index - adjacentCount to index + adjacentCount that HasIndex
    /// accepts. Example: with count 1 it visits the player's index and the ones directly above and
    /// below it.
    /// </summary>
    void CachePlayerAdjacentRankingData(int adjacentCount)
    {
        adjacentRankingDataList.Clear();

        for (int i = -adjacentCount; i <= adjacentCount; i++)
        {
            if (rankingDataList.HasIndex(playerCurrentRankingIndex + i))
            {
                adjacentRankingDataList.Add(rankingDataList[playerCurrentRankingIndex + i]);
            }
        }
    }
    #endregion

    #region Post Methods
    /// <summary>
    /// Marks the player as left but keeps the room id and times, so Update still tracks the
    /// tournament; ResetTournament is what clears the room.
    /// </summary>
    public void LeaveTournament()
    {
        CurrentPlayerStatus = PlayerStatus.Left;
        showAlert = true;

        if (OnLeaveTournament != null)
        {
            OnLeaveTournament();
        }
    }

    /// <summary>
    /// The first ladder entry; an empty tiers array throws an index exception here.
    /// </summary>
    public TournamentTierSettings GetDefaultTierSettings()
    {
        return tiers[0];
    }

    public TournamentTierSettings GetCurrentTierSettings()
    {
        return GetTierSettings(playerTier);
    }

    /// <summary>
    /// Finds the current tier in the ladder and returns the entry after it. It returns null at the
    /// top of the ladder or when the current tier is not in the ladder.
    /// </summary>
    public TournamentTierSettings GetNextTierSettings()
    {
        for (int i = 0; i < tiers.Length; i++)
        {
            if (playerTier == tiers[i].tier && tiers.HasIndex(i + 1))
            {
                return tiers[i + 1];
            }
        }

        return null;
    }

    public TournamentTierSettings GetTierSettings(int tier)
    {
        if (allTiersDictionary.ContainsKey(tier))
        {
            return allTiersDictionary[tier];
        }

        Debug.LogWarningFormat("Tier {0} Not Found!", tier);
        return GetDefaultTierSettings();
    }

    /// <summary>
    /// Assumes the prizes are sorted by rankLowerBound and returns the last entry whose bound the
    /// rank has reached; entry 0's bound is never checked. Example: bounds 1, 2, 4, 11 and rank 3
    /// give index 1, while rank 50 gives index 3.
    /// </summary>
    public TournamentPrizeSettings GetPrizeSetting(int tier, int rank)
    {
        TournamentPrizeSettings[] prizeSettings = GetTierSettings(tier).prizes;
        int prizeIndex = prizeSettings.Length - 1;

        for (int i = 1; i < prizeSettings.Length; i++)
        {
            TournamentPrizeSettings prizeSetting = prizeSettings[i];
            if (rank < prizeSetting.rankLowerBound)
            {
                prizeIndex = i - 1;
                break;
            }
        }

        return prizeSettings[prizeIndex];
    }

    /// <summary>
    /// Clears the room, caches, pending upload and counters, then raises OnLeaveTournament. Tier,
    /// trophies and the player end time are kept; a new join clears the end time.
    /// </summary>
    public void ResetTournament()
    {
        CurrentPlayerStatus = PlayerStatus.NotJoined;
        _tournamentId = string.Empty;
        tournamentRoomPlayer = null;
        tournamentRoom = null;
        pendingUploadProgress = null;
        HighestUploadedProgress = 0;

        WarpCount = 0;
        ChargeCount = 0;
        SuperChargeCount = 0;

        rankingDataList.Clear();
        adjacentRankingDataList.Clear();

        if (OnLeaveTournament != null)
        {
            OnLeaveTournament();
        }
    }

    public void SetJoinedTournament()
    {
        CurrentPlayerStatus = PlayerStatus.Joined;

        if (OnJoinTournament != null)
        {
            OnJoinTournament();
        }
    }

    /// <summary>
    /// Polls once per frame; when no upload is running the callback runs in the coroutine's first
    /// step.
    /// </summary>
    public void WaitForUploadInProgress(Action callback)
    {
        StartCoroutine(WaitForUploadInProgressInternal(callback));
    }

    private IEnumerator WaitForUploadInProgressInternal(Action callback)
    {
        while (isUploadInProgress)
        {
            yield return null;
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Adds the trophies and reports whether the total reaches the next tier's minimum; it does not
    /// promote, which IncreaseTier does. Example: with 90 trophies and a minimum of 100, adding 15
    /// gives 105 and returns true. Amounts of zero or less change nothing.
    /// </summary>
    public bool AddTrophy(int amount)
    {
        if (amount <= 0)
        {
            return false;
        }

        trophies = trophies + amount;

        var tierSettings = GetNextTierSettings();
        trophiesSetCount++;
        if (trophiesSetCount >= 5)
        {
            // Re-encrypts the stored value under a fresh key.
            trophies.RandomizeCryptoKey();
            trophiesSetCount = 0;
        }

        if (tierSettings != null && trophies >= tierSettings.minimumTrophies)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Moves up one step in the ladder; at the top, or off the ladder, nothing changes.
    /// </summary>
    public void IncreaseTier()
    {
        var tierSettings = GetNextTierSettings();
        if (tierSettings != null)
        {
            playerTier = tierSettings.tier;
        }
    }

    /// <summary>
    /// Runs only when the current tier number is below the default's. It rebuilds trophies from
    /// crystals and skill points, then places the player on the highest tier whose minimum is met.
    /// Example: minimums 0, 100, 300 with 250 trophies give index 1. If even the first minimum is
    /// missed, the tier stays as it was.
    /// </summary>
    public bool ConvertFromOldTier()
    {
        if (GetCurrentTierSettings().tier < GetDefaultTierSettings().tier)
        {
            var crystalCount = CrystalManager.Instance.TotalCrystalCount;
            var skillPointCount = Convert.ToInt32(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected));

            var trophyConversionAmount = FormulaCalculations.CalculateTrophiesConversion(crystalCount, skillPointCount);

            trophies = trophyConversionAmount;

            for (int i = 0; i < tiers.Length; i++)
            {
                if (trophies < tiers[i].minimumTrophies)
                {
                    break;
                }

                playerTier = tiers[i].tier;
            }

            return true;
        }

        return false;
    }
    #endregion

    #region Save Game
    public string GetSaveGameData()
    {
        // The cached Parse records are not stored; LoadAsyncCoroutine fetches them again from the
        // saved id.
        var dataStr = JsonConvert.SerializeObject(new TournamentManagerSaveData
        {
            Id = _tournamentId,
            Pending = pendingUploadProgress,
            CurrentStatus = CurrentPlayerStatus,
            Highest = HighestUploadedProgress,
            PlayerEnd = _tournamentPlayerEndTime,
            Tier = playerTier,
            Trophy = trophies,
            WarpCount = WarpCount,
            ChargeCount = ChargeCount,
            SuperChargeCount = SuperChargeCount
        });

        return dataStr;
    }

    /// <summary>
    /// Versions up to 54 use the older save format, which ParseFrom converts to the current one.
    /// Fields are assigned directly, so the pending-progress comparison is bypassed and no events
    /// are raised.
    /// </summary>
    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        TournamentManagerSaveData data;

        if (versionNumber <= 54)
        {
            var oldData = JsonConvert.DeserializeObject<TournamentManagerSaveData_v54>(dataString);

            data = new TournamentManagerSaveData();
            data.ParseFrom(oldData);
        }
        else
        {
            data = JsonConvert.DeserializeObject<TournamentManagerSaveData>(dataString);
        }

        _tournamentId = data.Id;
        pendingUploadProgress = data.Pending;
        CurrentPlayerStatus = data.CurrentStatus;
        HighestUploadedProgress = data.Highest;
        _tournamentPlayerEndTime = data.PlayerEnd;
        playerTier = data.Tier;
        trophies = data.Trophy;
        WarpCount = data.WarpCount;
        ChargeCount = data.ChargeCount;
        SuperChargeCount = data.SuperChargeCount;
    }
    #endregion
}
