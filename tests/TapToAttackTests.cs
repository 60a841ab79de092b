using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Base of the combat tests: beside GameTest's resets each starts without the game's plain
/// (non-scene) singletons, which would otherwise carry the last test's progress and crabs.
/// </summary>
public abstract class CombatTest : GameTest
{
    /// <summary>Starts the game and lets the crab of the tap that started it finish its attack.</summary>
    protected static void StartOnAnEmptyField()
    {
        StartGame();
        Assert.True(FrameLoop.RunUntil(() => CreatureSpawnManager.Instance.allActiveCreatures.Count == 0, 60 * 5));
    }

    /// <summary>Opens the upgrade menu on a tab (0 crabs, 1 queens) as the player does.</summary>
    protected static void OpenMenuTab(int tab)
    {
        if (!UIManager.Instance.CheckIsMenuOpen())
            Assert.True(UIManager.Instance.upgradeMenuButton.GetUIItem().SimulateClick());
        if (UIManager.Instance.uiMenuTabButtons[tab].IsEnabled)
            Assert.True(UIManager.Instance.uiMenuTabButtons[tab].GetUIItem().SimulateClick());
        FrameLoop.RunFrame();
    }

    /// <summary>Taps once every few frames until the condition holds (at most 20 seconds).</summary>
    protected static bool TapUntil(System.Func<bool> condition, int everyFrames = 5)
    {
        int frame = 0;
        return FrameLoop.RunUntil(() =>
        {
            if (frame++ % everyFrames == 0) Tap();
            return condition();
        }, 60 * 20);
    }
}

/// <summary>Taps send the player's crabs at the area's monsters; kills pay gold and move progress.</summary>
public class TapToAttackTests : CombatTest
{
    [Fact]
    public void TapToAttack_CrabsKillTheMonsterWhoseGoldAndProgressThePlayerGets()
    {
        StartOnAnEmptyField();
        Monster monster = MonsterSystem.Instance.ActiveMonster;
        BigNumber bounty = monster.Gold;
        Assert.True(bounty > BigNumber.ZERO);

        Tap();
        FrameLoop.RunFrame();
        Assert.Single(CreatureSpawnManager.Instance.allActiveCreatures);

        Assert.True(TapUntil(() => MonsterSystem.Instance.MonstersKilled == 1));
        Assert.Equal(bounty, (BigNumber)PlayerSystem.Instance.Gold);
        Assert.Equal(2, (int)PlayerSystem.Instance.Progress);
        // The coins carry the gold to the counter; the next monster of the new step comes.
        Assert.True(FrameLoop.RunUntil(() => PlayerSystem.Instance.DisplayedGold == bounty, 60 * 5));
        Assert.NotEqual(monster, MonsterSystem.Instance.ActiveMonster);
        Assert.True(MonsterSystem.Instance.ActiveMonster.IsAlive);
    }

    [Fact]
    public void KillsThatComeWhileTheRulerStillMovesAddItsMarksOneStepApart()
    {
        StartOnAnEmptyField();
        Assert.True(TapUntil(() => MonsterSystem.Instance.MonstersKilled == 4, 1));
        FrameLoop.RunSeconds(2);
        float[] marks = UIManager.Instance.progressRuler.GetComponentsInChildren<tk2dTextMesh>().Select(mark => mark.transform.position.y).OrderBy(y => y).ToArray();
        Assert.True(marks.Length >= 5);
        Assert.All(marks.Skip(1).Zip(marks, (y, below) => y - below), step => Assert.Equal(GameManager.Instance.distancePerProgress, step, 3));
    }

    [Fact]
    public void ATapWhileTheGameIsPausedSendsNoCrab()
    {
        StartOnAnEmptyField();
        GameManager.Instance.PauseGame();
        Tap();
        FrameLoop.RunFrames(2);
        Assert.Empty(CreatureSpawnManager.Instance.allActiveCreatures);

        GameManager.Instance.ResumeGame();
        Tap();
        FrameLoop.RunFrame();
        Assert.Single(CreatureSpawnManager.Instance.allActiveCreatures);
    }

    [Fact]
    public void ACrabHitsForItsDamageAndLockedCrabsAreNotSent()
    {
        StartOnAnEmptyField();
        CreatureSlot[] crabs = PlayerCreatureSystem.Instance.CreatureSlots;
        Assert.False(crabs[0].IsLocked);
        Assert.True(crabs[1].IsLocked);

        Monster monster = MonsterSystem.Instance.ActiveMonster;
        BigNumber before = monster.TotalDamageTaken;
        Tap();
        Assert.True(FrameLoop.RunUntil(() => monster.TotalDamageTaken > before, 60 * 5));
        Assert.Equal(crabs[0].FinalDamage, monster.TotalDamageTaken - before);
        Assert.All(CreatureSpawnManager.Instance.allActiveCreatures, c => Assert.Same(crabs[0], c.OriginCreatureSlot));
    }
}
