/*
 * Exercises the daily tournament against the online test server: joining, uploading progress,
 * ranking, claiming prizes, the closed join window, offline uploads and tiers. Each
 * TournamentManager call here reports through the Done callback, so the helpers run five frames
 * before anyone reads the shared result field. The other room players are written straight into
 * TournamentRoomPlayers, and the player's own row is read back from the server, so the checks see
 * the server's copy and not client state. Upload, Rank and OtherPlayer all address
 * Tournament.TournamentRoomId, so each test joins before calling them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>
/// The tournament from its pop-up; the rule tests join and upload through TournamentManager as the
/// pop-up does (nothing in the game uploads progress yet). A tournament starts each day at 00:00 UTC on the server and
/// can be joined for 20 hours; the clock starts at 03:00.
/// </summary>
public class TournamentTests : OnlineTest
{
    /// <summary>
    /// Every call's Done writes here. Upload resets it to NONE first, so a result left over from an
    /// earlier call cannot satisfy its checks.
    /// </summary>
    TournamentManager.ServerResult result = TournamentManager.ServerResult.NONE;

    public TournamentTests()
    {
        GameAgent.SimulateSignIn("alice");
    }

    static TournamentManager Tournament => TournamentManager.Instance;

    void Done(TournamentManager.ServerResult serverResult) => result = serverResult;

    /// <summary>Joins the open tournament as the pop-up does (starting from distance 10).</summary>
    void Join()
    {
        Tournament.JoinTournament(0, PlayerSystem.Instance.Name, 10, new List<string>(), Done);
        // Five frames give the server call time to finish and Done time to run before result is
        // asserted.
        FrameLoop.RunFrames(5);
        Assert.Equal(TournamentManager.ServerResult.SUCCESS, result);
        // This is reached only after the assert above has seen SUCCESS.
        Tournament.SetJoinedTournament();
    }

    void Upload(int progress)
    {
        result = TournamentManager.ServerResult.NONE;
        // Only the room id, the progress and the name change between uploads; the other numeric
        // arguments are the same in every test.
        Tournament.UpdateTournamentRoomPlayer(Tournament.TournamentRoomId, progress, PlayerSystem.Instance.Name, 0, 0, 0, 1f, 0, 0, Done);
        FrameLoop.RunFrames(5);
    }

    /// <summary>Another player of the room with their progress.</summary>
    static void OtherPlayer(string name, int progress, bool isGhost = false)
    {
        var row = new ParseObject("TournamentRoomPlayers");
        // Pointers to the current room and to a made-up user id such as "user_Reef" put the row in
        // the player's room without signing that user in.
        row["tournamentRoom"] = ParseObject.CreateWithoutData("TournamentRooms", Tournament.TournamentRoomId);
        row["user"] = ParseObject.CreateWithoutData("_User", "user_" + name);
        row["playerName"] = name;
        row["progress"] = progress;
        row["isGhost"] = isGhost;
        // Blocking until the save completes ensures that a ranking fetched next includes this row.
        row.SaveAsync().Wait();
    }

    /// <summary>The player's progress as the server holds it.</summary>
    static long ServerProgress()
    {
        // The row is matched on the signed-in user. The int literals in the asserts widen to long
        // to match the return type.
        ParseObject row = new ParseQuery<ParseObject>("TournamentRoomPlayers").WhereEqualTo("user", ParseUser.CurrentUser).FirstAsync().Result;
        return row.Get<long>("progress");
    }

    void Rank()
    {
        Tournament.RetrieveTournamentRoomPlayersRanking(Tournament.TournamentRoomId, Done);
        FrameLoop.RunFrames(5);
        Assert.Equal(TournamentManager.ServerResult.SUCCESS, result);
    }

    [Fact]
    public void Tournament_JoinRankAndClaimThePrizeOfTheRankReached()
    {
        StartGame();
        // The game shows the side button; its first tap slides the side buttons out.
        SlideOutAndClick(UIManager.Instance.joinTournamentButton);
        var popUp = (TournamentPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.TOURNAMENT);
        Assert.True(popUp.gameObject.activeSelf);
        Click(popUp.joinButton);
        FrameLoop.RunFrames(5);
        Assert.True(Tournament.IsPlayerTournamentActive);

        OtherPlayer("Reef", 500);
        OtherPlayer("Tide", 300);
        // The ghost has the highest progress, but the ranking checks below expect it to be left
        // out.
        OtherPlayer("Cheat", 900, isGhost: true);
        Upload(300);
        Assert.Equal(TournamentManager.ServerResult.SUCCESS, result);
        Assert.Equal(300, ServerProgress());

        Rank();
        List<TournamentManager.TournamentRankingData> ranking = Tournament.RankingsList;
        string name = PlayerSystem.Instance.Name;
        // The names are sorted before comparing because the test does not fix the order between
        // tied players.
        Assert.Equal(new[] { "Reef", name, "Tide" }.OrderBy(n => n), ranking.Select(r => r.playerName).OrderBy(n => n));
        // Reef at 500 ranks 1. The player and Tide both have 300, so they share rank 2, and the
        // ghost's 900 takes no rank.
        Assert.Equal(new[] { 1, 2, 2 }, ranking.Select(r => r.rank));
        Assert.Equal(2, ranking.Single(r => r.isSamePlayer).rank);

        // Moving 24.1 hours on takes the clock past the player's 24-hour run.
        PassTime(TimeSpan.FromHours(24.1));
        Assert.Equal(TournamentManager.TournamentStatus.PlayerEnded, Tournament.CurrentTournamentStatus);
        int gems = PlayerSystem.Instance.Gems;
        Click(popUp.claimButton);
        // Reaching rank 2 in tier 1 pays 50 gems and 30 trophies.
        Assert.Equal(gems + 50, (int)PlayerSystem.Instance.Gems);
        Assert.Equal(30, Tournament.PlayerTrophies);
        Assert.False(Tournament.HasTournamentRoomId);
    }

    [Fact]
    public void JoinWindowClosed_AJoinIsRefusedUntilTheNextTournament()
    {
        // Starting at 03:00, adding 18 hours gives 21:00, which is past the 20-hour join window.
        // The next join start is the following midnight, checked within 5 seconds.
        ServerNow = ServerNow.AddHours(18);
        StartGame();
        Assert.False(Tournament.IsTournamentAvailableForJoin);
        Assert.InRange((Tournament.TournamentJoinStartTime - ServerNow.Date.AddDays(1)).TotalSeconds, 0, 5);

        Tournament.JoinTournament(0, PlayerSystem.Instance.Name, 10, new List<string>(), Done);
        FrameLoop.RunFrames(5);
        Assert.Equal(TournamentManager.ServerResult.FEATURE_NOT_AVAILABLE, result);
        Assert.False(Tournament.HasTournamentRoomId);
    }

    [Fact]
    public void Uploads_NeverLowerTheProgressAndOfflineProgressIsSentOnReconnect()
    {
        StartGame();
        Join();
        Upload(300);
        // The lower upload still reports SUCCESS, but the server keeps 300.
        Upload(200);
        Assert.Equal(TournamentManager.ServerResult.SUCCESS, result);
        Assert.Equal(300, ServerProgress());

        Application.internetReachability = NetworkReachability.NotReachable;
        Upload(400);
        Assert.Equal(TournamentManager.ServerResult.NO_INTERNET, result);
        // While offline, the pending upload keeps the highest value, 400, not the later 350.
        Upload(350);
        Assert.Equal(400, Tournament.PendingUploadProgress.progress);

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // On reconnect the pending 400 is sent and the pending state is cleared.
        GameManager.Instance.ReconnectTournament();
        FrameLoop.RunFrames(5);
        Assert.Equal(400, ServerProgress());
        Assert.False(Tournament.HasPendingUploadProgress);
    }

    [Fact]
    public void After24Hours_ThePlayersTournamentEndsAndTakesNoMoreProgress()
    {
        StartGame();
        Join();
        Upload(300);

        PassTime(TimeSpan.FromHours(24.1));
        Upload(500);
        // Once the player's tournament has ended, the upload fails and the server keeps 300.
        Assert.Equal(TournamentManager.ServerResult.FAILED, result);
        Assert.Equal(300, ServerProgress());
    }

    [Fact]
    public void TrophiesAndTiers_TrophiesLiftThePlayerATierWhosePrizesByRankApply()
    {
        StartGame();
        Assert.Equal(1, Tournament.PlayerTier);
        // 99 trophies fall short; adding 1 more reaches 100, and the call then returns true. The
        // tier only rises when IncreaseTier is called.
        Assert.False(Tournament.AddTrophy(99));
        Assert.True(Tournament.AddTrophy(1));
        Tournament.IncreaseTier();
        Assert.Equal(2, Tournament.PlayerTier);
        Assert.Equal(3, Tournament.GetNextTierSettings().tier);

        // Ranks 1 through 9 in tier 2 pay 100 gems; rank 10 drops to 20.
        Assert.Equal(100, (int)Tournament.GetPrizeSetting(2, 1).gemRewardAmount);
        Assert.Equal(100, (int)Tournament.GetPrizeSetting(2, 9).gemRewardAmount);
        Assert.Equal(20, (int)Tournament.GetPrizeSetting(2, 10).gemRewardAmount);
        Assert.Equal(10, (int)Tournament.GetPrizeSetting(7, 10).gemRewardAmount);

        GameManager.Instance.SaveGame(true);
        // Saving and reopening with the local data kept checks that the tier and the trophies
        // persist.
        Reopen(keepLocalData: true);
        StartGame();
        Assert.Equal(2, Tournament.PlayerTier);
        Assert.Equal(100, Tournament.PlayerTrophies);
    }
}
