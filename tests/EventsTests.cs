/*
 * Runs the events the game server offers through the game itself. Each test adds an event whose
 * start and end are set relative to the server clock, then starts the game. It then acts through
 * the event button and its pop-ups, or calls the events manager directly. Each test checks both
 * the game's state and the team records kept on the server. FactionEventRuns and ChooseTeam are
 * shared steps, and Faction reads one team's server record by its name.
 */
using System;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>
/// The events the game server runs: the faction event (a team to pick, the team scores the players'
/// fairy taps make, the end rewards), the event list's states and the event chests.
/// </summary>
public class EventsTests : OnlineTest
{
    public EventsTests()
    {
        // xUnit builds a new instance for each test, so every test starts with this sign-in
        // already done.
        GameAgent.SimulateSignIn("alice");
    }

    static EventsManager Events => EventsManager.Instance;

    /// <summary>The faction event runs from an hour ago for two days.</summary>
    void FactionEventRuns()
    {
        ParseServerStandIn.AddEvent("TRADEWAR2019", ServerNow.AddHours(-1), ServerNow.AddDays(2));
    }

    static ParseObject Faction(string name)
    {
        // FirstOrDefaultAsync yields null when no record has that name; the future-event test
        // relies on this to show that no team was created. The call blocks on Result until the
        // query completes.
        return new ParseQuery<ParseObject>("EventFaction").WhereEqualTo("factionName", name).FirstOrDefaultAsync().Result;
    }

    /// <summary>The event button opens the team choice; the first or second team is picked and confirmed.</summary>
    static void ChooseTeam(bool second)
    {
        Click(UIManager.Instance.butterflyEventButton);
        FrameLoop.RunSeconds(1);
        var select = (FactionSelectPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.FACTION_SELECT);
        // The one flag picks both a team button and its matching confirm button, so the two clicks
        // always refer to the same team.
        Click(second ? select.selectButton2 : select.selectButton);
        Click(second ? select.confirmButton2 : select.confirmButton);
        // Frames are run after confirming, so the choice's follow-up work has finished before the
        // caller asserts on it.
        FrameLoop.RunFrames(5);
    }

    [Fact]
    public void Events_PickATeamAndTheFairiesTappedRaiseItsScore()
    {
        FactionEventRuns();
        StartGame();
        Assert.True(Events.CheckIsEventActive("TRADEWAR2019"));

        Click(UIManager.Instance.butterflyEventButton);
        FrameLoop.RunSeconds(1);
        var select = (FactionSelectPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.FACTION_SELECT);
        Assert.True(select.gameObject.activeSelf);
        Click(select.selectButton);
        // The confirm button appears only after a team has been selected.
        Assert.True(select.confirmButton.gameObject.activeSelf);
        Click(select.confirmButton);
        FrameLoop.RunFrames(5);
        Assert.True(PlayerSystem.Instance.IsFirstFaction);
        // The first button joins the team whose server record is named Red. Its totalPlayers count
        // becomes 1.
        Assert.Equal(1, Faction("Red").Get<int>("totalPlayers"));

        // Three fairies are reported to the mission objective. After two seconds, both the Red
        // record's totalCount on the server and the manager's cached score read 3.
        MissionManager.Instance.UpdateObjective(MissionManager.Objective.FairiesActivated, 3);
        FrameLoop.RunSeconds(2);
        Assert.Equal(3, Faction("Red").Get<int>("totalCount"));
        Assert.Equal(3, (int)Events.FactionScore1);
        Assert.Equal(1, (int)Events.FactionPlayerCount1);

        Click(UIManager.Instance.butterflyEventButton);
        FrameLoop.RunSeconds(1);
        var faction = (FactionPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.FACTION);
        Assert.True(faction.gameObject.activeSelf);
        // The faction pop-up shows that same score as text.
        Assert.Equal("3", faction.score1.text);
    }

    [Fact]
    public void ButterflyMilestones_TheFactionsMilestonesListTheTargetsAndTheSecondTeamsOwnRewards()
    {
        FactionEventRuns();
        // The butterfly event runs alongside the faction event. Its milestones are opened from the
        // faction pop-up's milestone button.
        ParseServerStandIn.AddEvent("TRADEWAR2019_BFLY", ServerNow.AddHours(-1), ServerNow.AddDays(2));
        StartGame();
        ChooseTeam(second: true);
        Assert.True(PlayerSystem.Instance.IsSecondFaction);

        Click(UIManager.Instance.butterflyEventButton);
        FrameLoop.RunSeconds(1);
        Click(((FactionPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.FACTION)).milestoneButton);
        FrameLoop.RunSeconds(1);
        var milestones = (ButterflyMilestoneEventPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.MILESTONEEVENT);
        Assert.True(milestones.gameObject.activeSelf);
        // Locked below the unlock distance; a row a target, none reached; milestones 7 and 15 give the second team's rewards.
        Assert.True(milestones.lockedObject.activeSelf);
        MissionData data = MissionManager.Instance.FairyEventMission.Data;
        EventMissionItem[] items = milestones.scrollableContentParent.GetComponentsInChildren<EventMissionItem>();
        // Each row's target text is its mission target cast to int, listed in the same order as
        // data.targets.
        Assert.Equal(data.targets.Select(target => ((int)target).ToString()), items.Select(item => item.targetAmountText.text));
        Assert.All(items, item => Assert.False(item.claimButtonObject.activeSelf));
        Assert.Equal(data.rewards[5].Title, items[5].rewardInfoButton.popupTitle);
        // For a player on the second team, rows 7 and 15 (indices 6 and 14) show
        // alternativeRewards[0] and [1], while row 6 (index 5) keeps its regular reward.
        Assert.Equal(data.alternativeRewards[0].Title, items[6].rewardInfoButton.popupTitle);
        Assert.Equal(data.alternativeRewards[1].Title, items[14].rewardInfoButton.popupTitle);
        Assert.Empty(FrameLoop.Exceptions);
    }

    [Fact]
    public void FactionEnd_AtTheEventsEndTheResultsOpenForTheTeamsPlayerToClaimOnce()
    {
        FactionEventRuns();
        SavedBefore(new PlayerSystemSaveData { Name = "Alice" });
        StartGame();
        ChooseTeam(second: false);
        Assert.False(IsShown(PopUpManager.PopUpType.FACTION_END));

        // No team scored: a tie, which gives the winners' reward.
        PassTime(TimeSpan.FromDays(2.1));
        // An event that started an hour ago and ran for two days has ended once 2.1 days pass, and
        // the results pop-up is then open.
        var results = (FactionEndPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.FACTION_END);
        Assert.True(results.gameObject.activeSelf);
        FrameLoop.RunSeconds(1);
        Click(results.claimButton);
        FrameLoop.RunSeconds(5);
        // Gems and unopened chests are compared as one tuple: 500 and 5 after the claim.
        Assert.Equal((500, 5), ((int)PlayerSystem.Instance.Gems, CoopManager.Instance.UnopenedChests));
        Assert.True(PlayerSystem.Instance.HasClaimedFactionReward);
        // The claim is saved before reopening, so the reloaded game knows the reward was taken and
        // keeps the results closed.
        GameManager.Instance.SaveGame(true);

        Reopen(keepLocalData: true);
        StartGame();
        Assert.False(IsShown(PopUpManager.PopUpType.FACTION_END));
    }

    [Fact]
    public void Offline_TheLastEventListIsKeptButReadsOfflineUntilTheServerAnswersAgain()
    {
        ParseServerStandIn.AddEvent("TRADEWAR2019_BFLY", ServerNow.AddHours(-1), ServerNow.AddDays(1));
        StartGame();
        Assert.Equal(EventsManager.EventStatus.Active, Events.CheckEventStatus("TRADEWAR2019_BFLY"));

        Reopen(keepLocalData: true);
        // With the server unreachable, the event list kept from the last session still loads. Its
        // status reads Offline, and the active check passes only when checkIsFromServer is false.
        ParseServerStandIn.IsReachable = false;
        StartGame();
        Assert.False(Events.IsEventLoadedFromServer);
        Assert.Equal(EventsManager.EventStatus.Offline, Events.CheckEventStatus("TRADEWAR2019_BFLY"));
        Assert.True(Events.CheckIsEventActive("TRADEWAR2019_BFLY", checkIsFromServer: false));

        ParseServerStandIn.IsReachable = true;
        // After 121 seconds with the server reachable again, the list is marked as loaded from the
        // server and reads Active.
        FrameLoop.RunSeconds(121);
        Assert.True(Events.IsEventLoadedFromServer);
        Assert.Equal(EventsManager.EventStatus.Active, Events.CheckEventStatus("TRADEWAR2019_BFLY"));

        // One more day moves the clock past the event's end.
        PassTime(TimeSpan.FromDays(1));
        Assert.Equal(EventsManager.EventStatus.Ended, Events.CheckEventStatus("TRADEWAR2019_BFLY"));
    }

    [Fact]
    public void FutureEvent_TheFactionEventAnnouncedIsNotYetActive()
    {
        // This event starts in seven days and lasts two weeks.
        ParseServerStandIn.AddEvent("TRADEWAR2019", ServerNow.AddDays(7), ServerNow.AddDays(21));
        StartGame();
        Assert.True(Events.CheckIsEventFromTheFuture("TRADEWAR2019"));
        Assert.False(Events.CheckIsEventActive("TRADEWAR2019"));

        // Picking a team before it starts is refused by the game and the server.
        EventsManager.ServerResult result = EventsManager.ServerResult.SUCCESS;
        // The result starts as SUCCESS, so the assertion shows that the callback overwrote it with
        // the refusal.
        Events.InitializeFaction("Blue", r => result = r);
        FrameLoop.RunFrames(3);
        Assert.Equal(EventsManager.ServerResult.FEATURE_NOT_AVAILABLE, result);
        // No record for the Blue team was created on the server.
        Assert.Null(Faction("Blue"));
    }
}
