/*
 * Builds one main mission and one sub-mission for each serialized MissionData entry, registers
 * them with the MissionManager singleton, and forwards sub-mission progress to IdolQuestManager.
 * missionList stays null until Initialize or WipeData runs, so those must be called before
 * anything that reads it. A sub-mission that reaches its target unregisters itself and then raises
 * OnSubMissionTargetComplete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class IdolEventMission {

	public MissionData mainMissionData;
	public MissionData[] subMissionData;

	public Action<MissionManager.Mission> OnSubMissionUpdate;
	public Action OnSubMissionTargetComplete;

	MissionManager.Mission mainMission;

	List<MissionManager.Mission> missionList;
	/// <summary>
	/// The count is recomputed on every read by scanning missionList, and the backing field only
	/// keeps the last result. For example, three sub-missions with two at their target return 2.
	/// </summary>
	public int SubMissionCompletionCount {
		get {
			subMissionCompletionCount = 0;
			for (int i = 0; i < missionList.Count; i++) {
				if (missionList[i].IsTargetComplete) {
					subMissionCompletionCount++;
				}
			}
			return subMissionCompletionCount;
		}
	}
	int subMissionCompletionCount;
	bool isInitialized;
	/// <summary>
	/// Tracks which mission objects already have the target-complete handler, so registering a
	/// mission again does not add that handler a second time.
	/// </summary>
	HashSet<MissionManager.Mission> completionHandlerAttached = new HashSet<MissionManager.Mission>();

	public List<MissionManager.Mission> MissionList {
		get {
			return missionList;
		}
	}

	public MissionManager.Mission MainMission {
		get {
			return mainMission;
		}
	}

	/// <summary>
	/// The guard means a second call keeps the existing mission objects and their progress.
	/// </summary>
	public void Initialize()  {
		if (isInitialized) {
			return;
		}
		mainMission = new MissionManager.Mission(mainMissionData);

		missionList = new List<MissionManager.Mission>();
		for (int i = 0; i < subMissionData.Length; i++) {
			MissionManager.Mission goldenRayIdolMission;
			goldenRayIdolMission = new MissionManager.Mission(subMissionData[i]);
			missionList.Add(goldenRayIdolMission);
		}
		isInitialized = true;
	}

	/// <summary>
	/// Unlike Initialize, this always replaces the missions with new objects and discards their
	/// progress. It leaves isInitialized unchanged, and handlers attached to the old objects stay
	/// with those objects.
	/// </summary>
	public void WipeData() {
		mainMission = new MissionManager.Mission(mainMissionData);

		missionList = new List<MissionManager.Mission>();
		for (int i = 0; i < subMissionData.Length; i++) {
			MissionManager.Mission goldenRayIdolMission;
			goldenRayIdolMission = new MissionManager.Mission(subMissionData[i]);
			missionList.Add(goldenRayIdolMission);
		}
	}

	/// <summary>
	/// Returns the first sub-mission whose objective matches, or null if none does.
	/// </summary>
	public MissionManager.Mission ObjectiveToSubMission(MissionManager.Objective objective) {
		foreach (var mission in missionList) {
			if (mission.MissionObjective == objective) {
				return mission;
			}
		}
		return null;
	}

	public void ClearAllSubMissionProgress() {
		for (int i = 0; i < missionList.Count; i++) {
			if(missionList[i].CurrentProgress > 0) {
				missionList[i].ClearProgress();
			}
		}
	}

	public void RegisterAllMissions() {
		MonoSingleton<MissionManager>.Instance.RegisterMission(mainMission);
		RegisterAllSubMission();
	}

	/// <summary>
	/// This clears the main mission's progress but does not register it; only RegisterAllMissions
	/// registers the main mission first.
	/// </summary>
	public void RegisterAllSubMission() {
		if(mainMission.CurrentProgress > 0) {
			mainMission.ClearProgress();
		}
		for(int i = 0; i < missionList.Count; i++) {
			RegisterSubMission(missionList[i]);
		}
	}

	void RegisterSubMission(MissionManager.Mission mission) {
		MonoSingleton<MissionManager>.Instance.RegisterMission(mission);
		// The progress handler is added on every call, before the duplicate check below, and
		// UnRegisterSubMission removes one instance of it.
		mission.OnProgressChange += MonoSingleton<IdolQuestManager>.Instance.CallActionDelegates;
		// HashSet.Add returns false when the mission is already present, so the completion handler
		// is attached only once per mission object.
		if (!completionHandlerAttached.Add(mission)) {
			return;
		}
		mission.OnTargetComplete += () => {
			UnRegisterSubMission(mission);
			if(OnSubMissionTargetComplete != null) {
				OnSubMissionTargetComplete();
			}
		};
	}

	void UnRegisterSubMission(MissionManager.Mission mission) {
		MonoSingleton<MissionManager>.Instance.UnregisterMission(mission);
		mission.OnProgressChange -= MonoSingleton<IdolQuestManager>.Instance.CallActionDelegates;
	}
}
