using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 28: the options (name, power saving, language and sound, community links, rate app).</summary>
public class OptionsTests : EconomyTest
{
    [Fact]
    public void Options_ChangeName_AProfaneNameIsRefusedAndACleanOneIsTakenTrimmed()
    {
        StartGame();
        PlayerSystem.Instance.ChangeName("Crab");
        ChangeNamePopUp popUp = ScenePopUp<ChangeNamePopUp>();
        popUp.ShowPopUp();
        FrameLoop.RunSeconds(1);
        Assert.False(popUp.changeNameButton.IsEnabled);

        popUp.playerNameInputField.Type("  B1tchy Crab ");
        Click(popUp.changeNameButton);
        Assert.True(popUp.messageTextObj.activeSelf);
        Assert.Equal("Crab", PlayerSystem.Instance.Name);

        popUp.playerNameInputField.Type("  Sandy Claws ");
        Click(popUp.changeNameButton);
        FrameLoop.RunSeconds(1);
        Assert.Equal("Sandy Claws", PlayerSystem.Instance.Name);
        Assert.False(popUp.gameObject.activeSelf);
    }

    [Fact]
    public void PowerSaving_ASavedChoiceIsRestoredAndTheToggleTurnsItOff()
    {
        PlayerPrefs.SetInt("PowerSaveMode", 1);
        StartGame();
        PowerSavingUI powerSaving = new GameObject("PowerSavingUI").AddComponent<PowerSavingUI>();
        SceneWiring.FillReferences(powerSaving);
        powerSaving.Init();
        Assert.Equal(30, Application.targetFrameRate);
        Assert.False(CreatureSpawnManager.Instance.hasEffect);

        Click(powerSaving.button);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.True(CreatureSpawnManager.Instance.hasEffect);
        Assert.Equal(0, PlayerPrefs.GetInt("PowerSaveMode"));
    }

    [Fact]
    public void LanguageAndSound_TheChoicesAreKeptForTheNextStart()
    {
        StartGame();
        Assert.False(MultiLanguageSetting.Instance.SetLanguage("xx"));
        Assert.True(MultiLanguageSetting.Instance.SetLanguage("ja"));
        AudioManager.Instance.IsMusicOn = false;

        Reopen(keepLocalData: true);
        LoadUntilTouch();
        Assert.Equal("ja", Evmevan.Language.CurrentLanguage);
        Assert.False(AudioManager.Instance.IsMusicOn);
        Assert.True(AudioManager.Instance.IsSoundOn);
    }

    [Fact]
    public void CommunityLinks_OpenTheirPageAndAFollowIsRewardedOnce()
    {
        StartGame();
        FollowUsPopUp followUs = ScenePopUp<FollowUsPopUp>();
        followUs.ShowPopUp();
        followUs.OpenFacebookUrl();
        followUs.OpenFacebookUrl();
        ScenePopUp<CommunityPopUp>().OpenDiscordUrl();

        Assert.Equal(RewardManager.Instance.FollowReward.GetRewardAmount(), (int)PlayerSystem.Instance.Gems);
        Assert.Equal(3, Application.OpenedUrls.Count);
        Assert.Equal(2, Application.OpenedUrls.Distinct().Count());
    }

    [Fact]
    public void RateApp_YesOpensTheStoreAndRewardsOnceNoOnlyRecordsTheAsk()
    {
        StartGame();
        RateAppPopUp rate = ScenePopUp<RateAppPopUp>();
        rate.ShowPopUp();
        Click(rate.yesButton);
        Click(rate.yesButton);
        Assert.Equal(RewardManager.Instance.RateAppReward.GetRewardAmount(), (int)PlayerSystem.Instance.Gems);
        Assert.Single(Application.OpenedUrls);
        Assert.True(RewardManager.Instance.HasAskedForRating);
        Assert.True(rate.collectButton.gameObject.activeSelf);

        Reopen(keepLocalData: false);
        StartGame();
        rate = ScenePopUp<RateAppPopUp>();
        rate.ShowPopUp();
        Click(rate.noButton);
        Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
        Assert.True(RewardManager.Instance.HasAskedForRating);
        Assert.False(rate.gameObject.activeSelf);
    }
}
