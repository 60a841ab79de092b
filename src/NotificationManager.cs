/*
 * Schedules local notifications for the next tournament and for a golden ray reminder when the app
 * is paused or quits, and clears pending ones at start-up and on resume. Load starts a coroutine
 * that asks a Parse cloud function for the seconds left until the tournament ends. The coroutine
 * retries until it succeeds and stores the result through NextTournamentEndDate, which persists it
 * as ticks in PlayerPrefs. SetNotifications later reads that date to choose a reminder time.
 */
using Evmevan;
using Parse;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class NotificationManager : MonoSingleton<NotificationManager>
{
    const string NOTIFY_TOURNAMENT_KEY = "NOTIFY_TOURNAMENT";
    const string NEXTTOURNAMENT_KEY = "NEXTTOURNAMENT";
    const string GOLDENRAY_KEY = "FREEGOLDENRAY";

    const int TOURNAMENT_HOUR_1 = 20;
    const int TOURNAMENT_HOUR_2 = 13;

    const int TOURNAMENT_HOURS_DIFF = 3;

    const int TOURNAMENT_NOTIFICATION_ID = 0;
    const int GOLDENRAY_NOTIFICATION_ID = 1;

    DateTime? nextTournamentDate;

    public bool IsTournamentNotificationEnabled
    {
        get
        {
            // Defaults to enabled when the key has never been written; the same flag also gates
            // the golden ray reminder.
            return PlayerPrefs.GetInt(NOTIFY_TOURNAMENT_KEY, 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(NOTIFY_TOURNAMENT_KEY, value ? 1 : 0);
        }
    }

    private DateTime NextTournamentEndDate
    {
        get
        {
            // PlayerPrefs is read only once. When nothing is saved, a fixed far-future date is
            // used until a fetch succeeds.
            if (!nextTournamentDate.HasValue)
            {
                if (PlayerPrefs.HasKey(NEXTTOURNAMENT_KEY))
                {
                    nextTournamentDate = new DateTime(Convert.ToInt64(PlayerPrefs.GetString(NEXTTOURNAMENT_KEY)));
                }
                else
                {
                    nextTournamentDate = new DateTime(2099, 01, 01);
                }
            }
            return nextTournamentDate.Value;
        }
        set
        {
            nextTournamentDate = value;
            PlayerPrefs.SetString(NEXTTOURNAMENT_KEY, value.Ticks.ToString());
        }
    }

    protected override void init()
    {
        base.init();
        // Registers with the notification plugin, then clears anything scheduled earlier, since
        // reminders are set again on the next pause or quit.
        PluginAgent.Instance.registerNotification(false);

        ClearNotifications();
    }

    public void Load()
    {
        StartCoroutine(GetTournamentTimeForNotificationAsync());
        // Joining changes the inTournament flag sent to the server, so the end time is fetched
        // again.
        MonoSingleton<TournamentManager>.Instance.OnJoinTournament += TournamentManagerJoinTournamentHandler;
    }

    private void TournamentManagerJoinTournamentHandler()
    {
        StartCoroutine(GetTournamentTimeForNotificationAsync());
    }

    IEnumerator GetTournamentTimeForNotificationAsync()
    {
        bool isSuccess = false;

        while (!isSuccess)
        {
            if (NetworkUtils.IsConnectionReachable())
            {
                Dictionary<string, object> requestParams = new Dictionary<string, object>();
                requestParams.Add("platform", MonoSingleton<GameSettings>.Instance.Platform);
                requestParams.Add("inTournament", MonoSingleton<TournamentManager>.Instance.CurrentPlayerStatus != TournamentManager.PlayerStatus.NotJoined && MonoSingleton<TournamentManager>.Instance.CurrentTournamentStatus == TournamentManager.TournamentStatus.InProgress);

                Task<double> task = ParseCloud.CallFunctionAsync<double>("getTournamentEndTimeForNotification", requestParams);

                Timeout timeout = TimeoutHelper.CreateTimeout(30f);

                // Polls once per frame until the task finishes or 30 seconds pass.
                while (!task.IsCompleted && !timeout.HasReached)
                {
                    yield return null;
                }

                if (ParseUtils.CheckTaskSuccess("GetTournamentTimeForNotificationAsync", task, timeout))
                {
                    var endTime = task.Result;
                    // The server value is seconds from now, so it is added to local time, and
                    // SetNotifications works in local hours.
                    NextTournamentEndDate = DateTime.Now.AddSeconds(endTime);
                    isSuccess = true;
                }
            }
            // This wait runs after success and after failure alike. A failed or offline attempt
            // retries 300 seconds later, and a successful one ends the coroutine only after the
            // wait.
            yield return new WaitForSeconds(300f);
        }
    }

    public void SetNotifications()
    {
        // Requires at least one prestige. The reminder hour comes from the end hour. An end
        // between 17:00 and 23:59 gives 13:00 that day (for example 21 − 3 = 18 ≤ 20). An end
        // between 00:00 and 16:59 gives 20:00 on the previous day, so a 10:00 end is announced the
        // evening before.
        if (IsTournamentNotificationEnabled && PlayerSystem.Instance.PrestigeCount > 0)
        {
            DateTime notificationDate;
            if (NextTournamentEndDate.Hour >= TOURNAMENT_HOUR_1)
            {
                if (NextTournamentEndDate.Hour - TOURNAMENT_HOURS_DIFF <= TOURNAMENT_HOUR_1)
                {
                    notificationDate = new DateTime(NextTournamentEndDate.Year, NextTournamentEndDate.Month, NextTournamentEndDate.Day, TOURNAMENT_HOUR_2, 0, 0);
                }
                else
                {
                    notificationDate = new DateTime(NextTournamentEndDate.Year, NextTournamentEndDate.Month, NextTournamentEndDate.Day, TOURNAMENT_HOUR_1, 0, 0);
                }
            }
            else if (NextTournamentEndDate.Hour + TOURNAMENT_HOURS_DIFF >= TOURNAMENT_HOUR_1)
            {
                notificationDate = new DateTime(NextTournamentEndDate.Year, NextTournamentEndDate.Month, NextTournamentEndDate.Day, TOURNAMENT_HOUR_2, 0, 0);
            }
            else
            {
                notificationDate = new DateTime(NextTournamentEndDate.Year, NextTournamentEndDate.Month, NextTournamentEndDate.Day, TOURNAMENT_HOUR_1, 0, 0);
                notificationDate = notificationDate.AddDays(-1);
            }

            // A reminder time that has already passed is not scheduled.
            if (notificationDate.CompareTo(DateTime.Now) > 0)
            {
                PluginAgent.Instance.setNotification(Language.Get("notification_tournament_title", "Game"), Language.Get("notification_tournament_message", "Game"), notificationDate, string.Empty, TOURNAMENT_NOTIFICATION_ID, "icon_not");
            }
        }
    }

    private void SetNotificationGoldenRay()
    {
        // A NotificationGoldenRay value of 1 or 2 suppresses this reminder, and ClearNotifications
        // sets it to 1.
        if (IsTournamentNotificationEnabled && PlayerSystem.Instance.NotificationGoldenRay != 1 && PlayerSystem.Instance.NotificationGoldenRay != 2)
        {
            // Fires one day after the app is paused or quits. The message depends on whether the
            // golden ray idol main mission is complete.
            DateTime notificationDate = DateTime.Now.AddDays(1);

            if (MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.MainMission.IsMissionComplete)
            {
                PluginAgent.Instance.setNotification(Language.Get("notification_comeback_title2", "Game"), Language.Get("notification_comeback_message2", "Game"), notificationDate, GOLDENRAY_KEY, GOLDENRAY_NOTIFICATION_ID, "icon_not");
            }
            else
            {
                PluginAgent.Instance.setNotification(Language.Get("notification_comeback_title", "Game"), Language.Get("notification_comeback_message", "Game"), notificationDate, GOLDENRAY_KEY, GOLDENRAY_NOTIFICATION_ID, "icon_not");
            }
        }
    }

    public void ClearNotifications()
    {
        // Checked before clearing. When the plugin reports an action for the golden ray key, the
        // flag is set so this reminder is no longer scheduled.
        if (PluginAgent.Instance.hasNotificationAction(GOLDENRAY_KEY))
        {
            PlayerSystem.Instance.NotificationGoldenRay = 1;
        }

        PluginAgent.Instance.clearNotification(false);
    }

    private void OnApplicationPause(bool isPause)
    {
        // Pausing schedules both reminders, and resuming clears them again.
        if (isPause)
        {
            SetNotifications();
            SetNotificationGoldenRay();
        }
        else
        {
            ClearNotifications();
        }
    }

    protected override void OnApplicationQuit()
    {
        // Both reminders are scheduled before the base quit handling runs.
        SetNotifications();
        SetNotificationGoldenRay();
        base.OnApplicationQuit();
    }
}
