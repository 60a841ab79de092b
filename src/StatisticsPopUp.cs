/*
 * Fills a statistics pop-up with the player's current and all-time figures just before it is
 * shown, reading several singleton managers and writing formatted strings into text meshes
 * assigned in the inspector. Init hooks the share button after base initialisation succeeds, and
 * PrepareBeforeShowPopUp recomputes every value on each showing, so nothing is cached between
 * openings. The share button simply forwards to the game manager.
 */
using UnityEngine;
using System;
using UnityEngine.Serialization;

public class StatisticsPopUp : PopUp
{
	/// <summary>
	/// FormerlySerializedAs keeps inspector references saved under the earlier field name, so this
	/// mesh stays assigned after the rename.
	/// </summary>
	[FormerlySerializedAs("totalQueenSkillsText")] public tk2dTextMesh totalQueenLevelsText;
	public tk2dTextMesh allDamageIncreaseText;
	public tk2dTextMesh allAmethystDamageIncreaseText;
	public tk2dTextMesh allEmeraldDamageIncreaseText;
	public tk2dTextMesh allGarnetDamageIncreaseText;
	public tk2dTextMesh timeSinceLastEcdysisText;
	public tk2dTextMesh goldDropMultiplierText;
	public tk2dTextMesh abysswyrmChanceText;
	public tk2dTextMesh totalGoldText;
	public tk2dTextMesh totalClicksText;
	public tk2dTextMesh totalMonsterKillsText;
	public tk2dTextMesh totalBossKillsText;
	public tk2dTextMesh totalCriticalsText;
	public tk2dTextMesh furthestDistanceText;
	public tk2dTextMesh totalEcdysisText;
	public tk2dTextMesh amethystEvolutionsCollectedText;
	public tk2dTextMesh emeraldEvolutionsCollectedText;
	public tk2dTextMesh garnetEvolutionsCollectedText;
	public tk2dTextMesh goldenMonstersKilledText;
	public tk2dTextMesh playTimeText;
	public tk2dTextMesh dnaText;
	public tk2dTextMesh firefliesText;
	public SpriteButton facebookShareButton;
    
    public override bool Init()
    {
    	if(base.Init())
    	{
			// The click handler is attached only when base initialisation succeeds; otherwise Init
			// returns false without touching the button.
			facebookShareButton.OnClick += FacebookShareClickHandler;
			return true;
		}
		return false;
    }

	protected override void PrepareBeforeShowPopUp ()
	{
		base.PrepareBeforeShowPopUp ();

		const string percentFormatString = "{0}%";

		// Total levels are shown through plain ToString, unlike the later all-time counts that go
		// through NumberUtils.
		totalQueenLevelsText.SetText(AutoCreatureSystem.Instance.GetTotalLevels().ToString());

		// Values are inserted into the percent format as they are, with no scaling by 100, so a
		// value of 15 shows as "15%".
		allDamageIncreaseText.SetText(string.Format(percentFormatString, (MonoSingleton<GlobalStatSystem>.Instance.AllCreatureDamageIncrease)));
		allAmethystDamageIncreaseText.SetText(string.Format(percentFormatString, (MonoSingleton<GlobalStatSystem>.Instance.AllKrillDamageIncrease)));
		allEmeraldDamageIncreaseText.SetText(string.Format(percentFormatString, (MonoSingleton<GlobalStatSystem>.Instance.AllCrabDamageIncrease)));
		allGarnetDamageIncreaseText.SetText(string.Format(percentFormatString, (MonoSingleton<GlobalStatSystem>.Instance.AllLobsterDamageIncrease)));

		// With no prestige yet there is no meaningful last prestige date to subtract from, so a
		// dash is shown instead.
		if(PlayerSystem.Instance.PrestigeCount < 1)
		{
			// for first time play
			timeSinceLastEcdysisText.SetText("-");
		}
		else
		{
			// Elapsed time is server UTC time minus the last prestige date, in seconds; for
			// example 2 hours 30 minutes gives 9000 seconds passed to the formatter.
			timeSinceLastEcdysisText.SetText(DateTimeEx.SecondsToHourMinutesString((float)(MonoSingleton<TimeManager>.Instance.ServerUtcTime - PlayerSystem.Instance.LastPrestigeDate).TotalSeconds));
		}

		goldDropMultiplierText.SetText(string.Format(percentFormatString, (MonoSingleton<GlobalStatSystem>.Instance.GoldDropped)));

		int extraChance = MonoSingleton<GlobalStatSystem>.Instance.AbysswyrmExtraChance;
		// Zero is treated as 1, so both 0 and 1 display the base 2.5%; an extra chance of 3 shows
		// 7.5%.
		extraChance = ((extraChance==0)?1:extraChance);
		abysswyrmChanceText.SetText(string.Format(percentFormatString,(2.5f * extraChance)));

		totalGoldText.SetText(NumberUtils.ToGameDisplayString(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGold)));
		totalClicksText.SetText(NumberUtils.ToGameDisplayString(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedClicks)));
		totalMonsterKillsText.SetText(NumberUtils.ToGameDisplayString(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedMonsterKills)));
		totalBossKillsText.SetText(NumberUtils.ToGameDisplayString(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedBossKills)));
		totalCriticalsText.SetText(NumberUtils.ToGameDisplayString(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedCriticals)));

		// The "N0" format groups digits with no decimals, so 12345 becomes "12,345m", with the
		// separator depending on the current culture.
		furthestDistanceText.SetText(string.Format("{0}m", MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached).ToString("N0")));
		totalEcdysisText.SetText(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedPrestiges).ToString("N0"));

		// Amethyst
		amethystEvolutionsCollectedText.SetText(string.Format("{0}/{1}", MonoSingleton<EvolutionManager>.Instance.GetSlotEvolutionCount(0), MonoSingleton<EvolutionManager>.Instance.GetSlotTotalEvolutionCount(0)));

		// Emerald
		emeraldEvolutionsCollectedText.SetText(string.Format("{0}/{1}", MonoSingleton<EvolutionManager>.Instance.GetSlotEvolutionCount(1), MonoSingleton<EvolutionManager>.Instance.GetSlotTotalEvolutionCount(1)));

		// Garnet
		garnetEvolutionsCollectedText.SetText(string.Format("{0}/{1}", MonoSingleton<EvolutionManager>.Instance.GetSlotEvolutionCount(2), MonoSingleton<EvolutionManager>.Instance.GetSlotTotalEvolutionCount(2)));

		// Golden monster kills use the same display formatting as the other accumulated counts
		// above.
		goldenMonstersKilledText.SetText(NumberUtils.ToGameDisplayString(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGoldenMonstersKilled)));

		// Play time adds the seconds since the last save or load (Time.time minus
		// LastSaveLoadTime) to the stored statistic; for example, stored 3600, loaded at 100 and
		// now at 400 gives 3900 seconds.
		playTimeText.SetText(DateTimeEx.SecondsToHourMinutesString(Time.time - SaveGameSystem.Instance.LastSaveLoadTime + Convert.ToSingle(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedPlayTime))));
		// The DNA line reads the relics-collected statistic and the fireflies line reads the
		// fairies-activated statistic.
		dnaText.SetText(NumberUtils.ToGameDisplayString(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedRelicsCollected)));
		firefliesText.SetText(NumberUtils.ToGameDisplayString(MonoSingleton<StatisticsManager>.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedFairiesActivated)));
	}

	void FacebookShareClickHandler ()
	{
		MonoSingleton<GameManager>.Instance.ShareFacebookStats();
	}

}
