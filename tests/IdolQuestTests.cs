/*
 * The constructor starts the game for every test. A test raises progress with IncreaseProgress and
 * kills by hitting the active monster for its whole health. It advances missions by feeding
 * MissionManager.UpdateObjective amounts that complete them. It then checks the current idol and
 * its main mission's progress, which counts completed missions as fragments. Two tests add further
 * steps: one prestiges, and the other saves and reopens to check what carries over.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Idol quests: past distance 50 a kill gives the first idol; each of its five missions done is a
/// fragment, and five fragments let the quest pop-up claim the idol's reward, after which the next
/// idol comes with a kill.
/// </summary>
public class IdolQuestTests : OnlineTest
{
    public IdolQuestTests()
    {
        StartGame();
    }

    static IdolQuestManager Quests => IdolQuestManager.Instance;
    static MissionManager Missions => MissionManager.Instance;

    /// <summary>The player's crabs kill the monster on the field (it has to arrive first); an idol it gives shows its view.</summary>
    static void KillAMonster()
    {
        // Waits up to 600 frames for a living monster, since a kill needs one on the field.
        Assert.True(FrameLoop.RunUntil(() => MonsterSystem.Instance.ActiveMonster != null && MonsterSystem.Instance.ActiveMonster.IsAlive, 600));
        Monster monster = MonsterSystem.Instance.ActiveMonster;
        // A hit equal to CurrentHealth kills in one blow.
        monster.Hit(monster.CurrentHealth, false, monster.GetBodyPosition());
        // Two seconds let the death and any idol view play out.
        FrameLoop.RunSeconds(2);
    }

    /// <summary>What the five missions count happens in play.</summary>
    static void DoTheMissions(int count = 5)
    {
        // Each amount completes one mission, and Take(count) does only the first count of them;
        // DoTheMissions(3) covers monster kills, clicks and boss kills, giving three fragments.
        var done = new (MissionManager.Objective, int)[]
        {
            (MissionManager.Objective.MonsterKills, 10), (MissionManager.Objective.Clicks, 50), (MissionManager.Objective.BossKills, 1),
            (MissionManager.Objective.FairiesActivated, 1), (MissionManager.Objective.CrabLevelUpgraded, 10),
        };
        foreach ((MissionManager.Objective objective, int amount) in done.Take(count))
        {
            Missions.UpdateObjective(objective, amount);
        }
    }

    [Fact]
    public void IdolQuest_FiveMissionsDoneEarnTheRayIdolsRewardAndTheNextIdolFollows()
    {
        // Raising progress by 60 from a fresh start puts the player past distance 50, so the next
        // kill gives the first idol.
        PlayerSystem.Instance.IncreaseProgress(60);
        KillAMonster();
        Assert.Equal(IdolQuestManager.IdolQuests.GoldenRayIdol, Quests.CurrentIdolQuest);
        Assert.True(UIManager.Instance.idolQuestButton.IsEnabled);

        bool completed = false;
        // The handler is hooked before the missions run so the completion raised by the fifth one
        // is caught.
        Quests.OnActiveIdolQuestComplete += () => completed = true;
        DoTheMissions();
        Assert.Equal(5, Quests.ActiveMainMission.CurrentProgress);
        Assert.True(completed);

        Click(UIManager.Instance.idolQuestButton);
        var popUp = (IdolQuestPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.IDOLQUEST);
        Assert.True(popUp.gameObject.activeSelf);
        Assert.True(popUp.CanClaim);
        BigNumber gold = PlayerSystem.Instance.Gold;
        Click(popUp.claimButton);
        FrameLoop.RunSeconds(3);
        Assert.False(popUp.gameObject.activeSelf);
        Assert.True(Missions.goldenRayIdolQuest.MainMission.IsMissionComplete);
        // The ray's reward: a burst of gold.
        Assert.True(PlayerSystem.Instance.Gold > gold);
        // After the claim no idol is current until another kill, which brings the burrower with
        // its mission back at 0.
        Assert.Equal(IdolQuestManager.IdolQuests.None, Quests.CurrentIdolQuest);

        KillAMonster();
        Assert.Equal(IdolQuestManager.IdolQuests.BurrowerCrabIdol, Quests.CurrentIdolQuest);
        Assert.Equal(0, Quests.ActiveMainMission.CurrentProgress);
    }

    [Fact]
    public void NoIdol_BeforeDistance50AndFromDailyBossesNoIdolIsGiven()
    {
        // Without raised progress the player is short of distance 50, so this kill gives no idol.
        KillAMonster();
        Assert.Equal(IdolQuestManager.IdolQuests.None, Quests.CurrentIdolQuest);

        // Progress is raised only to the daily dungeon's requirement; killing its boss still gives
        // no idol.
        PlayerSystem.Instance.IncreaseProgress(FormulaSettings.Instance.gameVars.dailyDungeonProgressRequirement);
        Assert.True(DailyDungeonGameManager.Instance.EnterDailyDungeon());
        Monster boss = DailyDungeonGameManager.Instance.Boss;
        boss.Hit(boss.CurrentHealth, false, boss.GetBodyPosition());
        Assert.Equal(IdolQuestManager.IdolQuests.None, Quests.CurrentIdolQuest);
    }

    [Fact]
    public void AfterAPrestigeWithoutTheRayIdolTheBurrowerIdolComesBeforeTheMiniCrabs()
    {
        PlayerSystem.Instance.IncreaseProgress(599);
        PrestigeTests.Restart();
        Assert.Equal(1, PlayerSystem.Instance.PrestigeCount);
        KillAMonster();
        Assert.Equal(IdolQuestManager.IdolQuests.BurrowerCrabIdol, Quests.CurrentIdolQuest);
    }

    [Fact]
    public void SaveAndLoad_TheQuestAndItsFragmentsSurviveAReopen()
    {
        PlayerSystem.Instance.IncreaseProgress(60);
        KillAMonster();
        DoTheMissions(3);
        GameManager.Instance.SaveGame(true);

        Reopen(keepLocalData: true);
        StartGame();
        Assert.Equal(IdolQuestManager.IdolQuests.GoldenRayIdol, Quests.CurrentIdolQuest);
        Assert.Equal(3, Quests.ActiveMainMission.CurrentProgress);
        // Running all five after three were done before the reopen gives 5, not 8, so the three
        // done earlier are not counted again.
        DoTheMissions();
        Assert.Equal(5, Quests.ActiveMainMission.CurrentProgress);
    }
}
