/*
 * Tracks which notices have been shown and decides whether each should appear again. Records are
 * kept in a dictionary keyed by id and in a list holding the same instances, and the list is saved
 * to PlayerPrefs as JSON whenever SetNoticeShowned runs. Load restores saved records through
 * AddNotice, which skips ids already present. ShouldEventNoticeBeShowned uses the state of fixed
 * event codes to choose which start date ShouldNoticeBeShowned compares a record's shown date
 * with.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class NoticeManager : MonoSingleton<NoticeManager>
{
    private const string CACHE_KEY = "CACHE_NOTICEME";

    List<NoticeData> noticeList = new List<NoticeData>();
    Dictionary<string, NoticeData> noticeDict = new Dictionary<string, NoticeData>();

    DateTime currentDate = DateTime.UtcNow;
    NoticeData seasonEventNotice;
    
    public NoticeData SeasonEventNotice
    {
        get
        {
            return seasonEventNotice;
        }
    }

    public void Load()
    {
        LoadPlayerPref();
    }

    public void AddNotice(string id)
    {
        if (!noticeDict.ContainsKey(id))
        {
            // DateTime.MinValue marks a notice that has never been shown, and it is earlier than
            // any start date.
            NoticeData noticeData = new NoticeData(id, DateTime.MinValue);
            noticeDict.Add(id, noticeData);

            if (!noticeList.Contains(noticeData))
            {
                noticeList.Add(noticeData);
            }
        }
    }

    public void AddNotice(NoticeData noticeData)
    {
        if (!noticeDict.ContainsKey(noticeData.noticeId))
        {
            // The given instance itself is stored, so later shown-date updates also change the
            // caller's object.
            NoticeData data = noticeData;
            noticeDict.Add(noticeData.noticeId, data);

            if (!noticeList.Contains(data))
            {
                noticeList.Add(data);
            }
        }
    }

    public void RemoveNotice(string id)
    {
        NoticeData noticeData = GetNoticeByID(id);
        if (noticeData != null)
        {
            if (noticeDict.ContainsKey(id))
            {
                noticeDict.Remove(id);
            }

            if (noticeList.Contains(noticeData))
            {
                noticeList.Remove(noticeData);
            }
        }
    }

    public NoticeData GetNoticeByID(string id)
    {
        if (noticeDict.ContainsKey(id))
        {
            return noticeDict[id];
        }

        return null;
    }

    public void SetNoticeShowned(string id)
    {
        // The id must already be registered, because the lookup result is used directly; only the
        // UTC calendar date is kept.
        NoticeData notice = GetNoticeByID(id);
        notice.shownDate = DateTime.UtcNow.Date;
        SavedPlayerPref();
    }

    public bool ShouldNoticeBeShowned(string id, bool isFutureEvent = false, bool isDaily = false)
    {
        NoticeData noticeData = GetNoticeByID(id);

        DateTime startDate;

        if (isFutureEvent)
        {
            startDate = new DateTime(2019, 2, 21, 00, 00, 00);
        }
        else
        {
            EventsManager.Event currentEvent = MonoSingleton<EventsManager>.Instance.GetEventByEventCode(id);
            startDate = currentEvent.startDate;
        }

        // An id with no record always yields false.
        if (noticeData != null)
        {
            // A notice shown on day D stores D at 00:00 UTC, so from D+1 at 00:00 UTC the span's
            // Days is 1 and the notice returns. A daily notice that was never shown goes on to the
            // start date test instead.
            if (isDaily && noticeData.shownDate != DateTime.MinValue)
            {
                TimeSpan timeSpan = DateTime.UtcNow.Subtract(noticeData.shownDate);
                if (timeSpan.Days >= 1)
                {
                    return true;
                }
            }
            else if (noticeData.shownDate.Date < startDate)
            {
                return true;
            }
        }

        return false;
    }

    public bool ShouldEventNoticeBeShowned(string id)
    {
        EventsManager eventsManager = MonoSingleton<EventsManager>.Instance;

        // While the fixed event is active, the notice id itself is looked up as an event code to
        // get the start date; while that event is upcoming and the second code is not, the fixed
        // start date is used.
        if (eventsManager.CheckIsEventActive("TRADEWAR2019_BFLY", false)) //if active
        {
            return ShouldNoticeBeShowned(id);
        }
        else if (eventsManager.CheckIsEventFromTheFuture("TRADEWAR2019_BFLY", false) && !eventsManager.CheckIsEventFromTheFuture("TRADEWAR2019", false)) //if future event
        {            
            return ShouldNoticeBeShowned(id, true);
        }

        return false;
    }

    private void SavedPlayerPref()
    {
        NoticeManagerSaveData data = new NoticeManagerSaveData();
        data.noticeList = noticeList;

        string value = JsonConvert.SerializeObject(data);

        PlayerPrefs.SetString(CACHE_KEY, value);
    }

    private void LoadPlayerPref()
    {
        if (PlayerPrefs.HasKey(CACHE_KEY))
        {
            // Restored records go through AddNotice, so ids registered before Load keep their
            // existing records and the saved copies are dropped.
            NoticeManagerSaveData data = JsonConvert.DeserializeObject<NoticeManagerSaveData>(PlayerPrefs.GetString(CACHE_KEY));
            for (int i = 0; i < data.noticeList.Count; i++)
            {
                AddNotice(data.noticeList[i]);
            }
        }
    }
}
