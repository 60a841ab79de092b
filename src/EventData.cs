using UnityEngine;

// NOTE: This class is meant to be the raw data for events. Make sure that if there is some runtime 
// values to store please create another class such as EventRuntimeData or such to store it.

public class EventData : ScriptableObject 
{
	public string eventCode;
	public RewardItemData[] eventRewards;
	public int unlockProgressRequirement;
	public int unlockPrestigeRequirement;
}
