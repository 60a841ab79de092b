/*
 * Estimates the current server UTC time from a Parse cloud function. It stores the server value
 * and the Unity real-time clock at the moment of sync, and ServerUtcTime adds the time elapsed
 * since then. A resync is requested at Start, every 120 seconds while unsynced, on resume after a
 * pause of more than 60 seconds, after loading a save, and on any read of ServerUtcTime while
 * unsynced. The last known time is saved and reloaded as JSON.
 */
using UnityEngine;
using System;
using System.Collections;
using Newtonsoft.Json;
using Parse;
using System.Collections.Generic;

public class TimeManager : MonoSingleton<TimeManager>, ISaveGameDataHandler
{
    public event Action OnServerTimeSynced;

    public bool IsServerTimeSync { get; private set; }
    public DateTime ServerUtcTime
    {
        get
        {
            if (!IsServerTimeSync)
            {
                SyncServerTime();
            }
            // If the sync happened at realtime 100 with server time T, a read at realtime 145
            // returns T plus 45 seconds.
            return _serverUtcTime.AddSeconds(Time.realtimeSinceStartup - timeOffset);
        }
    }
    /// <summary>
    /// Before any sync or load, timeOffset is 0, so the estimate is the device clock at
    /// construction plus the seconds since startup.
    /// </summary>
    private DateTime _serverUtcTime = DateTime.UtcNow;
    private float timeOffset;

    public bool isSimulateTime;

    public int simulateDaysOffset;
    public int simulateHour;
    public int simulateMinute;

    private bool isGettingServerTime;
    private DateTime? applicationPauseTime;

    protected override void init()
    {
        base.init();

        SaveGameSystem.Instance.RegisterSaveGameData("Time", this);
    }

    private void Start()
    {
        SyncServerTime();
        // Starts after 120 seconds and repeats every 120 seconds. The called method only resyncs
        // when IsServerTimeSync is false.
        InvokeRepeating("CheckServerTimeSynced", 120, 120);
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause == false)
        {
            if (applicationPauseTime.HasValue)
            {
                // Shorter pauses keep the current baseline, since realtimeSinceStartup keeps
                // advancing across them.
                if ((DateTime.UtcNow.Subtract(applicationPauseTime.Value).TotalSeconds > 60))
                {
                    SyncServerTime();
                }
            }
        }
        else
        {
            applicationPauseTime = DateTime.UtcNow;
        }
    }

    public void SyncServerTime()
    {
        // Prevents overlapping requests while a coroutine is still waiting.
        if (isGettingServerTime)
        {
            return;
        }

        // Cleared before the reachability check, so offline reads of ServerUtcTime keep calling
        // SyncServerTime until a request succeeds.
        IsServerTimeSync = false;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        StartCoroutine(GetServerUtcTimeCoroutine());
    }

    public void InvalidateServerTime()
    {
        IsServerTimeSync = false;
    }

    private IEnumerator GetServerUtcTimeCoroutine()
    {
        var tsk = default(System.Threading.Tasks.Task<string>);

        isGettingServerTime = true;

        try
        {
            tsk = ParseCloud.CallFunctionAsync<string>("getServerUtcDateTime", new Dictionary<string, object>());
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning("getServerUtcDateTime Error " + ex.Message);
            isGettingServerTime = false;
            yield break;
        }

        Timeout timeout = TimeoutHelper.CreateTimeout(30);

        // Polls once per frame until the task finishes or the limit of 30 given to TimeoutHelper
        // is reached.
        while (!tsk.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        try
        {
            // The timeout, cancel and fault branches leave IsServerTimeSync false, so the
            // 120-second check retries later.
            if (timeout.HasReached)
            {
                // Timed out
            }
            else if (tsk.IsCanceled)
            {
                // Cancelled
            }
            else if (tsk.IsFaulted)
            {
                // Error
            }
            else
            {
                // Success
                var serverDateTime = DateTime.Parse(tsk.Result).ToUniversalTime();
                // DateTime.Parse with ToUniversalTime treats a string with no offset as local time
                // before converting.
                _serverUtcTime = serverDateTime;
                IsServerTimeSync = true;
                // Taken right after storing the server time, so the elapsed real time is measured
                // from this sync.
                timeOffset = Time.realtimeSinceStartup;

                if (OnServerTimeSynced != null)
                    OnServerTimeSynced();
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning("getServerUtcDateTime Error " + ex.Message);
            // Cleared on failure too, or every later SyncServerTime call would return at the
            // guard.
            isGettingServerTime = false;
            yield break;
        }

        isGettingServerTime = false;
    }

    private void CheckServerTimeSynced()
    {
        if (!IsServerTimeSync)
        {
            SyncServerTime();
        }
    }

    #region ISaveGameDataHandler implementations

    public string GetSaveGameData()
    {
        // Reading ServerUtcTime here may itself start a sync if the time is unsynced.
        return JsonConvert.SerializeObject(ServerUtcTime);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        // The saved time serves as the baseline until the sync started below succeeds, and elapsed
        // time is counted from the moment of loading.
        _serverUtcTime = JsonConvert.DeserializeObject<DateTime>(dataString);
        timeOffset = Time.realtimeSinceStartup;
        SyncServerTime();
    }

    #endregion
}
