/*
 * Tests reach pop-ups through the HUD settings button and the menu's entries and click buttons
 * found by field or by child name. They then check the effects: player data, prefs, frame rate,
 * language, audio and the URLs recorded in Application.OpenedUrls. Several tests repeat an action
 * or reopen, or play on to the next progress. This checks that a choice persists or that a reward
 * is given once.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The options (name, power saving, language and sound, community links) reached through the menu, and the rate app request.</summary>
public class OptionsTests : EconomyTest
{
    /// <summary>Opens the menu with the HUD's settings button.</summary>
    static MenuPopUp OpenMenu()
    {
        Click(UIManager.Instance.settingsMenuButton);
        return (MenuPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.MENU);
    }

    /// <summary>Opens the menu and the pop-up its button of type T opens.</summary>
    static T OpenFromMenu<T>() where T : PopUp
    {
        // Single demands exactly one menu entry whose pop-up is a T; zero or two matches fail the
        // test.
        MenuPopUp.Entry entry = OpenMenu().entries.Single(e => e.popUp is T);
        Click(entry.button);
        Assert.True(entry.popUp.gameObject.activeSelf);
        return (T)entry.popUp;
    }

    /// <summary>The button the scene put on a pop-up under that name.</summary>
    static SpriteButton Button(Component popUp, string name)
    {
        return popUp.transform.Find(name).GetComponent<SpriteButton>();
    }

    [Fact]
    public void Options_ChangeName_AProfaneNameIsRefusedAndACleanOneIsTakenTrimmed()
    {
        StartGame();
        // Setting a known name first makes a refused change visible as an unchanged name.
        PlayerSystem.Instance.ChangeName("Crab");
        ChangeNamePopUp popUp = OpenFromMenu<ChangeNamePopUp>();
        FrameLoop.RunSeconds(1);
        Assert.False(popUp.changeNameButton.IsEnabled);

        // The profane name is refused: the message object shows and the name stays "Crab".
        popUp.playerNameInputField.Type("  B1tchy Crab ");
        Click(popUp.changeNameButton);
        Assert.True(popUp.messageTextObj.activeSelf);
        Assert.Equal("Crab", PlayerSystem.Instance.Name);

        // The accepted name is trimmed at both ends only: "  Sandy Claws " becomes "Sandy Claws",
        // keeping the inner space.
        popUp.playerNameInputField.Type("  Sandy Claws ");
        Click(popUp.changeNameButton);
        FrameLoop.RunSeconds(1);
        Assert.Equal("Sandy Claws", PlayerSystem.Instance.Name);
        Assert.False(popUp.gameObject.activeSelf);
    }

    [Fact]
    public void PowerSaving_ASavedChoiceIsInForceFromTheStartAndTheToggleTurnsItOff()
    {
        // A stored 1 under PowerSaveMode puts the game at 30 frames a second without spawn effects
        // from the start; the toggle brings back 60 and stores 0.
        PlayerPrefs.SetInt("PowerSaveMode", 1);
        StartGame();
        Assert.Equal(30, Application.targetFrameRate);
        Assert.False(CreatureSpawnManager.Instance.hasEffect);
        Assert.True(GameManager.Instance.IsPowerSaveOn);

        Click(OpenMenu().powerSavingUI.button);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.True(CreatureSpawnManager.Instance.hasEffect);
        Assert.Equal(0, PlayerPrefs.GetInt("PowerSaveMode"));
    }

    [Fact]
    public void LanguageAndSound_TheChoicesAreKeptForTheNextStart()
    {
        StartGame();
        // An unsupported code is rejected with false.
        Assert.False(MultiLanguageSetting.Instance.SetLanguage("xx"));
        MenuPopUp menu = OpenMenu();
        // The language buttons are indexed in parallel with supportedLanguages, so the button at
        // the index of "ja" picks Japanese.
        Click(menu.languageButtons[System.Array.IndexOf(MultiLanguageSetting.Instance.supportedLanguages, "ja")]);
        Click(menu.musicButton);

        Reopen(keepLocalData: true);
        // Loading alone is enough to check the kept choices: music stays off while sound stays on,
        // so the music button affects music only.
        LoadUntilTouch();
        Assert.Equal("ja", Evmevan.Language.CurrentLanguage);
        Assert.False(AudioManager.Instance.IsMusicOn);
        Assert.True(AudioManager.Instance.IsSoundOn);
    }

    [Fact]
    public void CommunityLinks_OpenTheirPageAndAFollowIsRewardedOnce()
    {
        StartGame();
        FollowUsPopUp followUs = OpenFromMenu<FollowUsPopUp>();
        Click(Button(followUs, "FacebookButton"));
        // The second Facebook click opens the page again, and together with Discord that makes
        // three URLs, two of them distinct; the gems still equal one follow reward.
        Click(Button(followUs, "FacebookButton"));
        Click(Button(OpenFromMenu<CommunityPopUp>(), "DiscordButton"));

        Assert.Equal(RewardManager.Instance.FollowReward.GetRewardAmount(), (int)PlayerSystem.Instance.Gems);
        Assert.Equal(3, Application.OpenedUrls.Count);
        Assert.Equal(2, Application.OpenedUrls.Distinct().Count());
    }

    /// <summary>Taps the field until the player's progress has grown by one.</summary>
    static void PlayToTheNextProgress()
    {
        // Records the whole-number progress, then taps every tenth frame for up to 1800 frames
        // until it grows.
        int progress = (int)PlayerSystem.Instance.Progress, frame = 0;
        Assert.True(FrameLoop.RunUntil(() =>
        {
            if (frame++ % 10 == 0) Tap();
            return (int)PlayerSystem.Instance.Progress > progress;
        }, 60 * 30));
    }

    [Fact]
    public void RateApp_ProgressPastTheMassiveGoldGiftAsksOnceAndYesRewardsOnce()
    {
        // The save marks the introduction and the massive gold gift as done at progress 3, so the
        // rate request is neither shown at the start nor listed in the menu until the next
        // progress.
        SavedBefore(new PlayerSystemSaveData { Name = "Pinchy", Progress = 3 }, tutorial: "{\"Intro\":true,\"MassiveGold\":true}");
        StartGame();
        Assert.False(IsShown(PopUpManager.PopUpType.RATE_APP));
        Assert.DoesNotContain(OpenMenu().entries, e => e.popUp is RateAppPopUp);
        PlayToTheNextProgress();
        var rate = (RateAppPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.RATE_APP);
        Assert.True(rate.gameObject.activeSelf);

        Click(rate.yesButton);
        // Two yes clicks open one URL and give the reward once.
        Click(rate.yesButton);
        Assert.Equal(RewardManager.Instance.RateAppReward.GetRewardAmount(), (int)PlayerSystem.Instance.Gems);
        Assert.Single(Application.OpenedUrls);
        Assert.True(rate.collectButton.gameObject.activeSelf);
        Click(rate.collectButton);
        // After collecting, the next progress does not bring the request back, and the gems stay
        // at one reward.
        PlayToTheNextProgress();
        Assert.False(rate.gameObject.activeSelf);
        Assert.Equal(RewardManager.Instance.RateAppReward.GetRewardAmount(), (int)PlayerSystem.Instance.Gems);
    }
}
