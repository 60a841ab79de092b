/*
 * Keeps the game's list of timed events: it fetches active and upcoming events from Parse Cloud
 * Code, falls back to a copy cached in ObscuredPrefs when the fetch fails, and answers status
 * queries against server time. Load starts both fetches; LoadEventsAsync then sets IsEventLoaded,
 * wires the two-faction event when its code is active, and raises OnEventLoaded. Active events
 * live in a list plus a per-code dictionary that AddActiveEvent and RemoveActiveEvent keep in
 * step, and completed codes are persisted through the save-game interface. RecalculateTimeout arms
 * one named timeout for the next start or end, so OnEventUpdated fires when a status changes. The
 * faction methods push the player's progress, refresh team totals and read the player's faction
 * through Parse queries and cloud functions, each polled every frame against a timeout.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using Parse;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

#pragma warning disable 1998
public class EventsManager : MonoSingleton<EventsManager>, ISaveGameDataHandler
{
    #region Constants

    /// <summary>
    /// ObscuredPrefs key holding the JSON list of CachedEvent written after each successful server
    /// load and read back only when that load fails.
    /// </summary>
    private const string CACHE_KEY = "CACHE_EVENT";

    #endregion

    #region Event Class

    /// <summary>
    /// One scheduled event; eventData is not filled by either constructor and is attached later by
    /// AddActiveEvent from eventDataList.
    /// </summary>
    public class Event
    {
        public string id;
        public string eventCode;
        public DateTime startDate;
        public DateTime endDate;
        public EventData eventData;
        public string serverEventDataString;

        public Event() { }

        public Event(JsonObject obj)
        {
            id = obj.ObjectId;
            eventCode = obj.Get<string>("eventCode");
            startDate = obj.GetJsonDateTime("startDate");
            endDate = obj.GetJsonDateTime("endDate");

            // The raw eventData string is kept as received so it can be written to the cache
            // unchanged.
            serverEventDataString = obj.Get<string>("eventData");
        }

        public Event(CachedEvent cachedEvent)
        {
            id = cachedEvent.id;
            eventCode = cachedEvent.eventCode;
            startDate = cachedEvent.startDate;
            endDate = cachedEvent.endDate;

            serverEventDataString = cachedEvent.serverEventDataString;
        }

        /// <summary>
        /// Looks only at the end date, so an event that has not started yet still counts as active
        /// here; CheckIsEventFromTheFuture relies on this for upcoming events.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return endDate.CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) >= 0;
            }
        }

        /// <summary>
        /// Needs eventData to be set, which happens only when eventDataList has an entry with the
        /// same eventCode. Prestige ranks first and progress only breaks a tie: with requirements
        /// prestige 2 and progress 50, prestige 3 unlocks at any progress, prestige 2 needs
        /// progress of at least 50, and prestige 1 never unlocks.
        /// </summary>
        public bool CheckIsUnlocked(int progress, int prestige)
        {
            if (prestige > eventData.unlockPrestigeRequirement)
                return true;
            if (prestige == eventData.unlockPrestigeRequirement &&
                progress >= eventData.unlockProgressRequirement)
                return true;

            return false;
        }
    }

    /// <summary>
    /// Serializable copy of an Event without eventData, since that object is reattached from
    /// eventDataList when the cached event is added again.
    /// </summary>
    public class CachedEvent
    {
        public string id;
        public string eventCode;
        public DateTime startDate;
        public DateTime endDate;

        public string serverEventDataString;

        public CachedEvent() { }

        public CachedEvent(Event evt)
        {
            id = evt.id;
            eventCode = evt.eventCode;
            startDate = evt.startDate;
            endDate = evt.endDate;

            serverEventDataString = evt.serverEventDataString;
        }
    }

    #endregion

    #region Events Object

    /// <summary>
    /// Local event definitions matched to server events by eventCode; AddActiveEvent walks all of
    /// them, so the last match wins.
    /// </summary>
    public EventData[] eventDataList;

    /// <summary>
    /// Set while UpdateFactionsInternal runs, so that polling and progress changes do not start
    /// overlapping team-total queries.
    /// </summary>
    private bool isRetrieveInProgress = false;

    #endregion

    #region Events Settings

    /// <summary>
    /// Holds the first event added for each code, while activeEventsList may hold several Event
    /// instances with the same code.
    /// </summary>
    private Dictionary<string, Event> activeEventsByEventCode = new Dictionary<string, Event>();
    private List<Event> activeEventsList = new List<Event>();
    /// <summary>
    /// Codes of finished events; they block re-adding an event and take precedence over every other
    /// status. Restored by LoadSaveGameData.
    /// </summary>
    private List<string> completedEventsList = new List<string>();

    private Dictionary<string, Event> futureEventsByEventCode = new Dictionary<string, Event>();

    /// <summary>
    /// Red team totals (score and players), filled by UpdateFactionsInternal.
    /// </summary>
    public ObscuredInt FactionScore1 { get; private set; }
    public ObscuredInt FactionPlayerCount1 { get; private set; }
    /// <summary>
    /// Blue team totals, filled the same way.
    /// </summary>
    public ObscuredInt FactionScore2 { get; private set; }
    public ObscuredInt FactionPlayerCount2 { get; private set; }

    public event Action OnEventLoaded;
    public event Action OnEventUpdated;
    #endregion

    #region State

    private bool isEventLoaded = false;
    public bool IsEventLoaded
    {
        get { return isEventLoaded; }
    }

    /// <summary>
    /// True only after getActiveEvents2 succeeds; while false, status checks that ask for server
    /// data report Offline.
    /// </summary>
    private bool isEventLoadedFromServer = false;
    public bool IsEventLoadedFromServer
    {
        get { return isEventLoadedFromServer; }
    }

    private bool isFutureEventLoadedFromServer = false;
    public bool IsFutureEventLoadedFromServer
    {
        get { return isFutureEventLoadedFromServer; }
    }

    /// <summary>
    /// Offline means the active list came from the cache or is empty and the caller asked for
    /// server-confirmed data.
    /// </summary>
    public enum EventStatus
    {
        NotStarted      = 0,
        Active          = 1,
        Completed       = 2,
        Ended           = 3,
        Offline         = 4
    }

    #endregion
    
    #region Methods

    protected override void init()
    {
        base.init();

        // Registers under the key "Events" so GetSaveGameData and LoadSaveGameData are called for
        // this manager.
        SaveGameSystem.Instance.RegisterSaveGameData("Events", this);
    }
    
    /// <summary>
    /// The two fetches run side by side as separate coroutines. The time-sync handler re-arms the
    /// state-change timeout once server time is known.
    /// </summary>
    public void Load()
    {
        StartCoroutine(LoadEventsAsync());
        StartCoroutine(LoadFutureEventsAsync());
        MonoSingleton<TimeManager>.Instance.OnServerTimeSynced += ServerTimeSyncedHandler;
    }

    public IEnumerator LoadEventsAsync()
    {
        // Blocks this coroutine until the first server attempt ends, by success, failure, timeout
        // or no connection.
        yield return StartCoroutine(LoadEventsFromServerAsync());

        if (!isEventLoadedFromServer)
        {
            if (ObscuredPrefs.HasKey(CACHE_KEY))
            {
                string json = ObscuredPrefs.GetString(CACHE_KEY);
                List<CachedEvent> list = JsonConvert.DeserializeObject<List<CachedEvent>>(json);

                // Cached events are filtered against server time when it is synced and against
                // device UTC otherwise; any event whose end is not strictly after that time is
                // dropped.
                DateTime now = DateTime.UtcNow;
                if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
                {
                    now = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
                }

                for (int i = 0; i < list.Count; i++)
                {
                    CachedEvent cachedEvent = list[i];
                    if (cachedEvent.endDate.CompareTo(now) > 0)
                    {
                        Event evt = new Event(cachedEvent);
                        AddActiveEvent(evt);
                    }
                }
            }

            // Keeps retrying the server in the background; a later success rebuilds the lists and
            // arms the timeout but does not repeat the faction setup below or raise OnEventLoaded.
            StartCoroutine(CheckLoadFromServer());
        }

        isEventLoaded = true;

        // Passes true, so this branch runs only when the first server load succeeded; cached data
        // yields Offline, not Active.
        if (CheckIsEventActive ("TRADEWAR2019", true))
        {   
            UpdateFactions(ServerResult.SUCCESS);
            MonoSingleton<PollingHelper>.Instance.OnFiveMinuteInterval += PollingHelperFiveMinutesInterval;

            // Each progress change on the endless mission pushes the new score, and UpdateFactions
            // refreshes team totals once the push succeeds.
            MonoSingleton<MissionManager>.Instance.FairyEventEndlessMission.OnProgressChange += OnProgressChangeFactionEvent;

            if (PlayerSystem.Instance.IsFirstFaction)
                MonoSingleton<LoadingManager>.Instance.SetLoadingButterfly(0, false);
            else if (PlayerSystem.Instance.IsSecondFaction)
                MonoSingleton<LoadingManager>.Instance.SetLoadingButterfly(1, false);
            else
                MonoSingleton<LoadingManager>.Instance.SetLoadingButterfly(0, true);
        }
        else if (CheckIsEventActive ("TRADEWAR2019_BFLY", true))
        {
            MonoSingleton<LoadingManager>.Instance.SetLoadingButterfly(0, false);
        }

        if (OnEventLoaded != null)
            OnEventLoaded();

    }

    public IEnumerator LoadFutureEventsAsync()
    {
        yield return StartCoroutine(LoadFutureEventsFromServerAsync());
    }

    /// <summary>
    /// With no connection it returns at once and the flag stays false. A 10-second timeout is
    /// polled once per frame, and ParseUtils.CheckTaskSuccess decides whether the result is used.
    /// </summary>
    private IEnumerator LoadEventsFromServerAsync()
    {
        if (NetworkUtils.IsConnectionReachable())
        {
            Dictionary<string, object> requestParams = new Dictionary<string, object>();
            requestParams["gameVersionCode"] = MonoSingleton<GameVersion>.Instance.GetVersionCode();

            Task<string> task = ParseCloud.CallFunctionAsync<string>("getActiveEvents2", requestParams);
            Timeout timeout = TimeoutHelper.CreateTimeout(10f);

            while (!task.IsCompleted && !timeout.HasReached)
            {
                yield return null;
            }

            if (ParseUtils.CheckTaskSuccess("LoadEventsAsync", task, timeout))
            {
                List<JsonObject> jsonObjects = SecureUtils.DecryptParseObjectList(task.Result);

                // Both collections are cleared first so the server list fully replaces any cached
                // events, including events added by an earlier retry.
                activeEventsList.Clear();
                activeEventsByEventCode.Clear();

                List<CachedEvent> cacheEventList = new List<CachedEvent>(jsonObjects.Count);
                for (int i = 0; i < jsonObjects.Count; i++)
                {
                    Event evt = new Event(jsonObjects[i]);
                    AddActiveEvent(evt);

                    CachedEvent cachedEvent = new CachedEvent(evt);
                    cacheEventList.Add(cachedEvent);
                }

                isEventLoadedFromServer = true;

                // The cache stores every returned event, including ones not yet started; the cache
                // reader drops only those already ended.
                string json = JsonConvert.SerializeObject(cacheEventList);
                ObscuredPrefs.SetString(CACHE_KEY, json);
                // Runs after the flag is set, so CheckEventStatus inside it returns real states
                // instead of Offline.
                RecalculateTimeout();
            }
        }
        else
        {
            yield break;
        }
    }

    /// <summary>
    /// Future events are only added, never cleared, and AddFutureEvent keeps the first event for
    /// each code.
    /// </summary>
    private IEnumerator LoadFutureEventsFromServerAsync()
    {
        if (NetworkUtils.IsConnectionReachable())
        {
            Dictionary<string, object> requestParams = new Dictionary<string, object>();
            requestParams["gameVersionCode"] = MonoSingleton<GameVersion>.Instance.GetVersionCode();

            Task<string> task = ParseCloud.CallFunctionAsync<string>("getFutureEvents", requestParams);
            Timeout timeout = TimeoutHelper.CreateTimeout(10f);

            while (!task.IsCompleted && !timeout.HasReached)
            {
                yield return null;
            }

            if (ParseUtils.CheckTaskSuccess("LoadFutureEventsAsync", task, timeout))
            {
                List<JsonObject> jsonObjects = SecureUtils.DecryptParseObjectList(task.Result);

                for (int i = 0; i < jsonObjects.Count; i++)
                {
                    Event evt = new Event(jsonObjects[i]);
                    AddFutureEvent(evt);
                }

                isFutureEventLoadedFromServer = true;
            }
        }
        else
        {
            yield break;
        }
    }

    /// <summary>
    /// Waits 120 seconds before each attempt, so the first retry comes two minutes after the
    /// initial failure, and it stops after the first success.
    /// </summary>
    private IEnumerator CheckLoadFromServer()
    {
        while (!isEventLoadedFromServer)
        {
            yield return new WaitForSeconds(120f);
            yield return StartCoroutine(LoadEventsFromServerAsync());
        }
    }

    /// <summary>
    /// A code with no active entry (never loaded, completed, or removed as ended) is reported as
    /// Ended.
    /// </summary>
    public EventStatus CheckEventStatus(string eventCode, bool checkIsFromServer = true)
    {
        if (activeEventsByEventCode.ContainsKey(eventCode))
        {
            return CheckEventStatus(activeEventsByEventCode[eventCode], checkIsFromServer);
        }

        return EventStatus.Ended;
    }

    /// <summary>
    /// The checks run in a fixed order: completed, then offline, then not started, then active. A
    /// start time equal to server time still counts as NotStarted, while an end time equal to
    /// server time still counts as Active.
    /// </summary>
    public EventStatus CheckEventStatus(Event evt, bool checkIsFromServer = true)
    {
        if (completedEventsList.Contains(evt.eventCode))
            return EventStatus.Completed;

        if (checkIsFromServer && !isEventLoadedFromServer)
            return EventStatus.Offline;

        if (evt.startDate.CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) >= 0)
            return EventStatus.NotStarted;

        if (evt.endDate.CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) >= 0)
            return EventStatus.Active;

        if (evt.endDate.CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) < 0)
        {
            // An ended event is taken out of the active list and dictionary here, so a status
            // query can change both collections.
            RemoveActiveEvent(evt);

            // Re-links into the dictionary any other list entry that shares the removed event's
            // code.
            for (int i = 0; i < activeEventsList.Count; i++)
            {
                if (activeEventsList [i].eventCode == evt.eventCode)
                {
                    activeEventsByEventCode.Add (activeEventsList [i].eventCode, activeEventsList [i]);
                }
            }
        }

        return EventStatus.Ended;
    }

    public bool CheckIsEventActive(string eventCode, bool checkIsFromServer = true)
    {
        return CheckEventStatus(eventCode, checkIsFromServer) == EventStatus.Active;
    }

    /// <summary>
    /// Passing false skips the server-loaded check; the event must be in the future map and its end
    /// date must not have passed.
    /// </summary>
    public bool CheckIsEventFromTheFuture(string eventCode, bool checkIsFromServer = true)
    {
        if (checkIsFromServer && !isFutureEventLoadedFromServer)
            return false;

        if (futureEventsByEventCode.ContainsKey(eventCode) && futureEventsByEventCode[eventCode].IsActive)
        {
            return true;
        }

        return false;
    }

    public bool CheckIsEventComplete(string eventCode)
    {
        if (completedEventsList.Contains(eventCode))
        {
            return true;
        }

        return false;
    }

    public Event GetEventByEventCode(string eventCode)
    {
        if (activeEventsByEventCode.ContainsKey(eventCode))
        {
            return activeEventsByEventCode[eventCode];
        }

        return null;
    }

    public Event GetFutureEventByEventCode(string eventCode)
    {
        if (futureEventsByEventCode.ContainsKey(eventCode))
        {
            return futureEventsByEventCode[eventCode];
        }

        return null;
    }

    private void AddFutureEvent(Event evt)
    {
        if (!futureEventsByEventCode.ContainsKey(evt.eventCode))
        {
            futureEventsByEventCode.Add(evt.eventCode, evt);
        }
    }

    private void RemoveFutureEvent(Event evt)
    {
        if (futureEventsByEventCode.ContainsKey(evt.eventCode))
        {
            futureEventsByEventCode.Remove(evt.eventCode);
        }
    }

    /// <summary>
    /// List membership uses reference equality because Event does not override Equals, so a
    /// separate instance with the same code can still be added to the list, but the dictionary
    /// keeps only the first instance.
    /// </summary>
    private void AddActiveEvent(Event evt)
    {
        if (!activeEventsList.Contains(evt) && !CheckIsEventComplete(evt.eventCode))
        {
            activeEventsList.Add(evt);

            if (!activeEventsByEventCode.ContainsKey(evt.eventCode))
            {
                activeEventsByEventCode.Add(evt.eventCode, evt);
            }

            for (int i = 0; i < eventDataList.Length; i++)
            {
                if (eventDataList[i].eventCode == evt.eventCode)
                {
                    evt.eventData = eventDataList[i];
                }
            }
        }
    }

    private void RemoveActiveEvent(Event evt)
    {
        if (activeEventsList.Contains(evt))
        {
            activeEventsList.Remove(evt);

            if (activeEventsByEventCode.ContainsKey(evt.eventCode))
            {
                activeEventsByEventCode.Remove(evt.eventCode);
            }
        }
    }

    public void CompleteEvent(string eventCode)
    {
        Event evt = GetEventByEventCode(eventCode);
        if (evt != null)
        {
            CompleteEvent(evt);
        }
    }

    /// <summary>
    /// Acts only on an instance that is in activeEventsList; the code goes into completedEventsList
    /// first, so later adds of that code are refused.
    /// </summary>
    public void CompleteEvent(Event evt)
    {
        if (activeEventsList.Contains(evt))
        {
            completedEventsList.Add(evt.eventCode);
            RemoveActiveEvent(evt);
        }
    }

    /// <summary>
    /// Finds the earliest upcoming start or end among active events and schedules one timeout just
    /// after it. Completed, Ended and Offline events add nothing.
    /// </summary>
    private void RecalculateTimeout()
    {
        DateTime nearestStateChangeDateTime = DateTime.MaxValue;

        // Walks backwards because CheckEventStatus may remove ended events from this list during
        // the loop.
        for (int i = activeEventsList.Count - 1; i >= 0; i--)
        {
            Event evt = activeEventsList[i];

            EventStatus evtState = CheckEventStatus(evt);

            DateTime stateChangeDateTime = DateTime.MaxValue;

            switch (evtState)
            {
                case EventStatus.NotStarted:
                    stateChangeDateTime = evt.startDate;
                    break;
                case EventStatus.Active:
                    stateChangeDateTime = evt.endDate;
                    break;
            }

            if (stateChangeDateTime.CompareTo(nearestStateChangeDateTime) < 0)
            {
                nearestStateChangeDateTime = stateChangeDateTime;
            }
        }

        // Adds one second so the timer fires just after the boundary, when the new status already
        // holds. Example: server time 10:00:00 with an event ending 10:05:00 gives 300 + 1 = 301
        // seconds. With no qualifying event the target stays DateTime.MaxValue and the delay is
        // very large.
        float diffSecond = Convert.ToSingle((nearestStateChangeDateTime - MonoSingleton<TimeManager>.Instance.ServerUtcTime).TotalSeconds + 1);

        // Cancelling first keeps only one "EventsStateChanged" timer armed.
        MonoSingleton<TimeoutHelper>.Instance.CancelTimeout("EventsStateChanged");
        MonoSingleton<TimeoutHelper>.Instance.SetTimeout("EventsStateChanged", diffSecond, EventTimeoutReachedHandler);
    }

    /// <summary>
    /// Re-arming before notifying means listeners already see the next boundary scheduled; the
    /// status check inside it also drops events that just ended.
    /// </summary>
    private void EventTimeoutReachedHandler()
    {
        RecalculateTimeout();
        
        if (OnEventUpdated != null)
            OnEventUpdated();

    }

    private void ServerTimeSyncedHandler()
    {
        RecalculateTimeout();
        if (OnEventUpdated != null)
            OnEventUpdated();
    }

    /// <summary>
    /// Uses UpdateFactions as the completion callback, so team totals are only re-read after the
    /// score push reports SUCCESS.
    /// </summary>
    private void OnProgressChangeFactionEvent()
    {
        UpdateFactionPlayer(UpdateFactions);
    }

    private void PollingHelperFiveMinutesInterval()
    {
        UpdateFactions (ServerResult.SUCCESS);
    }

    /// <summary>
    /// Does nothing without internet, while a query is already running, or for any result other
    /// than SUCCESS.
    /// </summary>
    public void UpdateFactions(ServerResult result)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        if (isRetrieveInProgress)
            return;

        if (result == ServerResult.SUCCESS)
        {   
            isRetrieveInProgress = true;
            StartCoroutine(UpdateFactionsInternal());
        }
    }

    private IEnumerator UpdateFactionsInternal()
    {
        // Reads every EventFaction row for the event, with a 30-second timeout.
        ParseQuery<ParseObject> query = ParseObject.GetQuery("EventFaction")
            .WhereEqualTo("eventId", "TRADEWAR2019");

        Task<IEnumerable<ParseObject>> task = query.FindAsync();
        Timeout timeout = TimeoutHelper.CreateTimeout(30f);

        while (!task.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        // Every exit path must clear isRetrieveInProgress, or later refreshes would be skipped.
        if (task.IsFaulted || task.IsCanceled || timeout.HasReached)
        {
            if (task.IsFaulted)
            {
                Debug.LogWarningFormat("UpdateFactionsInternal Error {0}", task.Exception.InnerExceptions[0].Message);
            }
                
            isRetrieveInProgress = false;
            yield break;
        }

        List<ParseObject> factions = new List<ParseObject> (task.Result);
        for (int i = 0; i < factions.Count; i++)
        {    
            ParseObject item = factions[i];

            // Red goes to slot 1 and Blue to slot 2; other names are ignored, and a missing row
            // leaves the earlier totals in place.
            if (item.Get<string> ("factionName") == "Red")
            {
                this.FactionScore1 = item.Get<int>("totalCount");
                this.FactionPlayerCount1 = item.Get<int>("totalPlayers");
            }
            else if (item.Get<string> ("factionName") == "Blue")
            {
                this.FactionScore2 = item.Get<int>("totalCount");
                this.FactionPlayerCount2 = item.Get<int>("totalPlayers");
            }
        }

        isRetrieveInProgress = false;
    }

    /// <summary>
    /// Each guard reports through the callback and returns: NO_INTERNET, then FAILED when no Parse
    /// user is signed in, then FEATURE_NOT_AVAILABLE when the event is not server-confirmed active.
    /// </summary>
    public void UpdateFactionPlayer(Action<ServerResult> callback)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (callback != null)
                callback (ServerResult.NO_INTERNET);
            
            return;
        }

        if (ParseUser.CurrentUser == null)
        {
            if (callback != null)
                callback (ServerResult.FAILED);
            
            return;
        }

        if (!CheckIsEventActive ("TRADEWAR2019", true))
        {
            if (callback != null)
                callback (ServerResult.FEATURE_NOT_AVAILABLE);
            
            return;
        }

        //Delay for 1 sec before calling cloud code
        DG.Tweening.DOVirtual.DelayedCall(1f, delegate()
            {
                // The third argument makes DOTween ignore Unity's time scale, so the delay holds
                // even while the game is paused.
                this.StartCoroutine(UpdateFactionPlayerInternal(callback));
            }, true);
    }

    /// <summary>
    /// Sends the endless mission's current progress as the player's score through encrypted
    /// parameters and maps the decrypted statusCode to ServerResult.
    /// </summary>
    private IEnumerator UpdateFactionPlayerInternal(Action<ServerResult> callback)
    {
        Dictionary<string, object> requestParams = new Dictionary<string, object>();
        requestParams.Add("eventId", "TRADEWAR2019");
        requestParams.Add("totalCount", MonoSingleton<MissionManager>.Instance.FairyEventEndlessMission.CurrentProgress);

        Task<string> task = ParseCloud.CallFunctionAsync<string> ("updateFactionPlayer", SecureUtils.EncryptCloudCodeParams(requestParams));
        Timeout timeout = TimeoutHelper.CreateTimeout(15f);

        while (!task.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        if (task.IsFaulted || task.IsCanceled || timeout.HasReached)
        {
            if (callback != null)
            {
                callback(ServerResult.FAILED);
                callback = null;
            }

            yield break;
        }

        Dictionary<string, object> checkTaskResult = SecureUtils.DecryptDictionary(task.Result);
        if (checkTaskResult.ContainsKey("statusCode"))
        {
            // The boxed number is unboxed as long before narrowing, because unboxing it straight
            // to int would throw when the value is stored as a long. A reply without statusCode
            // reaches no callback.
            ServerResult serverResult = (ServerResult)(int)(long)checkTaskResult["statusCode"];

            if (serverResult == ServerResult.SUCCESS)
            {
                if (callback != null)
                {
                    callback(ServerResult.SUCCESS);
                    callback = null;
                }
            }
            else
            {
                // On SERVER_ERROR the player's stored faction is sent to initializeFaction, with
                // no callback, before the error is reported.
                if (serverResult == ServerResult.SERVER_ERROR)
                {
                    InitializeFaction(PlayerSystem.Instance.EventFaction, null);
                }

                if (callback != null)
                {
                    callback(serverResult);
                    callback = null;
                }

                yield break;
            }

        }
    }

    /// <summary>
    /// The event check comes before the sign-in step, and with no current user an anonymous sign-in
    /// runs first; only its success starts the cloud call.
    /// </summary>
    public void InitializeFaction(string faction, Action<ServerResult> callback)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (callback != null)
                callback (ServerResult.NO_INTERNET);
            
            return;
        }

        if (!CheckIsEventActive ("TRADEWAR2019", true))
        {
            if (callback != null)
                callback (ServerResult.FEATURE_NOT_AVAILABLE);

            return;
        }

        if (ParseUser.CurrentUser == null)
        {
            MonoSingleton<CloudSaveManager>.Instance.SignInAsAnonymous(delegate(CloudSaveManager.CloudResult result)
                {
                    if (result == CloudSaveManager.CloudResult.SUCCESS)
                    {
                        this.StartCoroutine(InitializeFactionInternal(faction, callback));
                    }
                    else
                    {
                        if (callback != null)
                            callback (ServerResult.FAILED);
                    }
                });
        }
        else
        {
            this.StartCoroutine(InitializeFactionInternal(faction, callback));
        }
    }

    /// <summary>
    /// Reports SUCCESS whenever the call completes without fault or timeout; the returned string is
    /// not inspected.
    /// </summary>
    private IEnumerator InitializeFactionInternal(string faction, Action<ServerResult> callback)
    {
        Dictionary<string, object> requestParams = new Dictionary<string, object>();
        requestParams.Add("factionName", faction);
        requestParams.Add("eventId", "TRADEWAR2019");

        Task<string> task = ParseCloud.CallFunctionAsync<string>("initializeFaction", requestParams);

        Timeout timeout = TimeoutHelper.CreateTimeout(15f);

        while (!task.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        if (task.IsFaulted || task.IsCanceled || timeout.HasReached)
        {
            if (callback != null)
            {
                callback(ServerResult.FAILED);
                callback = null;
            }
            yield break;
        }

        if (callback != null)
        {
            callback(ServerResult.SUCCESS);
            callback = null;
        }
    }

    /// <summary>
    /// Reads the player's faction from the server and hands its name to PlayerSystem. Nothing is
    /// reported back to the caller.
    /// </summary>
    public void GetFactionPlayerData()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        this.StartCoroutine(GetFactionPlayerDataInternal());
    }

    /// <summary>
    /// Numeric values match the statusCode returned by the cloud functions; NO_INTERNET and FAILED
    /// are also produced locally.
    /// </summary>
    public enum ServerResult
    {
        CHEATER = -1,
        SERVER_ERROR = 0,
        SUCCESS = 1,
        FAILED = 2,
        NO_INTERNET = 3,
        FEATURE_NOT_AVAILABLE = 401,
        VERSION_MISMATCH = 402
    }

    /// <summary>
    /// Runs in two steps, each with its own 30-second timeout: find the player's
    /// EventFactionPlayers row, then fetch the linked faction object to read its name.
    /// </summary>
    private IEnumerator GetFactionPlayerDataInternal()
    {
        ParseQuery<ParseObject> query = ParseObject.GetQuery("EventFactionPlayers")
            .WhereEqualTo("eventId", "TRADEWAR2019")
            .WhereEqualTo("player", ParseUser.CurrentUser);

        Task<ParseObject> task = query.FirstAsync();

        Timeout timeout = TimeoutHelper.CreateTimeout(30f);

        while (!task.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        if (task.IsFaulted || task.IsCanceled || timeout.HasReached)
        {
            if (task.IsFaulted)
            {   
                Debug.LogWarningFormat("GetFactionPlayerDataInternal Error {0}", task.Exception.InnerExceptions[0].Message);
            }
            yield break;
        }

        ParseObject result = task.Result;

        ParseObject factionObj = result.Get<ParseObject>("faction");
        Task<ParseObject> task2 = factionObj.FetchIfNeededAsync ();

        Timeout timeout2 = TimeoutHelper.CreateTimeout(30f);

        while (!task2.IsCompleted && !timeout2.HasReached)
        {
            yield return null;
        }

        if (task2.IsFaulted || task2.IsCanceled || timeout2.HasReached)
        {
            Debug.LogWarning("Fetch Faction Async Error");
            yield break;
        }

        PlayerSystem.Instance.SetEventFactionInternal(factionObj.Get<string>("factionName"));
    }

    /// <summary>
    /// Only completed event codes are saved; a copy of the list is serialized.
    /// </summary>
    public string GetSaveGameData()
    {
        EventsManagerSaveData saveData = new EventsManagerSaveData
        {
            completedEvents = new List<string>(completedEventsList)
        };
        return JsonConvert.SerializeObject(saveData);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        EventsManagerSaveData saveData = JsonConvert.DeserializeObject<EventsManagerSaveData>(dataString);
        // Replaces the completed list outright. Events already active stay in the list, but
        // CheckEventStatus reports them as Completed because that check comes first.
        completedEventsList = new List<string>(saveData.completedEvents);
    }
    #endregion
}
#pragma warning restore 1998
