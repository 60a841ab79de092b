/*
 * Runs a monthly event built on a 10 by 10 bingo card of skills. Players spend collected points to
 * activate skills in a seeded, shuffled drop order, and each completed bingo line adds an openable
 * reward chest. Once every card item is active, further points upgrade a final skill. CheckEvent
 * drives setup: a new event id resets the state, and the event's JSON then builds the card, the
 * drop set and the final skill once. Skill stats are pushed to GlobalStatSystem and also totalled
 * per stat type, and the state is saved and restored as JSON through the save system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class MonthlySkillManager : MonoSingleton<MonthlySkillManager>, ISaveGameDataHandler
{
	public const int BINGO_WIDTH = 10;
	public const int BINGO_HEIGHT = 10;
	/// <summary>
	/// Upper bound of the drop-order range in which one whole bingo line is placed, so a full line
	/// is finished within the first 50 activations.
	/// </summary>
	private const int GUARANTEED_BINGO_COUNT = 50;
	/// <summary>
	/// A new drop set is tagged with this version; a saved seed keeps its saved version, so older
	/// saves rebuild without the version 1 first-item swap.
	/// </summary>
	private const int LATEST_DROPSET_VERSION = 1;

	[Tooltip("All the MonthlySkillSettings in the game")]
	public MonthlySkillSettings[] monthlySkillSettingsList;
	[Tooltip("All the Final Runes (MonthlyUpgradeSkillSettings) in the game")]
	public MonthlyUpgradeSkillSettings[] finalSkillSettingsList;
	[Tooltip("A fallback in case any error when looking for skill")]
	public MonthlySkillSettings defaultSkillSetting;
	public MonthlyUpgradeSkillSettings finalSkillSetting;

	public MonthlyEventChestRewardDataSet[] chestRewardDataSets;
	/// <summary>
	/// Default reward data set for a new drop set; once picked, chestSetIndex pins it for the rest
	/// of the event.
	/// </summary>
	public int currentChestRewardDataSetIndex;

	public event Action OnSkillPointsUpdated;
	public event Action OnMonthlySkillsInit;
	public event Action<int> OnSkillPointsAcquired;

	public ObscuredInt[] MemoryTriggersCount => memoryTriggersCount;

	private BingoCard<MonthlySkill> monthlyBingoCard;
	public BingoCard<MonthlySkill> MonthlyBingoCard => monthlyBingoCard;

	/// <summary>
	/// 10 × 10 = 100 cells; activations beyond this count go to the final skill.
	/// </summary>
	public int TotalBingoItems => BINGO_WIDTH * BINGO_HEIGHT;

	public int SkillPoints
	{
		get { return skillPoints; }
		// Every third assignment calls RandomizeCryptoKey on the stored value, then the counter
		// restarts, so listeners are told of every change but the key only changes on every third
		// one.
		private set
		{
			skillPoints = value;
			skillPointSetCount++;
			if(skillPointSetCount >= 3)
			{
				skillPoints.RandomizeCryptoKey();
				skillPointSetCount = 0;
			}
			if(OnSkillPointsUpdated != null)
				OnSkillPointsUpdated();
		}
	}
	/// <summary>
	/// Maps a setting id to its settings for both card skills and final skills; init drops later
	/// duplicates with a warning, keeping the first.
	/// </summary>
	private Dictionary<int, MonthlySkillSettings> monthlySkillSettingsDict = new Dictionary<int, MonthlySkillSettings>();
	private MonthlyUpgradeSkill finalSkill;

	/// <summary>
	/// Drop order: entry k is the card cell activated by the k-th point spent.
	/// </summary>
	private int[] indexDropSet;
	public int[] IndexDropSet => indexDropSet;
	/// <summary>
	/// Seed of the current drop set; it is saved so the same order can be rebuilt on load instead
	/// of storing the array.
	/// </summary>
	private int? dropSetSeed = null;
	private ObscuredInt skillPoints = 0;
	private int skillPointSetCount = 0;

	/// <summary>
	/// Shuffled chest rewards, read in order by OpenChest and wrapping around with a modulo.
	/// </summary>
	private RewardItemData[] chestDropSet;
	private int openedChestsCount = 0;
	private int? chestSetIndex = null;

	private ObscuredInt activatedSkillsCount = 0;
	public int ActivatedSkillsCount => activatedSkillsCount;

	/// <summary>
	/// One counter per memory-skill trigger for the current event; the counts become the memory
	/// skill levels of the next event.
	/// </summary>
	private ObscuredInt[] memoryTriggersCount = new ObscuredInt[0];
	/// <summary>
	/// Counters carried over from the event before, fed to each memory skill through SetLevels.
	/// </summary>
	private ObscuredInt[] previousMemoryTriggersCount = new ObscuredInt[0];
	private List<int> memoryPointsTriggerIndices = new List<int>();
	private List<int> memoryLaserTriggerIndices = new List<int>();

	public string CurrentEventId {get; private set;}
	public string CurrentEventDataId {get; private set;}
	/// <summary>
	/// Key made of "MONTHLY_" followed by the event data id.
	/// </summary>
	public string CurrentUniqueEventCode => string.Format("{0}_{1}", "MONTHLY", CurrentEventDataId);
	public ObscuredInt ChestsAvailable {get; private set;}
	public MonthlyUpgradeSkill FinalSkill => finalSkill;
    /// <summary>
    /// Points still unspent plus points already spent, giving all points collected this event.
    /// </summary>
    public int MonthlyCollectedSkillPoints => MonoSingleton<MonthlySkillManager>.Instance.SkillPoints + MonoSingleton<MonthlySkillManager>.Instance.ActivatedSkillsCount;

	private Dictionary<Stat.Type, int> monthlyStatsAmountDict = new Dictionary<Stat.Type, int>();

	private bool IsMonthlyEventActive => MonoSingleton<EventsManager>.Instance.CheckIsEventActive("MONTHLY", false);
	/// <summary>
	/// While this event is active, skill stats are only counted in the local dictionary and not
	/// applied to GlobalStatSystem.
	/// </summary>
	private bool IsMonthlyGeneEventActive => MonoSingleton<EventsManager>.Instance.CheckIsEventActive("MONTHLY_GENE", false);

	/// <summary>
	/// Guards InitMonthlySkills so that repeated event callbacks build the card only once per
	/// event.
	/// </summary>
	private bool isMonthlyEventDataInit = false;

	/// <summary>
	/// Set when a chest recount was requested before the card existed; InitBingoCard runs the
	/// recount once the card is built.
	/// </summary>
	private bool isWaitingForChestFix = false;

	private int currentDropSetVersion = 0;

	/// <summary>
	/// Fills the settings lookup from both lists, skipping null entries, then registers with the
	/// save system under "MonthlySkill".
	/// </summary>
	protected override void init()
	{
		base.init();
		for(int i = 0; i < monthlySkillSettingsList.Length; i++)
			if(monthlySkillSettingsList[i] != null)
			{
				if(monthlySkillSettingsDict.ContainsKey(monthlySkillSettingsList[i].id))
					DebugEx.EditorLogWarningFormat("Duplicate Monthly Skill Settings ID : {0}", monthlySkillSettingsList[i].id);
				else
					monthlySkillSettingsDict.Add(monthlySkillSettingsList[i].id, monthlySkillSettingsList[i]);
			}
		for(int i = 0; i < finalSkillSettingsList.Length; i++)
			if(finalSkillSettingsList[i] != null)
			{
				if(monthlySkillSettingsDict.ContainsKey(finalSkillSettingsList[i].id))
					DebugEx.EditorLogWarningFormat("Duplicate Monthly Skill Settings ID : {0}", finalSkillSettingsList[i].id);
				else
					monthlySkillSettingsDict.Add(finalSkillSettingsList[i].id, finalSkillSettingsList[i]);
			}
		SaveGameSystem.Instance.RegisterSaveGameData("MonthlySkill", this);
	}

	/// <summary>
	/// Checks the event once now, then again on every event load or update.
	/// </summary>
	public void Load()
	{
		CheckEvent();
		MonoSingleton<EventsManager>.Instance.OnEventLoaded += CheckEvent;
		MonoSingleton<EventsManager>.Instance.OnEventUpdated += CheckEvent;
	}

	/// <summary>
	/// Does nothing when no "MONTHLY" event exists. A different event id wipes all progress, stores
	/// the new id and saves. The event data JSON is then parsed and passed to InitMonthlySkills,
	/// which ignores it if the card is already built.
	/// </summary>
	private void CheckEvent()
	{
		EventsManager.Event monthlySkillEvent = MonoSingleton<EventsManager>.Instance.GetEventByEventCode("MONTHLY");
		if(monthlySkillEvent != null)
		{
			string serverEventDataString = monthlySkillEvent.serverEventDataString;
			if(monthlySkillEvent.id != CurrentEventId)
			{
				ResetMonthlyEventData();
				CurrentEventId = monthlySkillEvent.id;
				MonoSingleton<GameManager>.Instance.SaveGame(true);
			}
			// Parsed on every call, including calls for the same event, so CurrentEventDataId
			// always follows the latest data string.
			var monthlySkillEventData = JsonConvert.DeserializeObject<MonthlySkillChosenData>(serverEventDataString);
			CurrentEventDataId = monthlySkillEventData.Id;
			InitMonthlySkills(monthlySkillEventData);
		}
	}

	/// <summary>
	/// The card must be built before the final skill, because InitUpgradeSkill reads the card's
	/// item count and the restored activation count.
	/// </summary>
	private void InitMonthlySkills(MonthlySkillChosenData eventData)
	{
		if(!isMonthlyEventDataInit)
		{
			InitBingoCard(eventData.BingoSkillIdList);
			InitUpgradeSkill(eventData.FinalId);
			isMonthlyEventDataInit = true;
			if(OnMonthlySkillsInit != null)
				OnMonthlySkillsInit();
		}
	}

	/// <summary>
	/// Builds the card only when none exists. It then rebuilds the drop set from the saved seed, or
	/// a new one, and replays the saved activations in drop order. Line-completion chests are
	/// hooked up only after the replay, so lines finished in earlier sessions do not add chests
	/// again; the saved chest count already includes them.
	/// </summary>
	private void InitBingoCard(int[] bingoSkillIdList)
	{
		if(monthlyBingoCard == null)
		{
			MonthlySkill[] items = new MonthlySkill[TotalBingoItems];
			List<int> specialGenesIndex = new List<int>();
			for(int i = 0; i < items.Length; i++)
			{
				// An index past the end of the id list, or an unknown id, leaves the cell empty so
				// it falls back to defaultSkillSetting below.
				if(bingoSkillIdList.HasIndex(i) && monthlySkillSettingsDict.ContainsKey(bingoSkillIdList[i]))
				{
					var settings = monthlySkillSettingsDict[bingoSkillIdList[i]];
					if(settings.type == MonthlySkillSettings.SkillType.Memory)
						items[i] = InitMemorySkill(i, settings as MonthlyMultiLevelSkillSettings);
					else
					{
						items[i] = new MonthlySkill(i, settings);
						if(settings.type == MonthlySkillSettings.SkillType.Special)
							specialGenesIndex.Add(i);
					}
				}
				if(items[i] == null)
					items[i] = new MonthlySkill(i, defaultSkillSetting);
			}
			monthlyBingoCard = new BingoCard<MonthlySkill>(BINGO_WIDTH, BINGO_HEIGHT, items);
			// Cells of Special skills are collected so the drop set can spread them over the
			// activation order.
			GenerateDropSet(specialGenesIndex, dropSetSeed);
			// Replays activation k onto cell indexDropSet[k]; in the same order as the original
			// activations, line boosts stack the same way as before.
			for(int i = 0; i < ActivatedSkillsCount; i++)
				if(indexDropSet.HasIndex(i))
					ActivateSkill(monthlyBingoCard.GetItem(indexDropSet[i]));
			monthlyBingoCard.OnLineCompleted += BingoCardLineCompletedHandler;
			// Runs a chest recount that LoadSaveGameData asked for before the card existed.
			if(isWaitingForChestFix)
				FixChestsAvailable();
		}
	}

	/// <summary>
	/// Each completed line adds one chest.
	/// </summary>
	private void BingoCardLineCompletedHandler(BingoCard<MonthlySkill>.BingoLine line)
	{
		if(line.IsCompleted)
			ChestsAvailable = ChestsAvailable + 1;
	}

	/// <summary>
	/// Levels come from the previous event's counters. Each trigger index is added to the list for
	/// its trigger type, so its counter in memoryTriggersCount grows from point gains or laser
	/// activations. Handlers are unsubscribed before subscribing so that several memory skills
	/// share one subscription.
	/// </summary>
	private MonthlyMultiLevelSkill InitMemorySkill(int index, MonthlyMultiLevelSkillSettings settings)
	{
		var skill = new MonthlyMultiLevelSkill(index, settings);
		skill.SetLevels(previousMemoryTriggersCount);
		// The counter array is sized only when empty, so a restored save keeps its counts and the
		// first memory skill decides the length.
		if(memoryTriggersCount == null || memoryTriggersCount.Length == 0)
			memoryTriggersCount = new ObscuredInt[settings.triggers.Length];
		for(int i = 0; i < settings.triggers.Length; i++)
		{
			// To prevent access to modified closures.
			int stableI = i;
			switch(settings.triggers[i])
			{
				case MonthlyMultiLevelSkillSettings.TriggerType.RunesCollected:
					// Each memory skill adds its own counter index; the shared handler is removed when the card is destroyed.
					OnSkillPointsAcquired -= MemoryPointsAcquiredHandler;
					OnSkillPointsAcquired += MemoryPointsAcquiredHandler;
					memoryPointsTriggerIndices.Add(stableI);
					break;
				case MonthlyMultiLevelSkillSettings.TriggerType.LasersActivated:
					MonoSingleton<KingMountManager>.Instance.kingMount.OnAttackSkillActivated -= MemoryLaserActivatedHandler;
					MonoSingleton<KingMountManager>.Instance.kingMount.OnAttackSkillActivated += MemoryLaserActivatedHandler;
					memoryLaserTriggerIndices.Add(stableI);
					break;
			}
		}
		return skill;
	}

	/// <summary>
	/// Produces two orders: a shuffled chest reward list and a shuffled cell activation order. The
	/// activation order is then adjusted so that one whole line lands in the first 50 positions and
	/// Special cells are spread over fixed position ranges. fixedSkills holds positions that later
	/// swaps must not move.
	/// </summary>
	private void GenerateDropSet(List<int> specialGenesIndex, int? seed = null)
	{
		// Only a new seed takes the latest drop set version; a seed from a save keeps the version
		// loaded with it.
		if(!seed.HasValue)
		{
			seed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
			currentDropSetVersion = LATEST_DROPSET_VERSION;
		}
		// Seeds Unity's global random state before the shuffles and draws below, and keeps the
		// seed in dropSetSeed for saving.
		UnityEngine.Random.InitState(seed.Value);
		dropSetSeed = seed.Value;
		if(!chestSetIndex.HasValue)
			chestSetIndex = currentChestRewardDataSetIndex;
		var chestRewardSet = chestRewardDataSets[(int) chestSetIndex];
		var rewardList = new List<RewardItemData>();
		for(int i = 0; i < chestRewardSet.rewardDataList.Length; i++)
			for(int j = 0; j < chestRewardSet.rewardDataList[i].count; j++)
				rewardList.Add(chestRewardSet.rewardDataList[i].rewardData);

		// Each reward is repeated by its count before shuffling; for example, counts 3 and 2 give
		// a five-chest cycle.
		chestDropSet = rewardList.Shuffle().ToArray();

		indexDropSet = new int[TotalBingoItems];
		for(int i = 0; i < indexDropSet.Length; i++)
			indexDropSet[i] = i;

		indexDropSet = indexDropSet.Shuffle();
		var fixedSkills = new HashSet<int>();
		// Version 1 drop set swaps the first element with the item that corresponds to the first skill.
		//  This is to guarantee the player to get the first skill for their first rune.
		if(currentDropSetVersion >= 1)
		{
			// Swaps cell 0 into position 0, so the first point spent always activates cell 0;
			// position 0 is then fixed.
			indexDropSet.SwapElements(0, indexDropSet.IndexOf(0));
			fixedSkills.Add(0);
		}
		specialGenesIndex = specialGenesIndex.Shuffle();

		// Weights 10, 10, 1 and 1 out of 22: a row or a column is ten times as likely as either
		// diagonal. A diagonal leaves guaranteedLaneIndex at 0.
		var guaranteedLaneAxisResult = RandomEx.WeightedChoice(new[]{
			BingoCard.LineAxis.Horizontal,
			BingoCard.LineAxis.Vertical,
			BingoCard.LineAxis.DiagonalTopLeft,
			BingoCard.LineAxis.DiagonalTopRight
		}, new[]{
			BINGO_WIDTH,
			BINGO_HEIGHT,
			1, //DIAGONAL_COUNT,
			1 //DIAGONAL_COUNT
		});
		int guaranteedLaneIndex = 0;
		if(guaranteedLaneAxisResult == BingoCard.LineAxis.Horizontal)
			guaranteedLaneIndex = UnityEngine.Random.Range(0, BINGO_HEIGHT);
		else if(guaranteedLaneAxisResult == BingoCard.LineAxis.Vertical)
			guaranteedLaneIndex = UnityEngine.Random.Range(0, BINGO_WIDTH);

		var guaranteedLane = monthlyBingoCard.GetBingoLine(guaranteedLaneAxisResult, guaranteedLaneIndex);

		var guaranteedRangeEnd = GUARANTEED_BINGO_COUNT;
		// Picks one drop position in the range from 0 to 50 for each cell of the chosen line,
		// passing fixedSkills so fixed positions are not reused.
		var guaranteedResult = RandomEx.RangeN(0, guaranteedRangeEnd, guaranteedLane.Length, true, fixedSkills);
		using (var guaranteedItemIterator = guaranteedLane.LineItems.GetEnumerator())
		{
			for (int i = 0; i < guaranteedResult.Length && guaranteedItemIterator.MoveNext(); i++)
			{
				// Finds where this cell sits in the drop order now. A cell already at a fixed
				// position, such as cell 0 under version 1, stays there and its picked position is
				// left unused.
				int swapIndex = indexDropSet.IndexOf(guaranteedItemIterator.Current.ItemIndex);
				if (fixedSkills.Contains(swapIndex)) continue;
				indexDropSet.SwapElements(guaranteedResult[i], swapIndex);

				// A Special cell placed here is taken out of the Special list, so the spreading
				// step below does not move it again.
				if (guaranteedItemIterator.Current.SkillType == MonthlySkillSettings.SkillType.Special)
					specialGenesIndex.Remove(guaranteedItemIterator.Current.ItemIndex);
				fixedSkills.Add(guaranteedResult[i]);
			}
		}

		// MonthlySkill REDESIGN TUNEABLE: Frequency of Special Rune (Gene) Spawning
		var ranges = new[,]{
			{0, 10, 1},
			{10, GUARANTEED_BINGO_COUNT, 4},
			{GUARANTEED_BINGO_COUNT, 100, 5}
		};
		int indexSpecialGene = 0;
		for(int i = 0; i < ranges.GetLength(0); i++)
		{
			int[] result = RandomEx.RangeN(
				ranges[i,0],
				ranges[i,1],
				ranges[i,2],
				true,
				fixedSkills
			);
			for(int j = 0; j < result.Length; j++)
			{
				// Once the shuffled Special list runs out, the remaining picked positions are left
				// as they are.
				if (specialGenesIndex.HasIndex(indexSpecialGene))
				{
					indexDropSet.SwapElements(result[j], indexDropSet.IndexOf(specialGenesIndex[indexSpecialGene]));
					indexSpecialGene++;
				}
			}
		}
	}

	/// <summary>
	/// Unhooks the card and memory handlers, clears the trigger lists and removes stats of every
	/// activated cell. reset forces the removal from GlobalStatSystem even while the gene event is
	/// active.
	/// </summary>
	private void DestroyBingoCard()
	{
		if (monthlyBingoCard != null) {
			monthlyBingoCard.OnLineCompleted -= BingoCardLineCompletedHandler;
			OnSkillPointsAcquired -= MemoryPointsAcquiredHandler;
			memoryPointsTriggerIndices.Clear();
			if (memoryLaserTriggerIndices.Count > 0)
				MonoSingleton<KingMountManager>.Instance.kingMount.OnAttackSkillActivated -= MemoryLaserActivatedHandler;
			memoryLaserTriggerIndices.Clear();
			foreach (var item in monthlyBingoCard.Items)
				if (item.IsCompleted)
					RemoveMonthlySkillStats(item, true);
			monthlyBingoCard = null;
		}
	}

	/// <summary>
	/// Activations beyond the card size become upgrade levels; for example, 103 activations on a
	/// 100-cell card activate the final skill at level 3 and apply its stats. At 100 or fewer it
	/// stays inactive.
	/// </summary>
	private void InitUpgradeSkill(int finalSkillId)
	{
		if(finalSkill == null)
		{
			if(monthlySkillSettingsDict.ContainsKey(finalSkillId))
				finalSkill = new MonthlyUpgradeSkill(monthlyBingoCard.ItemCount, monthlySkillSettingsDict[finalSkillId] as MonthlyUpgradeSkillSettings);
			else
				finalSkill = new MonthlyUpgradeSkill(monthlyBingoCard.ItemCount, finalSkillSetting);
			if(ActivatedSkillsCount - monthlyBingoCard.ItemCount > 0)
			{
				finalSkill.Activate();
				finalSkill.SetUpgradeLevel(ActivatedSkillsCount - monthlyBingoCard.ItemCount);
				AddMonthlySkillStats(finalSkill);
			}
		}
	}

	/// <summary>
	/// Removes the final skill's stats before dropping it so the global and local totals do not
	/// keep them.
	/// </summary>
	private void DestroyUpgradeSkill()
	{
		if (finalSkill != null) {
			RemoveMonthlySkillStats(finalSkill);
			finalSkill = null;
		}
	}

	/// <summary>
	/// Clamps the result at zero; for example, 2 points plus -5 gives 0. Only positive gains raise
	/// OnSkillPointsAcquired, which drives RunesCollected memory counters.
	/// </summary>
	public void AddSkillPoints(int value)
	{
		int amount = SkillPoints + value;
		if(amount < 0)
			amount = 0;
		SkillPoints = amount;
		if(value > 0 && OnSkillPointsAcquired != null)
			OnSkillPointsAcquired(value);
	}

	/// <summary>
	/// Returns null when no chest is available. Rewards cycle through chestDropSet by the opened
	/// count; with 20 rewards the 21st chest gets the first one again.
	/// </summary>
	public RewardItemData OpenChest()
	{
		if(ChestsAvailable > 0)
		{
			ChestsAvailable--;
			var reward = chestDropSet[openedChestsCount % chestDropSet.Length];
			openedChestsCount++;
			return reward;
		}
		return null;
	}

	/// <summary>
	/// Returns -1 once every drop position has been used, which sends later activations to the
	/// final skill.
	/// </summary>
	public int GetNextSkillIndex()
	{
		if(indexDropSet.HasIndex(ActivatedSkillsCount))
			return indexDropSet[ActivatedSkillsCount];
		return -1;
	}

	/// <summary>
	/// Spends one point. The next cell is read before the activation count is raised, since
	/// GetNextSkillIndex indexes by that count. Past the end of the drop order, the point upgrades
	/// the final skill instead. Returns null when no points are left.
	/// </summary>
	public MonthlySkill ActivateNextSkill()
	{
		if(SkillPoints > 0)
		{
			int skillIndex = GetNextSkillIndex();
			AddSkillPoints(-1);
			activatedSkillsCount++;
			MonthlySkill skill = null;
			if(skillIndex >= 0)
			{
				skill = monthlyBingoCard.GetItem(skillIndex);
				ActivateSkill(skill);
			}
			else
			{
				skill = finalSkill;
				UpgradeSkill(finalSkill);
			}
			return skill;
		}
		return null;
	}

	/// <summary>
	/// Activation sets the cell's stats first, so AddMonthlySkillStats pushes the new values, and
	/// then the cell's special action runs.
	/// </summary>
	private void ActivateSkill(MonthlySkill monthlySkill)
	{
		monthlySkill.Activate();
		AddMonthlySkillStats(monthlySkill);
		DoOnActivateAction(monthlySkill);
	}

	/// <summary>
	/// Boost actions double Normal skills across the activated cell's row or column; the activated
	/// cell itself is included in that line.
	/// </summary>
	private void DoOnActivateAction(MonthlySkill monthlySkill)
	{
		switch(monthlySkill.ActivateAction)
		{
			case MonthlySkillSettings.SpecialAction.BoostHorizontal:
				var horizontalLine = monthlyBingoCard.GetBingoLine(BingoCard.LineAxis.Horizontal, monthlySkill);
				foreach(var skill in horizontalLine.LineItems)
					BoostSkill(skill);
				break;
			case MonthlySkillSettings.SpecialAction.BoostVertical:
				var verticalLine = monthlyBingoCard.GetBingoLine(BingoCard.LineAxis.Vertical, monthlySkill);
				foreach(var skill in verticalLine.LineItems)
					BoostSkill(skill);
				break;
		}
	}

	/// <summary>
	/// Stats of an active skill are removed before the boost and added back after it, so the totals
	/// move from the old amount to the doubled one. An inactive skill only raises its level, which
	/// applies when it is activated later.
	/// </summary>
	private void BoostSkill(MonthlySkill monthlySkill)
	{
		if(monthlySkill.SkillType != MonthlySkillSettings.SkillType.Normal)
			return; // Only normal skills can be boosted
		if(monthlySkill.IsCompleted)
			RemoveMonthlySkillStats(monthlySkill);
		monthlySkill.Boost();
		if(monthlySkill.IsCompleted)
			AddMonthlySkillStats(monthlySkill);
	}

	/// <summary>
	/// The first upgrade activates the skill instead of removing stats, since none were applied
	/// yet; level 1 then gives the base amounts.
	/// </summary>
	private void UpgradeSkill(MonthlyUpgradeSkill monthlyUpgradeSkill)
	{
		if(monthlyUpgradeSkill.IsActivated)
			RemoveMonthlySkillStats(monthlyUpgradeSkill);
		else
			monthlyUpgradeSkill.Activate();
		monthlyUpgradeSkill.Upgrade();
		if(monthlyUpgradeSkill.IsActivated)
			AddMonthlySkillStats(monthlyUpgradeSkill);
	}

	/// <summary>
	/// The per-type dictionary is always updated, while GlobalStatSystem is skipped during the gene
	/// event.
	/// </summary>
	private void AddMonthlySkillStats(MonthlySkill monthlySkill)
	{
		for (int i = 0; i < monthlySkill.SkillStats.Length; i++)
		{
			if(!IsMonthlyGeneEventActive)
				MonoSingleton<GlobalStatSystem>.Instance.AddStat(monthlySkill.SkillStats[i]);
			AddDictionaryAmount(monthlySkill.SkillStats[i]);
		}
	}

	/// <summary>
	/// Removes stats from GlobalStatSystem when the gene event is off, or always when reset is set;
	/// the dictionary is always reduced.
	/// </summary>
	private void RemoveMonthlySkillStats(MonthlySkill monthlySkill, bool reset = false)
	{
		for (int i = 0; i < monthlySkill.SkillStats.Length; i++)
		{
			if(!IsMonthlyGeneEventActive || reset)
				MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(monthlySkill.SkillStats[i]);
			RemoveDictionaryAmount(monthlySkill.SkillStats[i]);
		}
	}

	/// <summary>
	/// Per-type running total of every stat this manager applied, kept whether or not the stat
	/// reached GlobalStatSystem.
	/// </summary>
	private void AddDictionaryAmount(Stat tempStat)
	{
		if(!monthlyStatsAmountDict.ContainsKey(tempStat.type))
			monthlyStatsAmountDict.Add(tempStat.type, 0);
		monthlyStatsAmountDict[tempStat.type] += tempStat.amount;		
	}

	/// <summary>
	/// A type never added is ignored, so totals are not created by removal.
	/// </summary>
	private void RemoveDictionaryAmount(Stat tempStat)
	{
		if(monthlyStatsAmountDict.ContainsKey(tempStat.type))
			monthlyStatsAmountDict[tempStat.type] -= tempStat.amount;
	}

	/// <summary>
	/// Returns 0 for a stat type never added.
	/// </summary>
	public int GetDictionaryAmount(Stat.Type type)
	{
		if(monthlyStatsAmountDict.ContainsKey(type))
			return monthlyStatsAmountDict[type];
		return 0;
	}

	/// <summary>
	/// Clears all progress for a new event. The card and final skill are destroyed so their stats
	/// leave the totals. Current memory counters move to the previous set so the next event's
	/// memory skills take them as levels, and counting starts over.
	/// </summary>
	private void ResetMonthlyEventData()
	{
		activatedSkillsCount = 0;
		dropSetSeed = null;
		chestSetIndex = null;
		SkillPoints = 0;
		ChestsAvailable = 0;
		openedChestsCount = 0;
		isMonthlyEventDataInit = false;
		DestroyBingoCard();
		DestroyUpgradeSkill();
		if(memoryTriggersCount != null)
			previousMemoryTriggersCount = memoryTriggersCount;
		memoryTriggersCount = new ObscuredInt[0];
		CurrentEventId = string.Empty;
	}

	/// <summary>
	/// Wipes progress and rebuilds right away from the current event.
	/// </summary>
	public void ResetMonthlySkills()
	{
		ResetMonthlyEventData();
		CheckEvent();
	}

	/// <summary>
	/// Counts completed lines on the card and adds chests when more lines are done than chests held
	/// plus opened. For example, 5 lines, 2 held and 2 opened adds 1. Without a card the recount is
	/// deferred until InitBingoCard runs.
	/// </summary>
	private void FixChestsAvailable()
	{
		if(monthlyBingoCard != null)
		{
			var bingoLines = monthlyBingoCard.GetAllBingoLines();
			int bingoLinesCompleted = 0;
			for(int i = 0; i < bingoLines.Length; i++)
				if(bingoLines[i].IsCompleted)
					bingoLinesCompleted++;
			// Possible cause of the de-sync is skipped chest rewards from the user mashing Hard Cap.
			if(bingoLinesCompleted > ChestsAvailable + openedChestsCount)
			{
				int chestToAdd = bingoLinesCompleted - (ChestsAvailable + openedChestsCount);
				ChestsAvailable += chestToAdd;
			}
			isWaitingForChestFix = false;
		}
		else
			isWaitingForChestFix = true;
	}

	/// <summary>
	/// Index comes from a trigger list built in InitMemorySkill and points into
	/// memoryTriggersCount.
	/// </summary>
	private void IncreaseMemoryTriggerCount(int index, int count = 1)
	{
		memoryTriggersCount[index] += count;
	}

	/// <summary>
	/// Adds the amount of points gained to every counter with a RunesCollected trigger.
	/// </summary>
	private void MemoryPointsAcquiredHandler(int count)
	{
		for(int i = 0; i < memoryPointsTriggerIndices.Count; i++)
			IncreaseMemoryTriggerCount(memoryPointsTriggerIndices[i], count);
	}

	/// <summary>
	/// Adds one to every counter with a LasersActivated trigger.
	/// </summary>
	private void MemoryLaserActivatedHandler()
	{
		for(int i = 0; i < memoryLaserTriggerIndices.Count; i++)
			IncreaseMemoryTriggerCount(memoryLaserTriggerIndices[i]);
	}

	#region Save Load
	/// <summary>
	/// Counters are copied into plain int arrays for JSON. The drop order itself is not saved; the
	/// seed, chest set index and version rebuild it.
	/// </summary>
	public string GetSaveGameData()
	{
        MonthlySkillManagerSaveData saveData = new MonthlySkillManagerSaveData();
		saveData.EventId = CurrentEventId;
		saveData.Points = SkillPoints;
		saveData.Seed = dropSetSeed;
		saveData.Activated = activatedSkillsCount;
		saveData.Chest = ChestsAvailable;
		saveData.ChestOpened = openedChestsCount;
		saveData.ChestSetIndex = chestSetIndex;
		saveData.DropSetVer = currentDropSetVersion;
		saveData.Memory = new int[memoryTriggersCount.Length];
		for(int i = 0; i < memoryTriggersCount.Length; i++)
			saveData.Memory[i] = memoryTriggersCount[i];
		saveData.PreviousMemory = new int[previousMemoryTriggersCount.Length];
		for(int i = 0; i < previousMemoryTriggersCount.Length; i++)
			saveData.PreviousMemory[i] = previousMemoryTriggersCount[i];
		return JsonConvert.SerializeObject(saveData);
	}

	/// <summary>
	/// Restores only the raw state; the card is built later by CheckEvent, which replays
	/// activations from the restored count and seed.
	/// </summary>
	public void LoadSaveGameData(int versionNumber, string dataString)
	{
		var monthlySkillSaveData = JsonConvert.DeserializeObject<MonthlySkillManagerSaveData>(dataString);
		CurrentEventId = monthlySkillSaveData.EventId;
		SkillPoints = monthlySkillSaveData.Points;
		dropSetSeed = monthlySkillSaveData.Seed;
		activatedSkillsCount = monthlySkillSaveData.Activated;
		ChestsAvailable = monthlySkillSaveData.Chest;
		openedChestsCount = monthlySkillSaveData.ChestOpened;
		chestSetIndex = monthlySkillSaveData.ChestSetIndex;
		currentDropSetVersion = monthlySkillSaveData.DropSetVer;
		// Saves from version 45 and older get a chest recount, deferred if the card does not exist
		// yet.
		if(versionNumber <= 45)
			FixChestsAvailable();
		// Saves from version 48 and older get a single counter seeded with all points collected,
		// unspent plus spent.
		if(versionNumber <= 48) {
			memoryTriggersCount = new ObscuredInt[] { SkillPoints + activatedSkillsCount };
			previousMemoryTriggersCount = new ObscuredInt[0];
		} else {
			memoryTriggersCount = new ObscuredInt[monthlySkillSaveData.Memory.Length];
			for(int i = 0; i < monthlySkillSaveData.Memory.Length; i++)
				memoryTriggersCount[i] = monthlySkillSaveData.Memory[i];
			previousMemoryTriggersCount = new ObscuredInt[monthlySkillSaveData.PreviousMemory.Length];
			for(int i = 0; i < monthlySkillSaveData.PreviousMemory.Length; i++)
				previousMemoryTriggersCount[i] = monthlySkillSaveData.PreviousMemory[i];
		}
		// For saves from versions 49 and 50, the first counter is reset to all points collected.
		if(versionNumber == 49)
			memoryTriggersCount[0] = SkillPoints + activatedSkillsCount;
		if(versionNumber <= 50)
			memoryTriggersCount[0] = SkillPoints + activatedSkillsCount;
	}
	#endregion

	/// <summary>
	/// One bingo cell. Stats start at amount 0 and get real values only on activation, so applying
	/// an inactive skill adds nothing. Completion for the bingo card means activation.
	/// </summary>
	public class MonthlySkill : BingoCard.IBingoItem
	{
		protected int index;
		protected int boostLevel;
		protected MonthlySkillSettings settings;
		protected bool activated;
		protected Stat[] skillStats;

		public virtual Stat[] SkillStats => skillStats;
		public virtual MonthlySkillSettings.SkillType SkillType => settings.type;
		public virtual MonthlySkillSettings.SpecialAction ActivateAction => settings.onActivateAction;
		public virtual tk2dSpriteData Icon => settings.icon;
		public virtual tk2dSpriteData InactiveIcon => settings.inactiveIcon;
		public virtual MonthlySkillSettings.ColorType ColorType => settings.colorType;
		public virtual string Name => settings.Name;
		public virtual string Description
		{
			get
			{
				// Shows the base stat amounts from GetStatsAmount even before activation, then
				// four white color codes to fill the remaining format slots.
				if(settings.stats.Length > 0)
				{
					var objList = new List<object>();
					for(int i=0;i<settings.stats.Length;i++)
						objList.Add(GetStatsAmount(i));
					objList.Add(UnityEngine.Color.white.ToTk2dTextColorCode());
					objList.Add(UnityEngine.Color.white.ToTk2dTextColorCode());
					objList.Add(UnityEngine.Color.white.ToTk2dTextColorCode());
					objList.Add(UnityEngine.Color.white.ToTk2dTextColorCode());
					return string.Format(settings.DescriptionFormat, objList.ToArray());
				}
				else
					return string.Format(settings.DescriptionFormat, 0);
			}
		}

		/// <summary>
		/// Uses the current stat amounts, so values read 0 until activation. The slot after the
		/// amounts takes the given color, the UI name color, or white when not colored; three more
		/// color codes follow.
		/// </summary>
		public virtual string GetDescription(bool isColored = false, Color? color = null)
		{
			if(settings.stats.Length > 0)
			{
				var objList = new List<object>();
				for(int i=0;i<settings.stats.Length;i++)
					objList.Add(skillStats[i].amount);
				if(isColored)
				{
					if(color != null)
						objList.Add(((Color) color).ToTk2dTextColorCode());
					else
						objList.Add(MonoSingleton<ColorSettingManager>.Instance.uiNameColor.ToTk2dTextColorCode());
				}
				else
					objList.Add(UnityEngine.Color.white.ToTk2dTextColorCode());
				objList.Add(UnityEngine.Color.white.ToTk2dTextColorCode());
				var RuneColorRED = new Color((69f/255f), (229f/255f), 255f/255f);

				objList.Add(RuneColorRED.ToTk2dTextColorCode());
				objList.Add(UnityEngine.Color.white.ToTk2dTextColorCode());
				return string.Format(settings.DescriptionFormat, objList.ToArray());
			}
			else
				return string.Format(settings.DescriptionFormat, 0);
		}
		public float BoostLevel => boostLevel;
		public bool IsActivated => activated;

		public MonthlySkill(int index, MonthlySkillSettings settings)
		{
			this.index = index;
			this.settings = settings;
			skillStats = new Stat[settings.stats.Length];
			for(int i=0;i<settings.stats.Length;i++)
				skillStats[i] = new Stat(settings.stats[i].type, 0);
		}

		/// <summary>
		/// Activating twice is a no-op, so OnCompleted, which the bingo card can use for line
		/// checks, fires only once.
		/// </summary>
		public virtual void Activate()
		{
			if(!activated)
			{
				activated = true;
				RecalculateStats();
				if(OnCompleted != null)
					OnCompleted(this);
			}
		}
		public virtual void Boost()
		{
			boostLevel++;
			RecalculateStats();
		}

		/// <summary>
		/// Each boost level doubles the base amount; base 5 at boost level 2 gives 5 × 2² = 20.
		/// </summary>
		protected virtual void RecalculateStats()
		{
			if(activated)
				for(int i=0;i<settings.stats.Length;i++)
					skillStats[i] = new Stat(settings.stats[i].type, settings.stats[i].amount * (MathUtils.IntPow(2, (uint)boostLevel)));
		}

		/// <summary>
		/// Base amount from settings, not affected by boosts or activation.
		/// </summary>
		protected virtual int GetStatsAmount(int index)
		{
			return settings.stats[index].amount;
		}

        #region IBingoItem
		public virtual int ItemIndex => index;
		public virtual bool IsCompleted => activated;
		public event Action<BingoCard.IBingoItem> OnCompleted;
		#endregion
	}

	/// <summary>
	/// Final skill that keeps gaining levels after the card is full. Level 0 or 1 gives the base
	/// amounts, and each level above 1 adds levelStatAmounts.
	/// </summary>
	public class MonthlyUpgradeSkill : MonthlySkill
	{
		protected ObscuredInt upgradeLevel;

		public int UpgradeLevel => upgradeLevel;
		public MonthlyUpgradeSkillSettings upgradeSettings => settings as MonthlyUpgradeSkillSettings;
		/// <summary>
		/// After any upgrade the inactive icon is replaced by the alternate active icon.
		/// </summary>
		public override tk2dSpriteData InactiveIcon
		{
			get
			{
				if(UpgradeLevel <= 0)
					return base.InactiveIcon;
				else
					return upgradeSettings.alternateActiveIcon;
			}
		}

		public MonthlyUpgradeSkill(int index, MonthlyUpgradeSkillSettings settings) : base(index, settings)
		{
		}

		public void Upgrade()
		{
			upgradeLevel = upgradeLevel + 1;
			RecalculateStats();
		}

		public void SetUpgradeLevel(int level)
		{
			upgradeLevel = level;
			RecalculateStats();
		}

		/// <summary>
		/// Base 10 with 2 per level at level 3 gives 10 + 2 × (3 − 1) = 14.
		/// </summary>
		protected override void RecalculateStats()
		{
			if(activated)
				for(int i=0;i<settings.stats.Length;i++)
					skillStats[i] = new Stat(settings.stats[i].type, settings.stats[i].amount + upgradeSettings.levelStatAmounts[i] * Mathf.Max(upgradeLevel - 1, 0));
		}

		protected override int GetStatsAmount(int index)
		{
			return settings.stats[index].amount + (upgradeSettings.levelStatAmounts[index] * Mathf.Max(upgradeLevel - 1, 0));
		}
	}

	/// <summary>
	/// Skill whose stat i grows by levelStatAmounts[i] for each count of trigger i carried from the
	/// previous event.
	/// </summary>
	public class MonthlyMultiLevelSkill : MonthlySkill
	{
		public ObscuredInt[] levels = new ObscuredInt[0];

		public MonthlyMultiLevelSkill(int index, MonthlyMultiLevelSkillSettings settings) : base(index, settings)
		{
		}

		private MonthlyMultiLevelSkillSettings multiLevelSkillSettings => settings as MonthlyMultiLevelSkillSettings;

		public ObscuredInt[] GetLevelStatAmounts()
		{
			return multiLevelSkillSettings.levelStatAmounts;
		}

		/// <summary>
		/// Resizes to the given array and copies it, so the levels match the length of the counter
		/// array passed in.
		/// </summary>
		public void SetLevels(params ObscuredInt[] levels)
		{
			if(this.levels.Length != levels.Length)
				this.levels = new ObscuredInt[levels.Length];
			for(int i = 0; i < this.levels.Length; i++)
				this.levels[i] = levels[i];
		}

		/// <summary>
		/// A stat without a matching level keeps its base amount; base 10 with 1 per level and a
		/// level of 30 gives 40.
		/// </summary>
		protected override void RecalculateStats()
		{
			if(activated)
				for(int i=0;i<settings.stats.Length;i++)
				{
					int statAmount = settings.stats[i].amount;
					if(levels.HasIndex(i))
						statAmount += multiLevelSkillSettings.levelStatAmounts[i] * levels[i];
					skillStats[i] = new Stat(settings.stats[i].type, statAmount);
				}
		}

		/// <summary>
		/// Same sum as RecalculateStats, using a level of 0 where none exists.
		/// </summary>
		protected override int GetStatsAmount(int index)
		{
			return settings.stats[index].amount + (multiLevelSkillSettings.levelStatAmounts[index] * (levels.HasIndex(index) ? (int)levels[index] : 0));
		}
	}
}
