/*
 * Tracks a player's level and experience for a monthly event and stores them through the save
 * system as JSON under the key "MonthlyLevel". Load registers with the save system, applies any
 * pending skill point repair, computes the current threshold and subscribes to event changes; when
 * the monthly event id changes, progress resets. AddExp adds experience and grants at most one
 * level per call, giving skill points to the monthly skill manager and sending one analytics event
 * per point. Listeners are notified through the public actions.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;
using Newtonsoft.Json;

public class MonthlyLevelManager : MonoSingleton<MonthlyLevelManager>, ISaveGameDataHandler
{
	const int MIN_LEVEL = 1;
	const int MAX_LEVEL = 999;

	public Action OnInit;
	public Action OnLevelUp;
	public Action OnLevelCountChanged;
	public Action OnExpChanged;

	/// <summary>
	/// Set by LoadSaveGameData for save versions 44 and 45; cleared only once FixSkillPoints finds
	/// the skill manager ready.
	/// </summary>
	bool isWaitingForMonthlySkillPointFix = false;

	string savedEventId;

	ObscuredInt currentExp = 0;

	ObscuredInt requiredExpForNextLevel = 100;

	ObscuredInt currentLevel = 1;

	public float CurrentExp { get { return currentExp.GetDecrypted(); } }

	public int NewLevelCount
	{
		get;
		private set;
	}

	public void ClearNewLevelCount()
	{
		NewLevelCount = 0;

		if (OnLevelCountChanged != null)
			OnLevelCountChanged();
	}

	public int RequiredExpForNextLevel { get { return requiredExpForNextLevel; } }

	public float GetExpFraction()
	{
		// Progress within the current level, e.g. 50 of 100 gives 0.5.
		return (float)currentExp / (float)requiredExpForNextLevel;
	}

	public void Load()
	{
		SaveGameSystem.Instance.RegisterSaveGameData("MonthlyLevel", this);

		// Must run after LoadSaveGameData has restored currentLevel, since the repair compares the
		// level with collected points.
		if (isWaitingForMonthlySkillPointFix)
			FixSkillPoints();

		UpdateExpRequired(currentLevel);

		MonoSingleton<EventsManager>.Instance.OnEventLoaded += CheckEventHandler;
		MonoSingleton<EventsManager>.Instance.OnEventUpdated += CheckEventHandler;

		if (OnInit != null)
			OnInit();
	}

	void CheckEventHandler()
	{
		var activeEvent = MonoSingleton<EventsManager>.Instance.GetEventByEventCode("MONTHLY");

		// savedEventId comes from the save, so reloading during the same event keeps progress and
		// only a changed id resets it.
		if (activeEvent != null && activeEvent.id != savedEventId)
		{
			ResetOnMonthly();
			savedEventId = activeEvent.id;
		}
	}

	public bool AddExp(int exp)
	{
		// Negative amounts are clamped to zero, so experience never drops here.
		currentExp += Mathf.Clamp(exp, 0, int.MaxValue);
		if (OnExpChanged != null)
			OnExpChanged();
		return CheckIfLevelUp();
	}

	public void ResetOnMonthly()
	{
		currentExp = 0;
		requiredExpForNextLevel = 0;
		currentLevel = 1;
		
		UpdateExpRequired(currentLevel);
		NewLevelCount = 0;
	}

	private bool CheckIfLevelUp()
	{
		bool leveledUp = false;

		// Only one level per call: with a threshold of 100 and 250 exp, one call leaves 150, which
		// may still exceed the new threshold until the next AddExp.
		if (currentExp >= requiredExpForNextLevel)
		{
			LevelUp(1);
			leveledUp = true;
		}

		return leveledUp;
    }

	private void LevelUp(int i)
	{
		// At MAX_LEVEL, experience is still consumed and OnLevelUp still fires, but no level or
		// skill point is added.
		if (currentLevel < MAX_LEVEL)
			AddLevel(i);

		currentExp -= (int)requiredExpForNextLevel;
		UpdateExpRequired(currentLevel);

		if (OnLevelUp != null)
			OnLevelUp();
	}

	private void AddLevel(int i)
	{
		// Read before AddSkillPoints so analytics indices start at the first newly collected
		// point, written as three digits, e.g. 7 becomes 007.
		var collectStartIndex = MonoSingleton<MonthlySkillManager>.Instance.MonthlyCollectedSkillPoints;

		currentLevel += i;

		MonoSingleton<MonthlySkillManager>.Instance.AddSkillPoints(i);

		NewLevelCount += i;

		if (OnLevelCountChanged != null)
			OnLevelCountChanged();

		for (int j = 0; j < i; j++)
        {
			AnalyticsManager.SendDesignEvent(string.Format("Events:{0}:Collected:{1}", MonoSingleton<MonthlySkillManager>.Instance.CurrentUniqueEventCode, (collectStartIndex + j).ToString("D3")));
		}
	}

	private void UpdateExpRequired(int level)
	{
		requiredExpForNextLevel = FormulaCalculations.CalculateMonthlyExpRequired(level);
	}

	void FixSkillPoints()
	{
		if (MonoSingleton<MonthlySkillManager>.isInstanceReady)
        {
			// Grants the gap between level and collected points, e.g. level 5 with 3 collected
			// adds 2 points.
			if (currentLevel > MonoSingleton<MonthlySkillManager>.Instance.MonthlyCollectedSkillPoints)
            {
				var collectStartIndex = MonoSingleton<MonthlySkillManager>.Instance.MonthlyCollectedSkillPoints;
				var levelDifference = currentLevel - MonoSingleton<MonthlySkillManager>.Instance.MonthlyCollectedSkillPoints;
				MonoSingleton<MonthlySkillManager>.Instance.AddSkillPoints(levelDifference);

				for (int j = 0; j < levelDifference; j++)
				{
					AnalyticsManager.SendDesignEvent(string.Format("Events:{0}:Collected:{1}", MonoSingleton<MonthlySkillManager>.Instance.CurrentUniqueEventCode, (collectStartIndex + j).ToString("D3")));
				}
			}

			isWaitingForMonthlySkillPointFix = false;
		}
	}

	#region SAVE & LOAD
	public string GetSaveGameData()
	{
		return JsonConvert.SerializeObject(new MonthlyLevelSystemSaveData { EventId = savedEventId, Level = currentLevel, Exp = currentExp, newLevel = NewLevelCount });
    }

	public void LoadSaveGameData(int versionNumber, string dataString)
	{
		MonthlyLevelSystemSaveData data = JsonConvert.DeserializeObject<MonthlyLevelSystemSaveData>(dataString);
		// Data from save version 43 or earlier is ignored, which leaves the default progress.
		if (data != null && versionNumber > 43)
		{
			savedEventId = data.EventId;
			currentLevel = data.Level;
			currentExp = data.Exp;
			NewLevelCount = data.newLevel;

			if (versionNumber <= 45)
				isWaitingForMonthlySkillPointFix = true;
		}
	}
    #endregion
}
