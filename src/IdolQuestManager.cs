using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IdolQuestManager : MonoSingleton<IdolQuestManager> {
	public enum IdolQuests {
		None,
		GoldenRayIdol,
		BurrowerCrabIdol,
		MiniCrabIdol
	}

	public class IdolQuestSaveData {
		public MissionSaveData mainMission;
		public MissionSaveData[] subMissions;
	}

	public class IdolQuestManagerSaveData {
		public IdolQuestSaveData GoldenRayIdolMission;
		public IdolQuestSaveData BurrowerCrabIdolMission;
		public IdolQuestSaveData EvmevanMiniCrabIdolMission;
	}

	public event Action OnGoldenRayIdolSubUpdate;
	public event Action OnBurrowerCrabIdolSubUpdate;
	public event Action OnEvmevanMiniCrabIdolSubUpdate;
	public event Action OnActiveIdolQuestComplete;
	public event Action OnActiveSubMissionComplete;
	public event Action<IdolQuests> OnReceiveIdolQuest;

	bool hasCompletedAllIdolMission;

	public bool IsIdolQuestActive {
		get {
			return CurrentIdolQuest != IdolQuests.None;
		}
	}

	public IdolQuests CurrentIdolQuest {
		get {
			return MonoSingleton<MissionManager>.Instance.idolQuestActivated;
		}
	}

	public MissionManager.Mission ActiveMainMission {
		get {
			switch (CurrentIdolQuest) {
			case IdolQuests.GoldenRayIdol:
				return MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.MainMission;
			case IdolQuests.BurrowerCrabIdol:
				return MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.MainMission;
			case IdolQuests.MiniCrabIdol:
				return MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.MainMission;
			default:
				return null;
			}
		}
	}

	public bool IsLastIdolQuestCompleted {
		get {
			if (!dataLoaded) {
				return false;
			}
			if(MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.MainMission.IsMissionComplete) {
				return true;
			}
			return false;
		}
	}

	bool isInitialized;
	bool dataLoaded;
	bool hasCalledCompleteQuestRoutine;

	bool hasPlacedRayTracker;
	bool hasPlacedBurrowerTracker;
	bool hasPlacedMiniCrabTracker;

	public void Initialize() {
		if (isInitialized) {
			return;
		}
		hasPlacedRayTracker = false;
		hasPlacedBurrowerTracker = false;
		hasPlacedMiniCrabTracker = false;

		MonsterSystem.Instance.OnMonsterDied += DropIdolQuestIfEligible;

		isInitialized = true;
	}

	public void InitQuest() {
		dataLoaded = true;
		if (IsLastIdolQuestCompleted)
        {
			MonsterSystem.Instance.OnMonsterDied -= DropIdolQuestIfEligible;
		}

		// if user received an idol and has not finished the quest
		if (CurrentIdolQuest != IdolQuests.None)
        {
			IdolEventMission idolMissions = null;
			switch (CurrentIdolQuest)
            {
				case IdolQuests.GoldenRayIdol:
					idolMissions = MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest;
					break;

				case IdolQuests.BurrowerCrabIdol:
					idolMissions = MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest;
					break;

				case IdolQuests.MiniCrabIdol:
					idolMissions = MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest;
					break;

				default:
					return;
			}

			if (!idolMissions.MainMission.IsMissionComplete)
            {
				MonoSingleton<MissionManager>.Instance.RegisterMission(idolMissions.MainMission);
				idolMissions.RegisterAllSubMission();
				TrackQuest(idolMissions.MainMission);
			} else
            {
				#if UNITY_EDITOR
				Debug.LogError("COMPLETED");
				#endif
				MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.None;
			}
		}
		MonoSingleton<GameManager>.Instance.CheckIdolQuestButton();
	}

	public void DropIdolQuestIfEligible(Monster monster) {
		if (monster.type == Monster.Type.CoopBoss || monster.type == Monster.Type.CoopNormal || monster.type == Monster.Type.DailyBoss || IsIdolQuestActive) {
			return;
		}
		#if UNITY_EDITOR
		Debug.LogError("enemy is valid, no idol drop at the moment");
		#endif

		// is first time prestige player:
		if (PlayerSystem.Instance.PrestigeCount == 0) { //Ray
            if (!MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.MainMission.IsMissionComplete) {
				// auto give idol if user passed stage 50, as idol drop would no longer be required
				if (PlayerSystem.Instance.Progress >= 50 && PlayerSystem.Instance.Progress < 450) {
					#if UNITY_EDITOR
					Debug.LogError("passed level 50, idol auto given, bypass drop function");
					#endif
					MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.GoldenRayIdol;
					ReceiveIdolQuestHandler(CurrentIdolQuest);
				} else if (PlayerSystem.Instance.Progress >= 450) {	// player already beat idol before the prestige level check was done, auto cascade to next idol
					#if UNITY_EDITOR
					Debug.LogError("passed level 450, cascade to next idol, bypass drop function");
					#endif
					MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.BurrowerCrabIdol;
					ReceiveIdolQuestHandler(CurrentIdolQuest);
				}

            } else if (!MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.MainMission.IsMissionComplete) { 
				#if UNITY_EDITOR
				Debug.LogError("ray complete, dropping burrower crab idol");
				#endif
				MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.BurrowerCrabIdol;
				ReceiveIdolQuestHandler(CurrentIdolQuest);

			} else if (!MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.MainMission.IsMissionComplete) { 
				#if UNITY_EDITOR
				Debug.LogError("ray + burrower crab complete, dropping evmevan mini crab idol");
				#endif
				MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.MiniCrabIdol;
				ReceiveIdolQuestHandler(CurrentIdolQuest);
			}
			
            } else { // prestiged more than 1, cascade directly to burrower crab / evmevan mini crab
				#if UNITY_EDITOR
				Debug.LogError("ray idol is already given");
				#endif
				if (MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.MainMission.IsMissionComplete) {
					#if UNITY_EDITOR
					Debug.LogError("ray idol is complete, check burrower idol");
					#endif
					if (!MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.MainMission.IsMissionComplete) {
						#if UNITY_EDITOR
						Debug.LogError("burrower missions not complete yet, give burrower idol");
						#endif
						MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.BurrowerCrabIdol;
						ReceiveIdolQuestHandler(CurrentIdolQuest);

					} else if (!MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.MainMission.IsMissionComplete) {
						#if UNITY_EDITOR
						Debug.LogError("burrower missions is complete, check mini crab idol");
						#endif
						MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.MiniCrabIdol;
						ReceiveIdolQuestHandler(CurrentIdolQuest);
					}
				} else if (!MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.MainMission.IsMissionComplete) {
					MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.BurrowerCrabIdol;
					ReceiveIdolQuestHandler(CurrentIdolQuest);
				} else if (!MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.MainMission.IsMissionComplete) {
					#if UNITY_EDITOR
					Debug.LogError("burrower missions is complete, check mini crab idol");
					#endif
					MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.MiniCrabIdol;
					ReceiveIdolQuestHandler(CurrentIdolQuest);
				}
			}
		}

	void ReceiveIdolQuestHandler(IdolQuestManager.IdolQuests currentIdolQuest) {
		if (currentIdolQuest == IdolQuestManager.IdolQuests.None) {
			return;
		}
		IdolEventMission idolEvent = null;
		var effectType = EffectsManager.Effects.IdolQuestObtain_GoldenRay;
		string eventName = null;

		switch (currentIdolQuest) {
			case IdolQuestManager.IdolQuests.GoldenRayIdol:
					idolEvent = MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest;
					effectType = EffectsManager.Effects.IdolQuestObtain_GoldenRay;
					eventName = "GoldenRay";
					break;

			case IdolQuestManager.IdolQuests.BurrowerCrabIdol:
					idolEvent = MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest; 
					effectType = EffectsManager.Effects.IdolQuestObtain_BurrowerCrab;
					eventName = "BurrowCrab";
					break;

			case IdolQuestManager.IdolQuests.MiniCrabIdol:
					idolEvent = MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest;
					effectType = EffectsManager.Effects.IdolQuestObtain_MiniCrab;
					eventName = "MiniCrab";
					break;
		}

		//  set up idol quest and prepare for effects view

		if (idolEvent != null) {
			// tracks main mission for complete function to only be called once
			TrackQuest(idolEvent.MainMission);

			// some subMissions that require upgrades. check if user has met such requirements.
			InitializeMissionValues(idolEvent.MissionList);
			MonoSingleton<MissionManager>.Instance.idolQuestActivated = currentIdolQuest;

			#if !UNITY_EDITOR
			MonoSingleton<GameManager>.Instance.SaveGame(true); 
			#endif
			// show idol view, and after it's done register missions
			MonoSingleton<EffectsManager>.Instance.PlayEffect(effectType, null, null, null, null, false,
				() => {
					idolEvent.RegisterAllMissions();
					#if UNITY_EDITOR
					Debug.LogError("finishing play effect");
					#endif
					MonoSingleton<GameManager>.Instance.CheckIdolQuestButton();
				});
			AnalyticsManager.SendDesignEvent("Missions:IdolQuest:"+eventName+":Start");
		}
		if (OnReceiveIdolQuest != null) {
			OnReceiveIdolQuest.Invoke(CurrentIdolQuest);
		}
	}

	public void CompleteQuest()
    {
		if (CurrentIdolQuest == IdolQuests.None) {
			return;
		}
		 if (!hasCalledCompleteQuestRoutine) {
		 	StartCoroutine(CompleteQuestRoutine());
		}
	}

	public IEnumerator CompleteQuestRoutine()
    {
		hasCalledCompleteQuestRoutine = true;

		MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.IDOLQUEST).DisableButtons();
		MonoSingleton<PopUpManager>.Instance.HidePopUp(PopUpManager.PopUpType.IDOLQUEST, true);

		yield return new WaitUntil(() => {
			return !MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.IDOLQUEST).gameObject.activeSelf;
		});

		yield return new WaitForSeconds(0.5f);

		var effect = EffectsManager.Effects.IdolQuestObtain_GoldenRay;

		switch (CurrentIdolQuest) {
			case IdolQuestManager.IdolQuests.GoldenRayIdol:
				effect = EffectsManager.Effects.IdolQuestComplete_GoldenRay;
				break;

			case IdolQuestManager.IdolQuests.BurrowerCrabIdol:
				effect = EffectsManager.Effects.IdolQuestComplete_BurrowerCrab;
				break;

			case IdolQuestManager.IdolQuests.MiniCrabIdol:
				effect = EffectsManager.Effects.IdolQuestComplete_MiniCrab;
				break;
		}

		// Play complete view
		MonoSingleton<EffectsManager>.Instance.PlayEffect(effect, null, null, null, null, false,
		                                                  () => {
			string eventName = null;

			IdolEventMission idolMissions = null;
			#if UNITY_EDITOR
			Debug.LogError("finishing reward");
			#endif
			// claim reward
			switch (CurrentIdolQuest) {
				case IdolQuests.GoldenRayIdol:
						idolMissions = MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest;
						MonoSingleton<PowerUpManager>.Instance.massiveGoldSpecialPowerUp.Activate();
						eventName = "GoldenRay";
						break;

				case IdolQuests.BurrowerCrabIdol: 
						idolMissions = MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest;
						MonoSingleton<PowerUpManager>.Instance.burrowCrabSpecialPowerUp.Activate();
						eventName = "BurrowCrab";
						break;
					
				case IdolQuests.MiniCrabIdol:
						idolMissions = MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest;
						SpecialCreatureSystem.Instance.UnlockCreatureSlot(SpecialCreatureSystem.CreatureType.MiniEvmevanCrab);

						MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.BabyCrabUnlocked);
						eventName = "MiniCrab";
						break;
			}

			// Complete the special main quest
			idolMissions.MainMission.Complete();
			MonoSingleton<MissionManager>.Instance.UnregisterMission(idolMissions.MainMission);

			MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuestManager.IdolQuests.None;
			hasCalledCompleteQuestRoutine = false;
			#if !UNITY_EDITOR
			MonoSingleton<GameManager>.Instance.SaveGame(true);
			#endif
			MonoSingleton<GameManager>.Instance.CheckIdolQuestButton();
			#if UNITY_EDITOR
			Debug.LogError("done with quest");
			#endif
			MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.IDOLQUEST).EnableButtons();
			#if UNITY_EDITOR
			Debug.LogError("update event");
			#endif
			AnalyticsManager.SendDesignEvent("Missions:IdolQuest:"+eventName+":Complete");
		});

		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CHEST_BURST, false, 1f);
	}

	public void TrackQuest(MissionManager.Mission mainMission) {

		switch (mainMission.MissionObjective) {
			case MissionManager.Objective.GoldenRayFragments:
				if (hasPlacedRayTracker) {
					return;
				}
				mainMission.OnTargetComplete += () => {
					if (OnActiveIdolQuestComplete != null) {
						OnActiveIdolQuestComplete();
					}
				};
				hasPlacedRayTracker = true;
				break;
			case MissionManager.Objective.BurrowerCrabFragments:
				if (hasPlacedBurrowerTracker) {
					return;
				}
				mainMission.OnTargetComplete += () => {
					if (OnActiveIdolQuestComplete != null) {
						OnActiveIdolQuestComplete();
					}
				};
				hasPlacedBurrowerTracker = true;
				break;
			case MissionManager.Objective.MiniCrabFragments:
				if (hasPlacedMiniCrabTracker) {
					return;
				}
				mainMission.OnTargetComplete += () => {
					if (OnActiveIdolQuestComplete != null) {
						OnActiveIdolQuestComplete();
					}
				};
				hasPlacedMiniCrabTracker = true;
				break;
		}
	}

	public void CallActionDelegates() {
		switch (CurrentIdolQuest) {
			case IdolQuests.GoldenRayIdol:
				if(OnGoldenRayIdolSubUpdate != null) {
					OnGoldenRayIdolSubUpdate();
				}
				break;
			case IdolQuests.BurrowerCrabIdol:
				if(OnBurrowerCrabIdolSubUpdate != null) {
					OnBurrowerCrabIdolSubUpdate();
				}
				break;
			case IdolQuests.MiniCrabIdol:
				if(OnEvmevanMiniCrabIdolSubUpdate != null) {
					OnEvmevanMiniCrabIdolSubUpdate();
				}
				break;
		}
	}

	void InitializeMissionValues(List<MissionManager.Mission> missionList) {
		for (int i = 0; i < missionList.Count; i++) {
			if (missionList[i].MissionObjective == MissionManager.Objective.CrabLevelUpgraded) {
				missionList[i].IncreaseProgress(PlayerCreatureSystem.Instance.GetCrabUpgradeLevel() - missionList[i].CurrentProgress);
			}
		}
	}

	public void ObtainQuest() {
		#if UNITY_EDITOR
		Debug.LogError("Obtain Quest");
		#endif
		if (IsIdolQuestActive || hasCompletedAllIdolMission) {
			#if UNITY_EDITOR
			Debug.LogError("Quest is already active, exit function");
			#endif
			return;
		}
		if (!MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.MainMission.IsMissionComplete) {
			#if UNITY_EDITOR
			Debug.LogError("Idol quest hasnt been given, cache ray");
			#endif
			MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.GoldenRayIdol;
			if (OnReceiveIdolQuest != null) {
				OnReceiveIdolQuest.Invoke(CurrentIdolQuest);
			}
		} else if (!MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.MainMission.IsMissionComplete) {
			#if UNITY_EDITOR
			Debug.LogError("Idol quest has been given, cache burrower");
			#endif
			MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.BurrowerCrabIdol;
			if (OnReceiveIdolQuest != null) {
				OnReceiveIdolQuest.Invoke(CurrentIdolQuest);
			}
		} else if (!MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.MainMission.IsMissionComplete) {
			#if UNITY_EDITOR
			Debug.LogError("Idol quest has been given, cache mini crab");
			#endif
			MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.MiniCrabIdol;
			if (OnReceiveIdolQuest != null) {
				OnReceiveIdolQuest.Invoke(CurrentIdolQuest);
			}
		} else {
			#if UNITY_EDITOR
			Debug.LogError("Idol quest has been given, do not cache");
			#endif
		}
	}

	public void RemoveQuest() {
		MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest.WipeData();
		MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest.WipeData();
		MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest.WipeData();
		MonoSingleton<IdolQuestManager>.Instance.InitQuest();
		MonoSingleton<MissionManager>.Instance.idolQuestActivated = IdolQuests.None;
		//  make active icon disappear
		MonoSingleton<GameManager>.Instance.CheckIdolQuestButton();

		MonoSingleton<GameManager>.Instance.SaveGame(true);
	}

	public void CompleteIdolQuest(int no = 5) {
		if (CurrentIdolQuest == IdolQuests.None) {
			return;
		}
		IdolEventMission idolMission = null;
		switch (CurrentIdolQuest) {
			case IdolQuests.GoldenRayIdol:
				idolMission = MonoSingleton<MissionManager>.Instance.goldenRayIdolQuest;
				break;

			case IdolQuests.BurrowerCrabIdol:
				idolMission = MonoSingleton<MissionManager>.Instance.burrowerCrabIdolQuest;
				break;

			case IdolQuests.MiniCrabIdol:
				idolMission = MonoSingleton<MissionManager>.Instance.evmevanMiniCrabIdolQuest;
				break;
		}

		if (!idolMission.MainMission.IsMissionComplete) {
			int idx = 0;
			foreach (var curSubMission in idolMission.MissionList) {
				if (idx >= no) {
					break;
				}
				if (curSubMission != null && !curSubMission.IsTargetComplete) {
					curSubMission.IncreaseProgress(curSubMission.Target);
					idx++;
				}
			}
			if (OnActiveSubMissionComplete != null) {
				OnActiveSubMissionComplete.Invoke();
			}

			if (idolMission.SubMissionCompletionCount >= 5) {
				#if UNITY_EDITOR
				Debug.LogError("idol quest completed");
				#endif
				if (OnActiveIdolQuestComplete != null) {
					OnActiveIdolQuestComplete();
				}
			}
		}
	}
}
