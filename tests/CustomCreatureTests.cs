/*
 * Tests that custom crab parts complete sets, raise the set damage bonus and show up in the king
 * crab's details pop-up, and that the king crab is revealed only at the first coop battle. Acquire
 * looks a part up by its short key in the manager's part dictionary and acquires it again from
 * that part's settings. The first test counts the OnNewSetAcquired event against
 * CurrentBonusSetDmg as parts arrive. The second enlarges the loaded set list before StartGame so
 * there are more sets than grid cells. The third loads from a saved player, opens coop chests
 * until a set completes, and then starts coop battles.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The custom crab's parts, collected from chests, the sets they complete, and the pop-up showing them.</summary>
public class CustomCreatureTests : EconomyTest
{
    /// <summary>
    /// Returns the acquired part's data, whose IsNew and Level the tests read after each
    /// acquisition.
    /// </summary>
    static CustomCreaturePartData Acquire(string shortKey)
    {
        CustomCreatureManager creatures = CustomCreatureManager.Instance;
        return creatures.AcquireNewPart(creatures.GetAllPartsDictionary()[shortKey].PartSettings);
    }

    [Fact]
    public void CustomCreatures_TheFourPartsOfASetCompleteItOnceAndItsBonusCounts()
    {
        StartGame();
        CustomCreatureManager creatures = CustomCreatureManager.Instance;
        int newSets = 0;
        // Counts each time the manager reports a newly completed set, so the asserts can tell a
        // set completed once from a set counted again.
        creatures.OnNewSetAcquired += () => newSets++;

        // Three kc_1 parts and one kc_2 leg make four distinct parts that complete no set, so each
        // is new while the set count and bonus both stay at zero.
        foreach (string part in new[] { "kc_1_body", "kc_1_clawleft", "kc_1_clawright", "kc_2_legs" })
            Assert.True(Acquire(part).IsNew);
        Assert.Equal((0, 0), (newSets, creatures.CurrentBonusSetDmg));

        // The fourth kc_1 part completes kc_1_set, which gives one event and a bonus of 1 for this
        // common set.
        Acquire("kc_1_legs");
        Assert.Equal((1, 1), (newSets, creatures.CurrentBonusSetDmg));
        CreatureSetData set = creatures.GetCreatureSetNoDict()["kc_1_set"];
        Assert.True(set.isNew);
        Assert.Equal(1, set.noOfSet);

        // A second copy of one part levels it but makes no second set.
        Assert.Equal(2, Acquire("kc_1_body").Level);
        // Only kc_1_body is a body so far, so its duplicate leaves the unique count at 1 and the
        // set count and bonus at 1.
        Assert.Equal((1, 1, 1), (newSets, creatures.CurrentBonusSetDmg, creatures.TotalUniqueBodyPartsCollected));

        // A rare set counts three times a common one.
        foreach (string part in new[] { "kc_2_body", "kc_2_clawleft", "kc_2_clawright" })
            Acquire(part);
        // The kc_2 leg came earlier, so these three parts complete kc_2_set: newSets goes from 1
        // to 2 and the bonus from 1 to 4, the rare set adding 3.
        Assert.Equal((2, 4), (newSets, creatures.CurrentBonusSetDmg));
        Assert.True(creatures.GetCreatureSetNoDict()["kc_2_set"].isNew);

        // The crab tab's all-crabs row opens the king crab's pop-up, whose collection counts each set once.
        Click(UIManager.Instance.uiMenuTabButtons[0]);
        // The click's result is asserted, so the test fails here if the row's list item does not
        // take the click.
        Assert.True(UIManager.Instance.uiPlayerCreatureList.GetComponentInChildren<AllPlayerCreatureUpgradeListItem>().listItem.SimulateClick());
        FrameLoop.RunFrame();
        Assert.True(IsShown(PopUpManager.PopUpType.CUSTOM_CREATURE_DETAILS));
        var details = (CustomCreatureDetailsPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.CUSTOM_CREATURE_DETAILS);
        Click(details.collectionButton);
        Assert.True(details.collectionCointainer.activeSelf);
        // Two cells read x1, one for each completed set, so the duplicate body did not make kc_1
        // read x2.
        Assert.Equal(2, details.collectionTabUI.GetComponentsInChildren<CollectionItemUI>().Count(cell => cell.setAmountText.text == "x1"));
    }

    [Fact]
    public void WithMoreSetsThanCellsTheCollectionShowsTwentyOneAndTheSeenNewSetAlertGoesDark()
    {
        // The set data lists 22 sets, one more than the grid's 21 cells.
        CustomCreatureSetObject sets = Resources.Load<CustomCreatureSetObject>("Data/CustomCreatures/Sets");
        // The padding sets copy the first set's creature data under fresh short keys, and they are
        // added before StartGame so the game starts with the longer list.
        CreatureSet first = sets.creatureSetList[0];
        // The loop starts at the loaded count, so it adds only what is needed to reach 22, and
        // adds nothing if the list already holds that many.
        for (int i = sets.creatureSetList.Count; i < 22; i++)
            sets.creatureSetList.Add(new CreatureSet { shortKey = "kc_set_" + i, creatureData = first.creatureData });
        StartGame();
        foreach (string part in new[] { "kc_1_body", "kc_1_clawleft", "kc_1_clawright", "kc_1_legs" })
            Acquire(part);

        Click(UIManager.Instance.uiMenuTabButtons[0]);
        Assert.True(UIManager.Instance.uiPlayerCreatureList.GetComponentInChildren<AllPlayerCreatureUpgradeListItem>().listItem.SimulateClick());
        FrameLoop.RunFrame();
        var details = (CustomCreatureDetailsPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.CUSTOM_CREATURE_DETAILS);
        Assert.True(details.collectionTabUI.buttonAlertIcon.gameObject.activeSelf);
        Click(details.collectionButton);
        CollectionItemUI[] cells = details.collectionTabUI.GetComponentsInChildren<CollectionItemUI>();
        // The grid shows 21 cells even though 22 sets exist.
        Assert.Equal(21, cells.Length);
        // The first cell alerts for the newly completed set, and the tab button alerted before the
        // collection was opened.
        Assert.True(cells[0].itemAlertIcon.gameObject.activeSelf);
        // The new set seen, its alert goes dark.
        Click(details.closeButton);
        // Once the collection has been shown, closing the pop-up clears the tab button's alert.
        Assert.False(details.collectionTabUI.buttonAlertIcon.gameObject.activeSelf);
    }

    [Fact]
    public void KingCrabReveal_SetsCompletedFromChestsRevealNothingTheFirstCoopBattleRevealsTheAssembledCrabOnce()
    {
        // The sign-in and a seeded save make the game load an existing player before the first
        // touch.
        GameAgent.SimulateSignIn("alice");
        SavedBefore(new PlayerSystemSaveData { Name = "Pinchy" });
        LoadUntilTouch();
        // Fifteen gifted chests give the loop below chests to open; the tap and frames let the
        // gift pop-up appear before it is closed.
        SendGift(GiftData.GiftType.Chest, 15);
        Tap();
        FrameLoop.RunFrames(5);
        Click(PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.GIFT).closeButton);
        CoopTests.OpenCoop();
        CoopMainPopUp coop = (CoopMainPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.COOP_MAIN);
        CoopChestPopUp chests = coop.chestPopUp;
        Click(coop.chestButton);

        // A fixed seed for Unity's random makes the chest contents repeat on every run, so the
        // loop reaches a completed set before the chests run out.
        Random.InitState(7);
        // The loop stops at the first completed set or when no unopened chest is left, and the
        // assert below fails in the second case.
        while (CustomCreatureManager.Instance.CurrentBonusSetDmg == 0 && CoopManager.Instance.UnopenedChests > 0)
        {
            Click(chests.chestButton);
            // Waits up to 600 frames for the chest's next button to become clickable.
            Assert.True(FrameLoop.RunUntil(() => chests.nextUiItem.enabled, 600));
            chests.nextUiItem.SimulateClick();
            FrameLoop.RunSeconds(1);
        }
        Assert.True(CustomCreatureManager.Instance.CurrentBonusSetDmg > 0);
        // A set completed from chests does not bring up the reveal pop-up.
        Assert.False(IsShown(PopUpManager.PopUpType.CUSTOM_CREATURE_UNLOCKED));

        // The first coop battle unlocks the player's king crab, revealed with its parts.
        Click(chests.closeButton);
        Click(coop.startButton);
        Assert.True(FrameLoop.RunUntil(() => CoopGameManager.Instance.battleStartPopUp.gameObject.activeSelf, 600));
        var reveal = (CustomCreatureUnlockedPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.CUSTOM_CREATURE_UNLOCKED);
        Assert.True(reveal.gameObject.activeSelf);
        // The reveal shows the crab assembled from the parts collected, its body drawn with the
        // kc_1 body sprite.
        Assert.Equal("kc_1_body_sprite", reveal.customCreatureUI.bodySprite.CurrentSprite.name);
        Click(reveal.closeButton);
        FrameLoop.RunSeconds(2);
        Assert.False(reveal.gameObject.activeSelf);

        // After a won battle, the next one reveals nothing.
        CoopTests.WinBattle();
        // Gives back the gems that coop entry costs, so the second battle can start.
        GiveGems(CoopManager.Instance.entryGemCost);
        CoopTests.OpenCoop();
        Click(coop.startButton);
        Assert.True(FrameLoop.RunUntil(() => CoopGameManager.Instance.battleStartPopUp.gameObject.activeSelf, 600));
        // The reveal pop-up stays hidden at the second battle.
        Assert.False(reveal.gameObject.activeSelf);
    }
}
