using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 25: gifts and notices. Nothing in the game opens the gift, welcome or compensation
/// pop-ups (no pop-up type, no caller), so these tests open them as their button would.
/// </summary>
public class GiftTests : EconomyTest
{
    [Fact]
    public void GiftsAndNotices_APlayerWhoLostCoopFragmentsIsCompensatedWithOneEventChestOnce()
    {
        SaveGameSystem.Instance.SetSaveData(JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            { "Player", JsonConvert.SerializeObject(new PlayerSystemSaveData_v3_2_3 { Name = "Lost", Progress = 40 }) }, { SaveGameSystem.SAVEKEY_VERSION, "33" },
        }));
        StartGame();
        CompensationPopUp popUp = ScenePopUp<CompensationPopUp>();
        for (int i = 0; i < 2; i++)
        {
            popUp.ShowPopUp();
            Click(popUp.closeButton);
        }

        Assert.Equal(1, CoopManager.Instance.UnopenedEventChests);
        Assert.True((bool)Saved("Player")["PlayerGotCompensation"]);
    }

    [Fact]
    public void Compensation_IsNotForOtherPlayers()
    {
        StartGame();
        CompensationPopUp popUp = ScenePopUp<CompensationPopUp>();
        popUp.ShowPopUp();
        Click(popUp.closeButton);
        Assert.Equal(0, CoopManager.Instance.UnopenedEventChests);
    }

    [Fact]
    public void Welcome_ABlankNameCannotCloseItAndATypedOneIsTakenTrimmed()
    {
        StartGame();
        WelcomeMessagePopUp welcome = ScenePopUp<WelcomeMessagePopUp>();
        welcome.ShowPopUp();
        FrameLoop.RunSeconds(1.5f);
        welcome.nameInputField.Type("   ");
        Click(welcome.closeButton);
        Assert.True(welcome.gameObject.activeSelf);

        welcome.nameInputField.Type(" Pinchy ");
        Click(welcome.closeButton);
        FrameLoop.RunSeconds(1.5f);
        Assert.Equal("Pinchy", PlayerSystem.Instance.Name);
        Assert.False(welcome.gameObject.activeSelf);
    }
}
