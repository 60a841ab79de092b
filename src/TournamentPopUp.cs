/*
 * Init hooks the buttons and the manager's ranking and time events, and PrepareBeforeShowPopUp
 * draws the cached state at once and then asks the server for a fresh ranking or join time.
 * Refresh rebuilds the whole view from TournamentManager; Update calls it again when the
 * tournament status changes and redraws the countdown every frame. Joining is guarded by isJoining
 * until the server answers. Claiming runs the virtual ClaimPrize and then AfterClaim, which a
 * subclass can override to give a different prize or to close the pop-up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tournament pop-up. Before the player joins it shows their tier, trophies and the tier's
/// prizes, with the time left to join, and joins the open tournament; once joined it shows the
/// room's ranking (the top rows, and the rows around the player when they are further down) and the
/// time left. When the player's time or the tournament is over, the prize of the player's rank is
/// claimed: gems, crystals, skill points and trophies (a new tier when the trophies reach it, with
/// that tier's promotion rewards), and the tournament is cleared for the next one.
/// </summary>
public class TournamentPopUp : PopUp
{
    public SpriteButton joinButton;
    public SpriteButton claimButton;
    public tk2dTextMesh statusText;
    public tk2dTextMesh timeText;
    public tk2dTextMesh tierText;
    public tk2dTextMesh trophyText;
    public tk2dBaseSprite tierIconSprite;
    public TournamentLeaderboardItem[] leaderboardItems;
    public TournamentPrizeItem[] prizeItems;
    public int rewardGemParticleCount = 25;

    /// <summary>A join is waiting for the server.</summary>
    private bool isJoining;
    /// <summary>The cheat attempts sent with the waiting join; once it succeeds they are reported and dropped.</summary>
    private List<string> reportedCheatAttempts;
    /// <summary>
    /// The status drawn by the last Refresh; Update compares against it so a status change such as
    /// the tournament ending updates the buttons even when no event fires.
    /// </summary>
    private TournamentManager.TournamentStatus shownStatus;

    protected TournamentManager Tournament { get { return MonoSingleton<TournamentManager>.Instance; } }

    protected bool IsJoined
    {
        // Both a room id and a status other than NotJoined are needed to count as joined.
        get { return Tournament.HasTournamentRoomId && Tournament.CurrentPlayerStatus != TournamentManager.PlayerStatus.NotJoined; }
    }

    protected bool IsOver
    {
        get
        {
            return Tournament.CurrentTournamentStatus == TournamentManager.TournamentStatus.PlayerEnded ||
                Tournament.CurrentTournamentStatus == TournamentManager.TournamentStatus.TournamentEnded;
        }
    }

    /// <summary>The player's own row of the last ranking, or null before one is retrieved.</summary>
    protected TournamentManager.TournamentRankingData PlayerRanking
    {
        // Find returns null when no row is flagged isSamePlayer, which keeps CanClaim false until
        // the ranking arrives.
        get { return Tournament.RankingsList.Find(r => r.isSamePlayer); }
    }

    public bool CanClaim
    {
        // The own row is required because the claim pays out by its rank.
        get { return IsJoined && IsOver && PlayerRanking != null; }
    }

    public override bool Init()
    {
        if (base.Init())
        {
            joinButton.OnClick += JoinButtonClickHandler;
            claimButton.OnClick += ClaimButtonClickHandler;
            // Both events go through RefreshIfShown, so updates that arrive while the pop-up is
            // closed do not rebuild it.
            Tournament.OnRankingUpdated += RefreshIfShown;
            Tournament.OnTournamentTimeUpdated += RefreshIfShown;
            return true;
        }
        return false;
    }

    private void OnDestroy()
    {
        // Unsubscribes only when Init subscribed and the manager is still ready.
        if (isInit && MonoSingleton<TournamentManager>.isInstanceReady)
        {
            Tournament.OnRankingUpdated -= RefreshIfShown;
            Tournament.OnTournamentTimeUpdated -= RefreshIfShown;
        }
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        Tournament.showAlert = false;
        // The first Refresh uses cached data; each server answer below refreshes again if the
        // pop-up is still open.
        Refresh();
        if (IsJoined)
        {
            Tournament.RetrieveTournamentRoomPlayersRanking(Tournament.TournamentRoomId, result => RefreshIfShown());
        }
        else if (!Tournament.IsTournamentAvailableForJoin)
        {
            // When joining is closed, this fetches the join window so the next-tournament
            // countdown has a start time.
            Tournament.CheckTimeLeftToJoinTournament(result => RefreshIfShown());
        }
    }

    public override void HidePopUp(bool isSilent = false)
    {
        base.HidePopUp(isSilent);
        MonoSingleton<UIManager>.Instance.ResumeCountingEventButtons();
    }

    private void Update()
    {
        if (Tournament.CurrentTournamentStatus != shownStatus)
        {
            Refresh();
        }
        // The countdown is redrawn every frame, not only on refresh.
        UpdateTimeText();
    }

    private void RefreshIfShown()
    {
        if (currentState == State.Opened)
        {
            Refresh();
        }
    }

    public void Refresh()
    {
        TournamentManager tournament = Tournament;
        shownStatus = tournament.CurrentTournamentStatus;

        TournamentTierSettings tier = tournament.GetCurrentTierSettings();
        tierText.SetText(tier.TierName);
        if (tier.tierIcon != null)
        {
            tierIconSprite.SetSprite(tier.tierIcon);
        }
        trophyText.SetText(tournament.PlayerTrophies.ToString());
        UpdatePrizes(tier);

        bool joined = IsJoined;
        joinButton.gameObject.SetActiveWithCheck(!joined);
        // Joining is possible only when not joined, no join is waiting and the tournament is open;
        // once joined the claim button replaces it but stays disabled until CanClaim.
        joinButton.IsEnabled = !joined && !isJoining && tournament.IsTournamentAvailableForJoin;
        claimButton.gameObject.SetActiveWithCheck(joined);
        claimButton.IsEnabled = CanClaim;

        UpdateLeaderboard(joined);
        UpdateTimeText();
    }

    private void UpdatePrizes(TournamentTierSettings tier)
    {
        // Null prizes count as none, so every prize item is hidden.
        TournamentPrizeSettings[] prizes = tier.prizes ?? new TournamentPrizeSettings[0];
        for (int i = 0; i < prizeItems.Length; i++)
        {
            prizeItems[i].gameObject.SetActiveWithCheck(i < prizes.Length);
            if (i >= prizes.Length)
            {
                continue;
            }
            // A band runs to the rank before the next band's lower bound; the last one to the room's size.
            int upperBound = i + 1 < prizes.Length ? prizes[i + 1].rankLowerBound - 1 : Tournament.defaultMaxPlayersPerRoom;
            // Example: lower bounds 1, 4 and 11 with a room size of 50 show the bands 1–3, 4–10
            // and 11–50.
            prizeItems[i].UpdateRankText(prizes[i].rankLowerBound, upperBound);
            prizeItems[i].UpdateTrophyText(prizes[i].trophyRewardAmount);
            prizeItems[i].UpdateGemText(prizes[i].gemRewardAmount);
            prizeItems[i].UpdateCrystalText(prizes[i].crystalRewardAmount);
            prizeItems[i].UpdateSkillPointText(prizes[i].skillPointRewardAmount);
        }
    }

    /// <summary>The top rows; a player further down sees the rows around them in the last rows.</summary>
    private void UpdateLeaderboard(bool joined)
    {
        var rows = new List<TournamentManager.TournamentRankingData>();
        if (joined)
        {
            List<TournamentManager.TournamentRankingData> ranking = Tournament.RankingsList;
            List<TournamentManager.TournamentRankingData> adjacent = Tournament.AdjacentRankingList;
            int count = leaderboardItems.Length;
            TournamentManager.TournamentRankingData own = PlayerRanking;
            // Example: with 5 rows, 3 adjacent entries and the player at index 7, top is 2, giving
            // ranking rows 0–1 followed by the 3 adjacent rows. If the player is within the first
            // 5 or has no row, top stays 5 and only the top rows are shown.
            int top = own != null && ranking.IndexOf(own) >= count ? Mathf.Max(0, count - adjacent.Count) : count;
            for (int i = 0; i < top && i < ranking.Count; i++)
            {
                rows.Add(ranking[i]);
            }
            // Adjacent rows are used only when top was cut short, and they stop once every row
            // item is filled.
            for (int i = 0; rows.Count < count && top < count && i < adjacent.Count; i++)
            {
                rows.Add(adjacent[i]);
            }
        }

        for (int i = 0; i < leaderboardItems.Length; i++)
        {
            // Unused row items are hidden; when not joined, rows is empty and every item is
            // hidden.
            leaderboardItems[i].gameObject.SetActiveWithCheck(i < rows.Count);
            if (i < rows.Count)
            {
                leaderboardItems[i].UpdateItem(rows[i]);
            }
        }
    }

    private void UpdateTimeText()
    {
        TournamentManager tournament = Tournament;
        DateTime now = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
        string key;
        DateTime? end = null;
        if (IsJoined)
        {
            if (IsOver)
            {
                key = CanClaim ? "ui_popup_tournament_text_claim" : "ui_popup_tournament_text_ended";
            }
            else
            {
                key = "ui_popup_tournament_text_timeleft";
                // The countdown ends at the earlier of the player's own end time and the
                // tournament's end.
                end = tournament.HasValueForTournamentPlayerEndTime && tournament.TournamentPlayerEndTime < tournament.TournamentEndTime
                    ? tournament.TournamentPlayerEndTime : tournament.TournamentEndTime;
            }
        }
        else if (tournament.IsTournamentAvailableForJoin)
        {
            key = "ui_popup_tournament_text_jointimeleft";
            end = tournament.TournamentJoinEndTime;
        }
        else
        {
            key = "ui_popup_tournament_text_nexttournament";
            // MaxValue means the start time is unknown, and a start that has already passed gives
            // no countdown.
            if (tournament.TournamentJoinStartTime != DateTime.MaxValue && tournament.TournamentJoinStartTime > now)
            {
                end = tournament.TournamentJoinStartTime;
            }
        }

        statusText.SetLanguageText(key, "Game");
        // Dashes stand in when there is no end time, the end is MaxValue, or server time is not
        // yet synced.
        if (!end.HasValue || end.Value == DateTime.MaxValue || !MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            timeText.SetText("--:--:--");
        }
        else
        {
            // Negative time left is clamped to zero.
            timeText.SetText(DateTimeEx.SecondsToHourMinutesString(Math.Max(0.0, (end.Value - now).TotalSeconds)));
        }
    }

    private void JoinButtonClickHandler()
    {
        if (isJoining || IsJoined || !Tournament.IsTournamentAvailableForJoin)
        {
            // A click that is no longer valid only redraws the buttons to match the current state.
            Refresh();
            return;
        }

        isJoining = true;
        // isJoining is set before this Refresh, so the join button is disabled and a second click
        // cannot send a second join.
        Refresh();
        MonoSingleton<UIManager>.Instance.ShowProcessingOverlay();
        PlayerSystem player = PlayerSystem.Instance;
        // The list is kept so that a successful join removes exactly the attempts that were sent;
        // any recorded later stay.
        reportedCheatAttempts = player.GetCheatAttempts();
        Tournament.JoinTournament(player.PrestigeCount, player.Name, (int)player.Progress, reportedCheatAttempts, JoinTournamentHandler);
    }

    private void JoinTournamentHandler(TournamentManager.ServerResult result)
    {
        // Cleared on every result so that a failed join can be retried.
        isJoining = false;
        MonoSingleton<UIManager>.Instance.HideProcessingOverlay();

        if (result == TournamentManager.ServerResult.SUCCESS)
        {
            Tournament.SetJoinedTournament();
            PlayerSystem.Instance.RemoveCheatAttempts(reportedCheatAttempts);
            Tournament.showAlert = false;
            MonoSingleton<UIManager>.Instance.SetTournamentSideButtonInProgress();
            AnalyticsManager.SendDesignEvent("Tournament:Join:Tier" + Tournament.PlayerTier);
            // Saves right away so the joined state survives a restart.
            MonoSingleton<GameManager>.Instance.SaveGame(true);
        }
        else if (result == TournamentManager.ServerResult.NO_INTERNET)
        {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.TOURNAMENT_INTERNET_REQUIRED);
        }
        else
        {
            MonoSingleton<UIManager>.Instance.DisplayErrorCodePopUp(string.Empty, string.Empty, (int)result);
        }
        // If the pop-up was closed while waiting, it is not redrawn.
        RefreshIfShown();
    }

    private void ClaimButtonClickHandler()
    {
        if (!CanClaim)
        {
            Refresh();
            return;
        }

        // The rank is read and the prize given while the tournament state is still in place;
        // ResetTournament then clears it for the next tournament.
        ClaimPrize(PlayerRanking.rank);
        Tournament.ResetTournament();
        Tournament.showAlert = false;
        if (Tournament.IsTournamentAvailableForJoin)
        {
            MonoSingleton<UIManager>.Instance.SetTournamentSideButtonAvailable();
        }
        else
        {
            MonoSingleton<UIManager>.Instance.SetTournamentSideButtonNotAvailable();
        }
        // Saves after the rewards and the reset so both are kept together.
        MonoSingleton<GameManager>.Instance.SaveGame(true);
        // The base class only refreshes; TournamentClaimOldPopUp closes the pop-up here.
        AfterClaim();
    }

    /// <summary>
    /// Gives the prize of the rank in the player's tier; trophies that reach the next tier move the
    /// player up, and that tier's promotion rewards come with the prize.
    /// </summary>
    protected virtual void ClaimPrize(int rank)
    {
        // The prize comes from the tier held before any promotion this claim triggers.
        TournamentPrizeSettings prize = Tournament.GetPrizeSetting(Tournament.PlayerTier, rank);
        int gems = prize.gemRewardAmount;
        int crystals = prize.crystalRewardAmount;
        int skillPoints = prize.skillPointRewardAmount;
        int trophies = prize.trophyRewardAmount;

        // On a promotion, the rewards come from the tier settings read after IncreaseTier, which
        // is the new tier. Example: a prize of 10 gems plus that tier's 50 promotion gems gives
        // 60.
        if (Tournament.AddTrophy(trophies))
        {
            Tournament.IncreaseTier();
            TournamentTierSettings tier = Tournament.GetCurrentTierSettings();
            gems += tier.promotionGemRewardAmount;
            crystals += tier.promotionCrystalRewardAmount;
            skillPoints += tier.promotionSkillPointRewardAmount;
            AnalyticsManager.SendDesignEvent("Tournament:Promoted:Tier" + tier.tier);
        }
        // Trophies are passed on only for the reward effect; AddTrophy has already counted them.
        GiveRewards(gems, crystals, skillPoints, trophies);
        AnalyticsManager.SendDesignEvent("Tournament:Claim:Rank" + rank);
    }

    /// <summary>Adds the rewards and plays the reward effect (its gems bring the displayed gems up).</summary>
    protected void GiveRewards(int gems, int crystals, int skillPoints, int trophies)
    {
        if (gems > 0)
        {
            PlayerSystem.Instance.AddGems(gems);
            AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Source, "Pearl", gems, "Tournament", "Prize");
        }

        CrystalManager crystalManager = MonoSingleton<CrystalManager>.Instance;
        // The list of new crystals is reset before and after the loop, so it holds only the
        // crystals from this claim. A count of zero or less adds none.
        crystalManager.ResetNewAcquiredCrystals();
        for (int i = 0; i < crystals; i++)
        {
            crystalManager.AcquireCrystal(crystalManager.GetRandomNewCrystal());
        }
        List<CrystalData> newCrystals = crystalManager.GetNewAcquiredCrystals();
        crystalManager.ResetNewAcquiredCrystals();

        if (skillPoints > 0)
        {
            MonoSingleton<SkillManager>.Instance.AddSkillPoints(skillPoints);
            MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected, skillPoints);
        }

        // The effect receives the crystals just acquired and the summed gem and skill point
        // amounts.
        MonoSingleton<UIManager>.Instance.ShowReceiveTournamentRewardEffect(gems, rewardGemParticleCount, newCrystals, skillPoints, trophies);
    }

    protected virtual void AfterClaim()
    {
        // Redraws the pop-up in its cleared, not-joined state.
        Refresh();
    }
}
