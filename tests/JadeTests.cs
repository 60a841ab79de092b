using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the monthly event's tests: the game server runs the MONTHLY event of its seed file
/// (stubs/Parse/server_data.json) on a fixed clock, and the player is past the event's unlock.
/// </summary>
public abstract class MonthlyEventTest : EconomyTest
{
    protected DateTime ServerNow = new DateTime(2031, 5, 6, 3, 0, 0, DateTimeKind.Utc);

    protected MonthlyEventTest()
    {
        ParseServerStandIn.Clock = () => ServerNow;
    }

    /// <summary>Plays a save past the event's unlock, holding runePoints of this month's event.</summary>
    protected static void StartPastTheUnlock(int runePoints = 0)
    {
        string runes = JsonConvert.SerializeObject(new { EventId = "monthlyEvent_20310501", Points = runePoints, Memory = new int[0], PreviousMemory = new int[0] });
        SaveGameSystem.Instance.SetSaveData(JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            { "Player", JsonConvert.SerializeObject(new PlayerSystemSaveData { Name = "Jade", Progress = 120 }) }, { "MonthlySkill", runes }, { SaveGameSystem.SAVEKEY_VERSION, "59" },
        }));
        StartGame();
        FrameLoop.RunFrames(60);
    }

    protected static PremiumBurstSpawnPopup OpenTheScarabOffer()
    {
        Click(UIManager.Instance.ancientScarabButton);
        Assert.True(IsShown(PopUpManager.PopUpType.ANCIENT_SCARAB_POPUP));
        return (PremiumBurstSpawnPopup)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.ANCIENT_SCARAB_POPUP);
    }

    /// <summary>Buys the scarab's burst of bugs and taps each bug in view until the burst ends.</summary>
    protected static void CatchABurstOfBugs()
    {
        PremiumBurstSpawnPopup offer = OpenTheScarabOffer();
        GiveGems(100);
        Click(offer.yesButton);
        Click(offer.confirmButton);
        Camera camera = GameManager.Instance.gameCamera;
        Assert.True(FrameLoop.RunUntil(() =>
        {
            GameObject bug = FrameLoop.SceneObjects.FirstOrDefault(o => o && o.name == "EventBug" && Mathf.Abs(o.transform.position.y) < 600f);
            if (bug != null && FrameLoop.Frame % 3 == 0)
            {
                FrameLoop.Tap(camera.WorldToScreenPoint(bug.transform.position));
            }
            return !EventBugManager.Instance.IsPremiumSpawning;
        }, 60 * 30));
    }

    /// <summary>The scarab's pop-up, where the scarab button leads, opens the monthly screen.</summary>
    protected static MonthlyTreeManager OpenTheMonthlyScreen()
    {
        Click(OpenTheScarabOffer().transform.Find("MonthlyTreeButton").GetComponent<SpriteButton>());
        Assert.True(MonthlyTreeManager.Instance.monthlyTreeObject.activeSelf);
        Assert.Equal(GameManager.GameState.Paused, GameManager.Instance.CurrentGameState);
        return MonthlyTreeManager.Instance;
    }
}

/// <summary>The scarab's burst of bugs fills the jade bar of the monthly level; its lootbox takes the levels.</summary>
public class JadeTests : MonthlyEventTest
{
    [Fact]
    public void AncientJadeAndScarab_CaughtBugsFillTheJadeBarAndItsLootboxTakesTheLevels()
    {
        StartPastTheUnlock();
        CatchABurstOfBugs();
        // 30 bugs of 10 exp: levels of 100 and 150 exp, and 50 toward the next 200.
        MonthlyLevelManager jade = MonthlyLevelManager.Instance;
        Assert.Equal(2, jade.NewLevelCount);
        Assert.Equal(50, jade.CurrentExp);
        Assert.Equal("2", UIManager.Instance.ancientScarabButton.alertText.text);

        // The bar stays full until the lootbox takes the new levels, then holds the exp between its margins.
        MonthlyTreeManager screen = OpenTheMonthlyScreen();
        AncientJadeProgressBarUi bar = screen.jadeProgressBar;
        Assert.Equal(1f - bar.rightMarginClip, bar.clippedSpriteBar.clipTopRight.x, 3);
        Click(screen.jadeLootbox.button);
        FrameLoop.RunSeconds(0.6f);
        Assert.Equal(0, jade.NewLevelCount);
        Assert.Equal("50/200", bar.progressText.text);
        Assert.Equal(bar.leftMarginClip + (1f - bar.leftMarginClip - bar.rightMarginClip) * 0.25f, bar.clippedSpriteBar.clipTopRight.x, 3);

        Click(screen.closeButton);
        Assert.Equal(GameManager.GameState.Playing, GameManager.Instance.CurrentGameState);
    }

    [Fact]
    public void AScarabBurstIsRefusedWhenShortOfGems()
    {
        StartPastTheUnlock();
        PremiumBurstSpawnPopup offer = OpenTheScarabOffer();
        GiveGems(99);
        Click(offer.yesButton);
        Click(offer.confirmButton);
        Assert.True(IsShown(PopUpManager.PopUpType.NOT_ENOUGH_GEM));
        Assert.Equal(99, (int)PlayerSystem.Instance.Gems);
        Assert.False(EventBugManager.Instance.IsPremiumSpawning);
    }

    [Fact]
    public void BugsCaughtOutsideTheMonthlyEventGiveNoJade()
    {
        // Only the monthly event's preparation runs (the scarab shows for it too).
        ParseServerStandIn.LoadData("""{"events": [{"objectId": "gene", "eventCode": "MONTHLY_GENE", "recurrence": "monthly"}]}""");
        StartPastTheUnlock();
        CatchABurstOfBugs();
        Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
        Assert.Equal(0, MonthlyLevelManager.Instance.CurrentExp);
        Assert.Equal(0, MonthlyLevelManager.Instance.NewLevelCount);
    }
}
