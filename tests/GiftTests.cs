/*
 * Each test sets up its own start (an empty first start, an older converted save, gifts sent to
 * the server, a signed-in player, or an event added to the server) and drives the game with
 * StartGame, taps and clicks. It then checks which pop-up is open and what it gave, reading live
 * managers or the save entries through Saved. Most tests then reopen with local data kept and
 * start again. On that second start they check that the same gift or notice neither shows again
 * nor gives twice. The entry gift test checks the same rule with a second claim click instead.
 */
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>
/// Gifts and notices, each opened by the game at the start or on what it follows: the
/// introduction and welcome of a first start, the compensation of a converted save, the server's
/// gifts, the entry gift of a tournament join and the butterfly event's notice.
/// </summary>
public class GiftTests : OnlineTest
{
    [Fact]
    public void FirstStart_TheIntroductionPlaysOnceThenTheWelcomeTakesATrimmedName()
    {
        // With empty prefs this is a first start, so the introduction is running and the welcome
        // waits behind it.
        StartGame();
        IntroductionController intro = TutorialManager.Instance.introductionController;
        Assert.True(intro.gameObject.activeSelf);
        Assert.False(IsShown(PopUpManager.PopUpType.WELCOME));
        // Forty-four seconds of frames let the introduction finish; only then does the welcome
        // open, and the Tutorial save entry records Intro as played.
        FrameLoop.RunSeconds(44);
        Assert.False(intro.gameObject.activeSelf);
        Assert.True(IsShown(PopUpManager.PopUpType.WELCOME));
        Assert.False(IsShown(PopUpManager.PopUpType.COMPENSATION));
        Assert.True((bool)Saved("Tutorial")["Intro"]);

        var welcome = (WelcomeMessagePopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.WELCOME);
        FrameLoop.RunSeconds(1.5f);
        // A name of only spaces trims to nothing, so the close is refused and the welcome stays
        // open.
        welcome.nameInputField.Type("   ");
        Click(welcome.closeButton);
        Assert.True(welcome.gameObject.activeSelf);
        // Surrounding spaces are trimmed: " Pinchy " becomes "Pinchy" once the close is accepted.
        welcome.nameInputField.Type(" Pinchy ");
        Click(welcome.closeButton);
        FrameLoop.RunSeconds(1.5f);
        Assert.Equal("Pinchy", PlayerSystem.Instance.Name);
        Assert.False(welcome.gameObject.activeSelf);
        // The explicit save puts the name and the Intro flag into the local save that the reopen
        // keeps.
        GameManager.Instance.SaveGame(true);

        Reopen(keepLocalData: true);
        StartGame();
        // With that save loaded, neither the introduction nor the welcome comes back.
        Assert.False(TutorialManager.Instance.introductionController.gameObject.activeSelf);
        Assert.False(IsShown(PopUpManager.PopUpType.WELCOME));
    }

    [Fact]
    public void Compensation_AConvertedSaveOfVersion33GetsOneEventChestOnce()
    {
        // A save in the older player format, stamped version 33, is converted on load, and that
        // conversion is what earns the compensation.
        SavedBefore(new PlayerSystemSaveData_v3_2_3 { Name = "Lost", Progress = 40 }, version: 33);
        StartGame();
        Assert.True(IsShown(PopUpManager.PopUpType.COMPENSATION));
        Click(PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.COMPENSATION).closeButton);
        Assert.Equal(1, CoopManager.Instance.UnopenedEventChests);
        // The saved PlayerGotCompensation flag is what stops a second grant after the reopen,
        // leaving the chest count at 1.
        Assert.True((bool)Saved("Player")["PlayerGotCompensation"]);

        Reopen(keepLocalData: true);
        StartGame();
        Assert.False(IsShown(PopUpManager.PopUpType.COMPENSATION));
        Assert.Equal(1, CoopManager.Instance.UnopenedEventChests);

        // The coop screen's chest button opens the event chest, which shows and gives its three parts.
        CoopTests.OpenCoop();
        var coop = (CoopMainPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.COOP_MAIN);
        Click(coop.chestButton);
        Click(coop.eventChestPopUp.chestButton);
        // Six seconds of frames let the opening play out before the chest count and the shown
        // parts are checked.
        FrameLoop.RunSeconds(6);
        Assert.Equal(0, CoopManager.Instance.UnopenedEventChests);
        Assert.All(coop.eventChestPopUp.chestCustomCreatureParts, part => Assert.True(part.gameObject.activeInHierarchy));
        // Summing the levels of all parts checks the three parts were given, whether as three
        // parts at level 1 or as fewer parts at higher levels.
        Assert.Equal(3, CustomCreatureManager.Instance.GetAllPartsDictionary().Values.Sum(part => part.Level));
    }

    [Fact]
    public void ServerGifts_TheGiftsSentSinceTheLastCheckAreGivenShownAndClearedOnce()
    {
        GameAgent.SimulateSignIn("alice");
        SavedBefore(new PlayerSystemSaveData { Name = "Pinchy" });
        // The gifts go to the server after loading reaches the tap screen and before the tap, so
        // the check made when play starts finds all three.
        LoadUntilTouch();
        SendGift(GiftData.GiftType.Pearl, 100);
        SendGift(GiftData.GiftType.Chest, 2);
        SendGift(GiftData.GiftType.VipPack, 1);
        Tap();
        // Five frames let the gift check answer and the gift pop-up open.
        FrameLoop.RunFrames(5);

        var popUp = (GiftPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.GIFT);
        Assert.True(popUp.gameObject.activeSelf);
        // The pearl gift shows as gems and the chest count as the chest text; the VIP pack has no
        // text and instead turns its shop item active.
        Assert.Equal(("100", "2"), (popUp.gemText.text.text, popUp.chestText.text.text));
        Assert.Equal(100, (int)PlayerSystem.Instance.Gems);
        Assert.Equal(2, CoopManager.Instance.UnopenedChests);
        Assert.True(ShopManager.Instance.VipPackShopItem.IsActive);
        // An empty pending list means the given gifts are not held for another round; the reopen
        // below confirms the gems stay at 100.
        Assert.Empty(PlayerSystem.Instance.PendingGiftData);
        Click(popUp.closeButton);

        Reopen(keepLocalData: true);
        StartGame();
        Assert.False(IsShown(PopUpManager.PopUpType.GIFT));
        Assert.Equal(100, (int)PlayerSystem.Instance.Gems);
    }

    [Fact]
    public void EntryGift_TheJoinThatFillsItsDayOpensItToClaimTheDaysSkillPointsOnce()
    {
        GameAgent.SimulateSignIn("alice");
        StartGame();
        SlideOutAndClick(UIManager.Instance.joinTournamentButton);
        Click(((TournamentPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.TOURNAMENT)).joinButton);
        // Five frames let the join go through and the entry gift open.
        FrameLoop.RunFrames(5);

        var entryGift = (EntryGiftPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.ENTRY_GIFT);
        Assert.True(entryGift.gameObject.activeSelf);
        int points = SkillManager.Instance.SkillPoints;
        Click(entryGift.claimButton);
        // The second claim click checks the claim is taken once: the points rise by 10, not 20.
        Click(entryGift.claimButton);
        FrameLoop.RunSeconds(1);
        Assert.Equal(points + 10, SkillManager.Instance.SkillPoints);
        // The single join raises the tournaments-joined achievement to level 1.
        Assert.Equal(1, AchievementsManager.Instance.TournamentsJoinedAchievement.CurrentLevel);
        Assert.False(entryGift.gameObject.activeSelf);
    }

    [Fact]
    public void EventNotice_TheAnnouncedButterflyEventsNoticeShowsByItselfOnceAndOnTheEventButton()
    {
        // The event starts three days after ServerNow and ends after ten, so at this start it is
        // announced but not yet running.
        ParseServerStandIn.AddEvent("TRADEWAR2019_BFLY", ServerNow.AddDays(3), ServerNow.AddDays(10));
        // Starting from a saved, named player avoids the empty first start, where the introduction
        // plays.
        SavedBefore(new PlayerSystemSaveData { Name = "Pinchy" });
        StartGame();
        PopUp notice = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.EVENTNOTICE);
        Assert.True(notice.gameObject.activeSelf);
        Click(notice.closeButton);

        Reopen(keepLocalData: true);
        StartGame();
        // On the second start the notice no longer opens by itself, yet the butterfly event button
        // still opens it.
        Assert.False(IsShown(PopUpManager.PopUpType.EVENTNOTICE));
        Click(UIManager.Instance.butterflyEventButton);
        Assert.True(IsShown(PopUpManager.PopUpType.EVENTNOTICE));
    }
}
