using System;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>Local reminders are set while the app is away and cleared when it comes back.</summary>
public class NotificationTests : EconomyTest
{
    static System.Collections.Generic.List<PluginAgent.Notification> Scheduled => PluginAgent.Instance.Notifications;

    /// <summary>The tournament ends at 10:00 in two days (device time).</summary>
    static readonly DateTime TournamentEnd = DateTime.Now.Date.AddDays(2).AddHours(10);

    /// <summary>A prestiged player in play, the tournament's end time fetched.</summary>
    static void PlayAsPrestigedPlayer()
    {
        // Weekly tournaments, joinable for three days from Monday 00:00 UTC: the server's clock stands in the week
        // of Monday 2 January 2090 as far before the join's end as TournamentEnd is ahead of the device.
        ParseServerStandIn.TournamentPeriod = TimeSpan.FromDays(7);
        ParseServerStandIn.TournamentJoinWindow = TimeSpan.FromDays(3);
        DateTime joinEnd = new DateTime(2090, 1, 5, 0, 0, 0, DateTimeKind.Utc);
        ParseServerStandIn.Clock = () => joinEnd - (TournamentEnd - DateTime.Now);
        StartGame();
        PlayerSystem.Instance.IncreasePrestigeCount();
        FrameLoop.RunFrames(10);
    }

    [Fact]
    public void Notifications_GoingAwaySetsTheRemindersAndComingBackClearsThem()
    {
        PlayAsPrestigedPlayer();
        Assert.True(PluginAgent.Instance.IsNotificationRegistered);

        FrameLoop.SendApplicationPause(true);
        PluginAgent.Notification comeback = Scheduled.Single(n => n.ActionKey == "FREEGOLDENRAY");
        Assert.InRange((comeback.Date - DateTime.Now).TotalHours, 23.9, 24.1);
        // An end before 17:00 is reminded at 20:00 the evening before.
        Assert.Equal(TournamentEnd.Date.AddDays(-1).AddHours(20), Scheduled.Single(n => n != comeback).Date);

        FrameLoop.SendApplicationPause(false);
        Assert.Empty(Scheduled);
    }

    [Fact]
    public void OpeningTheAppFromTheComebackReminderEndsThatReminderForGood()
    {
        PlayAsPrestigedPlayer();
        FrameLoop.SendApplicationPause(true);
        Assert.True(PluginAgent.Instance.OpenFromNotification("FREEGOLDENRAY"));
        FrameLoop.SendApplicationPause(false);
        Assert.Equal(1, PlayerSystem.Instance.NotificationGoldenRay);

        FrameLoop.SendApplicationPause(true);
        Assert.DoesNotContain(Scheduled, n => n.ActionKey == "FREEGOLDENRAY");
    }

    [Fact]
    public void WithRemindersTurnedOffNothingIsScheduled()
    {
        PlayAsPrestigedPlayer();
        NotificationManager.Instance.IsTournamentNotificationEnabled = false;
        FrameLoop.SendApplicationPause(true);
        FrameLoop.SendApplicationQuit();
        Assert.Empty(Scheduled);
    }
}
