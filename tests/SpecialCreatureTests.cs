/*
 * Tests the special crab slots held by SpecialCreatureSystem. GoldenCrab fetches the EvmevanCrab
 * slot, and SpecialRows collects the special crab rows that are active in the crab list. The tests
 * unlock the crab and watch it spawn and kill by itself, unlock, buy and select skins through the
 * details pop-up, and launch a burrow crab with a slide gesture.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The special crabs: the golden (Evmevan) crabs that come by themselves once owned, their skins, the burrow crab.</summary>
public class SpecialCreatureTests : CombatTest
{
    static SpecialCreatureSlot GoldenCrab
    {
        get { return SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab); }
    }

    static SpecialCreatureUpgradeListItem[] SpecialRows
    {
        // Inactive children are included and then filtered by their own activeSelf, so rows count
        // even while the list itself is hidden.
        get { return UIManager.Instance.uiPlayerCreatureList.GetComponentsInChildren<SpecialCreatureUpgradeListItem>(true).Where(r => r.gameObject.activeSelf).ToArray(); }
    }

    [Fact]
    public void SpecialCreature_AnOwnedGoldenCrabIsListedAndSendsItsCrabsByItself()
    {
        StartOnAnEmptyField();
        SpecialCreatureSlot crab = GoldenCrab;
        Assert.True(crab.IsLocked);
        Assert.Empty(SpecialRows);

        // What the shop grants for the crab pack.
        SpecialCreatureSystem.Instance.UnlockCreatureSlot(SpecialCreatureSystem.CreatureType.EvmevanCrab);
        Assert.False(crab.IsLocked);
        Assert.Equal(1, (int)crab.Level);
        // An unlocked golden crab at level 1 already hits harder than the player's first crab
        // slot.
        Assert.True(crab.FinalDamage > PlayerCreatureSystem.Instance.CreatureSlots[0].FinalDamage);
        Assert.Single(SpecialRows);

        Monster monster = MonsterSystem.Instance.ActiveMonster;
        // The frame budget counts 60 frames a second like the other waits: the spawn interval in
        // frames plus 60 spare, so an interval of 5 seconds allows 360 frames.
        Assert.True(FrameLoop.RunUntil(() => CreatureSpawnManager.Instance.allActiveCreatures.Any(c => c.OriginCreatureSlot == crab), (int)(crab.AutoSpawnInterval * 60) + 60));
        Assert.True(FrameLoop.RunUntil(() => !monster.IsAlive, 60 * 3));
        // Exactly one kill, the monster that was active when the crab was unlocked.
        Assert.Equal(1, MonsterSystem.Instance.MonstersKilled);
    }

    [Fact]
    public void ASpecialSkinDressesBothGoldenCrabsAndAlertsUntilTheDetailsAreSeen()
    {
        StartGame();
        SpecialCreatureSystem.Instance.UnlockCreatureSlot(SpecialCreatureSystem.CreatureType.EvmevanCrab);
        SpecialCreatureUpgradeListItem row = SpecialRows.Single();
        // The crab's first listed skin is used as the special skin under test.
        string skin = GoldenCrab.BaseSetting.skinDataList[0].name;

        SpecialCreatureSystem.Instance.UnlockSpecialSkins(skin);
        Assert.True(SpecialCreatureSystem.Instance.HasSpecialSkins(skin));
        Assert.All(SpecialCreatureSystem.Instance.CreatureSlots, s => Assert.Equal(skin, s.SelectedSkin));
        // Same checks identity: the thumbnail is the very sprite of the selected skin.
        Assert.Same(GoldenCrab.GetSkinData(skin).upgradeThumbnail, GoldenCrab.CreatureThumbnailSprite);
        Assert.True(row.alertIcon.IsAlerting);

        OpenMenuTab(0);
        Assert.True(row.listItem.SimulateClick());
        FrameLoop.RunFrame();
        var details = (SpecialCreatureDetailsPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.SPECIAL_CREATURE_DETAILS);
        Assert.True(details.gameObject.activeSelf);
        // Opening the details pop-up clears the alert on the row.
        Assert.False(row.alertIcon.IsAlerting);

        // A locked skin's cell offers it for its gems; bought, both crabs wear it, and a tap on an owned one puts that on.
        PlayerSystem.Instance.AddGems(300);
        // The displayed gem counter is synced to the gems just added.
        PlayerSystem.Instance.SyncDisplayedGems();
        // The second skin cell is locked, which its visible price shows.
        SkinSelectionButton locked = details.skinSelectionButtons[1];
        Assert.True(locked.priceObject.activeSelf);
        Assert.True(locked.GetUIItem().SimulateClick());
        var buy = (BuySkinPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.BUY_SKIN);
        Assert.True(buy.gameObject.activeSelf);
        Assert.True(buy.yesButton.GetUIItem().SimulateClick());
        // Buying the skin uses all 300 gems.
        Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
        Assert.All(SpecialCreatureSystem.Instance.CreatureSlots, s => Assert.Equal(locked.CurrentSkinData.name, s.SelectedSkin));
        Assert.False(locked.priceObject.activeSelf);
        Assert.True(details.skinSelectionButtons[0].GetUIItem().SimulateClick());
        Assert.Equal(skin, GoldenCrab.SelectedSkin);

        // A skin the crabs do not own cannot be worn.
        GoldenCrab.SelectSkin("NOT_OWNED");
        // Selecting a skin that is not owned leaves the current skin on.
        Assert.Equal(skin, GoldenCrab.SelectedSkin);
    }

    [Fact]
    public void ABurrowCrabLaunchesOnlyOnAFullSlideAndStrikesTheMonster()
    {
        StartOnAnEmptyField();
        PlayerSystem.Instance.AddBurrowCrabCount(2);
        UIManager.Instance.UpdateLaunchBurrowCrabButton();
        BurrowCrabLaunchButton button = UIManager.Instance.launchBurrowCrabButton;
        Assert.True(button.gameObject.activeInHierarchy);
        Monster monster = MonsterSystem.Instance.ActiveMonster;
        BigNumber health = monster.CurrentHealth;

        Assert.True(button.GetUIItem().SimulateClick());
        FrameLoop.RunFrames(60);
        // A plain tap on the button launches nothing even after 60 frames; the count stays 2.
        Assert.Equal(2, PlayerSystem.Instance.BurrowCrabCount);

        Vector3 start = new Vector3(100f, 100f, 0f);
        FrameLoop.TouchDown(start);
        FrameLoop.RunFrame();
        button.GetUIItem().SimulateDown();
        // The touch moves 50 units past the button's slide distance, so the slide counts as full.
        FrameLoop.TouchMove(start + new Vector3(button.slideDistance + 50f, 0f, 0f));
        FrameLoop.RunFrame();
        button.GetUIItem().SimulateUp();
        FrameLoop.TouchUp();
        // The full slide spends one burrow crab.
        Assert.Equal(1, PlayerSystem.Instance.BurrowCrabCount);
        // Either a kill or any loss of health within three seconds shows the strike landed.
        Assert.True(FrameLoop.RunUntil(() => !monster.IsAlive || monster.CurrentHealth < health, 60 * 3));
    }
}
