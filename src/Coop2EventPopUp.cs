/*
 * Shows the coop event's reward ladder, a progress line and marker, and a countdown to the event's
 * end. Init creates one EventMissionItem per mission target, once. Each PrepareBeforeShowPopUp
 * reads the event end time and server state, refreshes item states and the marker, scrolls to the
 * first unclaimed reward and restarts the countdown. Claiming an item grants its reward and
 * completes that step either at once or through a follow-up popup's callback; CompleteMission then
 * saves and redraws the ladder.
 */
using UnityEngine;
using System.Collections.Generic;

public class Coop2EventPopUp : PopUp
{
    /// <summary>
    /// Vertical spacing between items; item i sits at y = (i + 1) * -270 - 105, so the first is at
    /// -375 and the second at -645.
    /// </summary>
    private const float ITEM_GAP = 270f;
    private const float OFFSET_Y = -105f;
    public tk2dTextMesh timeLeftText;
    public tk2dUIScrollableArea rewardsScrollableArea;
    public tk2dSlicedSprite backgroundLine;
    public tk2dSlicedSprite highlightLine;
    public Transform scrollableContentParent;
    public GameObject missionItemPrefab;
    public Transform currentProgressIndicatorTransform;
    public tk2dTextMesh currentProgressAmountText;
    public GameObject lockedObject;
    public tk2dTextMesh lockedText;
    private double timeRemaining;
    /// <summary>
    /// Starts true, so Update runs before the first show; with timeRemaining still 0, it draws the
    /// time once and stops.
    /// </summary>
    private bool isUpdating = true;
    private List<EventMissionItem> eventMissionItemList = new List<EventMissionItem>();
    private void Update()
    {
        if (isUpdating)
        {
            UpdateTimeLeft();
            // The time is drawn before stopping, and the decrement follows the check, so the stop
            // takes effect on the frame after the value crosses zero.
            if (timeRemaining <= 0)
            {
                isUpdating = false;
            }
            timeRemaining -= Time.deltaTime;
        }
    }
    public override bool Init()
    {
        if (base.Init())
        {
            MissionManager.Mission mission = MonoSingleton<MissionManager>.Instance.Coop2EventMission;

            // Rewards are paired with targets by index, so the rewards array needs at least as
            // many entries as targets.
            for (int i = 0; i < mission.Data.targets.Length; i++)
            {
                GameObject go = Instantiate(missionItemPrefab);
                go.transform.SetParent(scrollableContentParent);
                go.transform.localPosition = new Vector3(480f, (i + 1) * -ITEM_GAP + OFFSET_Y, 0f);
                EventMissionItem eventMissionItem = go.GetComponent<EventMissionItem>();
                eventMissionItem.Init(mission.Data.rewards[i], (int)mission.Data.targets[i], i);
                eventMissionItem.OnClaimButtonClicked += MissionItemClaimButtonClickedHandler;
                eventMissionItemList.Add(eventMissionItem);
            }
            // The line spans one gap per item, while the scroll content gets one extra gap for the
            // offset above the first item.
            backgroundLine.SetDimensionY(mission.Data.targets.Length * ITEM_GAP);
            rewardsScrollableArea.ContentLength = (mission.Data.targets.Length + 1) * ITEM_GAP;

            UpdateMission();
            return true;
        }
        return false;
    }
    private void MissionItemClaimButtonClickedHandler(EventMissionItem missionItem)
    {
        MissionManager.Mission mission = MonoSingleton<MissionManager>.Instance.Coop2EventMission;
        int rewardIndex = missionItem.RewardIndex;
        // Progress is rechecked against this item's target before anything is granted.
        if (mission.CurrentProgress >= (int)mission.Data.targets[rewardIndex])
        {
            RewardData rewardData = MonoSingleton<RewardManager>.Instance.GiveReward(mission.Rewards[rewardIndex]);
            // If GiveReward returns null, CompleteMission is not called and the item's state is
            // left as it was.
            if (rewardData != null)
            {
                if (rewardData.type == RewardItemData.RewardType.EventInstantChest)
                {
                    // Instant-chest and dynamic rewards pass CompleteMission and the index to
                    // their popups, leaving completion to those popups' callbacks.
                    MonoSingleton<UIManager>.Instance.ShowEventInstantChestPopup(rewardData.amount, CompleteMission, rewardIndex);
                }
                else if (rewardData.type == RewardItemData.RewardType.Dynamic)
                {
                    MonoSingleton<UIManager>.Instance.ShowDynamicRewardPopup(mission.Rewards[rewardIndex] as SelectableRewardItemData, CompleteMission, rewardIndex);
                }
                else
                {
                    // Types outside this switch get no effect but are still completed below.
                    switch (rewardData.type)
                    {
                        case RewardItemData.RewardType.Gem:
                            MonoSingleton<UIManager>.Instance.ShowReceiveRewardGravityEffect(rewardData.amount, 50);
                            break;
                        case RewardItemData.RewardType.SkillPoint:
                            MonoSingleton<UIManager>.Instance.ShowReceiveRewardGravityEffect(0, 0, null, rewardData.amount);
                            break;
                        case RewardItemData.RewardType.Chest:
                            MonoSingleton<UIManager>.Instance.ShowReceiveRewardGravityEffect(0, 0, null, 0, 0, rewardData.amount);
                            break;
                        case RewardItemData.RewardType.Crystal:
                        case RewardItemData.RewardType.AmethystCrystalSet:
                        case RewardItemData.RewardType.EmeraldCrystalSet:
                        case RewardItemData.RewardType.GarnetCrystalSet:
                            // Reads the crystals gained since the last reset, then clears that
                            // list so later effects do not show them again.
                            List<CrystalData> newAcquiredCrystalList = MonoSingleton<CrystalManager>.Instance.GetNewAcquiredCrystals();
                            MonoSingleton<CrystalManager>.Instance.ResetNewAcquiredCrystals();
                            MonoSingleton<UIManager>.Instance.ShowReceiveRewardGravityEffect(0, 0, newAcquiredCrystalList);
                            break;
                    }
                    CompleteMission(rewardIndex);
                }
            }
        }
    }
    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        EventsManager.Event evt = MonoSingleton<EventsManager>.Instance.GetEventByEventCode("CNY2018_COOP2");
        if (evt != null)
        {
            // Seconds from synced server time to the event's end; left unchanged when the event is
            // not found.
            timeRemaining = evt.endDate.Subtract(MonoSingleton<TimeManager>.Instance.ServerUtcTime).TotalSeconds;
            // Opening the popup reports step 00, while CompleteMission reports claimed steps from
            // 01 upward.
            AnalyticsManager.SendUniqueDesignEvent(evt.eventCode, string.Format("Events:{0}:Collected:00", evt.eventCode));
        }
        // Until events are loaded from the server, the lock object is shown with a server
        // connection error.
        if (MonoSingleton<EventsManager>.Instance.IsEventLoadedFromServer)
        {
            if (lockedObject != null)
            {
                lockedObject.SetActiveWithCheck(false);
            }
        }
        else
        {
            if (lockedObject != null)
            {
                lockedObject.SetActiveWithCheck(true);
                lockedText.SetLanguageText("ui_text_error_serverconnection");
            }
        }
        UpdateMission();
        ScrollToLatest();
        UpdateTimeLeft();
        isUpdating = true;
    }
    protected virtual void UpdateTimeLeft()
    {
        string str = string.Empty;
        if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            str = "--:--:--";
        }
        else
        {       
            if (timeRemaining > 0)
            {
                str = DateTimeEx.SecondsToHourMinutesString(timeRemaining);
            }
            else
            {
                str = "0:00:00";
            }
        }
        // The format puts the highlight colour code before the time and white after it, so only
        // the time is coloured: label, space, colour, time, white.
        timeLeftText.SetText(string.Format("{0} {2}{1}{3}", Evmevan.Language.Get("ui_text_timeleft", "Game"), str, Tk2dExtensions.ToTk2dTextColorCode(MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor), Tk2dExtensions.ToTk2dTextColorCode(Color.white)));
    }
    private void UpdateMission()
    {
        MissionManager.Mission mission = MonoSingleton<MissionManager>.Instance.Coop2EventMission;
        // Ends as the index of the last target reached, claimed or not; -1 means none has been
        // reached.
        int tempRewardsClaimedIndex = -1;
        for (int i = 0; i < eventMissionItemList.Count; i++)
        {
            if (mission.CurrentProgress < (int)mission.Data.targets[i])
            {
                eventMissionItemList[i].SetStateNotAvailable();
            }
            else
            {
                if (!mission.RewardsClaimed[i])
                {
                    eventMissionItemList[i].SetStateAvailable();
                }
                else
                {
                    eventMissionItemList[i].SetStateClaimed();
                }
                tempRewardsClaimedIndex = i;
            }
        }
        // The marker starts at the last reached item, then moves down a fraction of a gap toward
        // the next. With targets 10, 30, 60 and progress 20, the index is 0 and y is -375. The
        // fraction is (20 - 10) / (30 - 10) = 0.5, so y = -375 - 135 = -510 and the highlight is
        // 510 - 105 = 405 tall.
        float y = (tempRewardsClaimedIndex + 1) * -ITEM_GAP + OFFSET_Y;
        // With every target reached, the marker stays on the last item with no interpolation.
        if (tempRewardsClaimedIndex < eventMissionItemList.Count - 1)
        {
            float targetBefore = 0;
            // With none reached, the fraction runs from 0 up to the first target, starting from
            // the offset at -105.
            if (tempRewardsClaimedIndex >= 0)
            {
                targetBefore = (int)mission.Data.targets[tempRewardsClaimedIndex];
            }
            y -= (mission.CurrentProgress - targetBefore) / ((int)mission.Data.targets[tempRewardsClaimedIndex + 1] - targetBefore) * ITEM_GAP;
        }
        currentProgressIndicatorTransform.SetLocalPositionY(y);
        highlightLine.SetDimensionY(-y + OFFSET_Y);
        currentProgressAmountText.SetText(mission.CurrentProgress.ToString());
    }
    /// <summary>
    /// Marks the step, reports it, saves the game and redraws; it runs directly for simple rewards
    /// or later from the chest or dynamic popup.
    /// </summary>
    private void CompleteMission(int rewardIndex)
    {
        MissionManager.Mission mission = MonoSingleton<MissionManager>.Instance.Coop2EventMission;
        mission.Complete(rewardIndex);
        EventsManager.Event evt = MonoSingleton<EventsManager>.Instance.GetEventByEventCode("CNY2018_COOP2");
        if (evt != null)
        {
            AnalyticsManager.SendDesignEvent(string.Format("Events:{0}:Collected:{1}", evt.eventCode, (rewardIndex + 1).ToString("D2")));
        }
        MonoSingleton<GameManager>.Instance.SaveGame(true);
        UpdateMission();
    }
    private void ScrollToLatest()
    {
        MissionManager.Mission mission = MonoSingleton<MissionManager>.Instance.Coop2EventMission;
        // Defaults to 0, so when every reward is claimed the list scrolls back to the top.
        int processID = 0;

        for (int i = 0; i < mission.RewardsClaimed.Length; i++)
        {
            if (!mission.RewardsClaimed[i])
            {
                processID = i;
                break;
            }
        }
        float maxPos = rewardsScrollableArea.ContentLength - rewardsScrollableArea.VisibleAreaLength;
        float pos = processID * ITEM_GAP;
        // The scroll value is the first unclaimed item's offset over the scrollable range; index 2
        // gives 540 / (ContentLength - VisibleAreaLength).
        rewardsScrollableArea.Value = pos / maxPos;
    }
}
