/*
 * Drives a milestone-reward popup for an event mission, with a primary track of reward rows and,
 * once that track is complete, a single repeating endless row. Each time the popup is shown it
 * rebuilds the locked state, the faction texts and icons, the progress bar, the scroll position
 * and the countdown from the shared singletons. Claiming a row grants the reward, plays a matching
 * effect and then marks the reward complete and saves. When every primary reward is claimed, a
 * coroutine waits for the effects and the unlock popup to finish, then plays a DOTween sequence
 * that swaps the primary rows for the endless row. UpdateMission is the one place where row
 * states, the highlight line and the progress indicator are recomputed, and most of the other
 * steps end by calling it.
 */
using System.Collections;
using System.Collections.Generic;
using Evmevan;
using DG.Tweening;
using UnityEngine;

public class ButterflyMilestoneEventPopUp : PopUp {
    /// <summary>
    /// Vertical distance between reward rows in local units. Row i sits at y = (i + 1) * -270 -
    /// 105, so row 0 is at -375 and row 1 is at -645.
    /// </summary>
    const float ITEM_GAP = 270;
    /// <summary>
    /// Extra vertical shift applied to every row position and to the progress indicator so that
    /// they line up with the top of the track.
    /// </summary>
    const float OFFSET_Y = -105;

    public Transform contentTransform;

    public tk2dTextMesh timeLeftText;

    public tk2dUIScrollableArea rewardsScrollableArea;
    public tk2dSlicedSprite backgroundLine;
    public tk2dSlicedSprite highlightLine;
    public Transform scrollableContentParent;
    public tk2dUIItem scrollableItem;
    public GameObject missionItemPrefab;

    public Transform currentProgressIndicatorTransform;
    public tk2dTextMesh currentProgressAmountText;

    public GameObject lockedObject;
    public tk2dTextMesh lockedText;

    public IconText pearlIconText;

    public tk2dUIItem completeUIOverlay;
    public EventButterflyPanel eventButterflyPanel;
    public BasicMiniPopupController miniPopupController;

    public GameObject missionItemEndlessPrefab;
    public MinipopupBasicButton endlessSideButton;
    public GameObject startObject;
    public tk2dBaseSprite fakeBg;
    public tk2dUIItem blockCollider;

    public tk2dSprite[] eventCurrencyIcons;
    public tk2dSprite butterflyIcon;
    public tk2dTextMesh descText;
    public tk2dTextMesh butterflyText;

    /// <summary>
    /// Seconds left until the event ends. It is set from server time when the popup is prepared,
    /// and Update counts it down by the frame delta.
    /// </summary>
    double timeRemaining;

    /// <summary>
    /// Becomes true once the endless layout is built or the transition to it has started.
    /// CheckIfCreate reads it so the transition plays at most once.
    /// </summary>
    bool showingEndlessUI = false;
    /// <summary>
    /// Gates the countdown in Update. It is cleared once timeRemaining reaches zero and set again
    /// each time the popup is prepared.
    /// </summary>
    bool isUpdating = true;

    /// <summary>
    /// False only when CreateUIItems ran while the base event was active and the player belonged to
    /// neither faction. PrepareBeforeShowPopUp then re-initialises the rows once, after the faction
    /// is known.
    /// </summary>
    bool isFactionInitialized = true;
    /// <summary>
    /// Rows of the primary track, indexed like the mission targets. TransitionSequence destroys and
    /// clears them when the endless layout takes over.
    /// </summary>
    List<EventMissionItem> eventMissionItemList = new List<EventMissionItem>();
    /// <summary>
    /// Holds the endless row. Each creation path shown adds a single item, and UpdateMission only
    /// reads element 0.
    /// </summary>
    List<EventMissionItem> eventMissionItemEndlessList = new List<EventMissionItem>();

    /// <summary>
    /// Cleared by OnCompleteRewardEffect when a reward effect ends. WaitUntilMissionComplete waits
    /// on it before switching to the endless layout.
    /// </summary>
    bool isPlayingEffect = true;

    /// <summary>
    /// Runs on every show. The order matters: rows must reflect the current faction before
    /// UpdateMission sets their states, and ScrollToLatest reads the content length that the row
    /// setup produced.
    /// </summary>
    protected override void PrepareBeforeShowPopUp() {
        base.PrepareBeforeShowPopUp();

        EventsManager.Event eventItem = GetEvent();
        if (eventItem != null) {
            // Converts the end date into remaining seconds against server UTC. The value is
            // negative if the event has already ended, and UpdateTimeLeft then shows zeros.
            timeRemaining = (eventItem.endDate.Subtract(TimeManager.Instance.ServerUtcTime)).TotalSeconds;

            AnalyticsManager.SendUniqueDesignEvent(eventItem.eventCode, string.Format("Events:{0}:Collected:00", eventItem.eventCode));
            AnalyticsManager.SendUniqueDesignEvent(eventItem.eventCode + "_LVL", string.Format("Events:{0}:BflyLevel:1", eventItem.eventCode));
        }

        // The locked overlay only reflects progress once event data has arrived from the server.
        // Otherwise it stays up with a connection error text.
        if (EventsManager.Instance.IsEventLoadedFromServer) {
            if (lockedObject != null) {
                EventsManager.Event smithEvent = EventsManager.Instance.GetEventByEventCode("TRADEWAR2019_BFLY");
                // The popup is locked only for players who have never prestiged and whose progress
                // is below the event's unlock requirement. A single prestige unlocks it regardless
                // of progress.
                if (PlayerSystem.Instance.PrestigeCount < 1 && (int)PlayerSystem.Instance.Progress < smithEvent.eventData.unlockProgressRequirement) {
                    lockedObject.SetActiveWithCheck(true);
                    lockedText.SetLanguageFormatText("ui_textformat_unlockbyprogress", LANG.GAME, smithEvent.eventData.unlockProgressRequirement);
                } else {
                    lockedObject.SetActiveWithCheck(false);
                }
            }
        } else {
            if (lockedObject != null) {
                lockedObject.SetActiveWithCheck(true);
                lockedText.SetLanguageText("ui_text_error_serverconnection", LANG.GAME);
            }
        }

        descText.SetText(Language.Get("ui_popup_butterflyevent_desc", "Events"));
        butterflyText.SetText(Language.Get("ui_popup_butterflyupgrade_title", "Events"));

        // While the base event is active, the sprite and text choices depend on the faction. The
        // first faction keeps the default description and title, and the other faction gets the
        // alternate set.
        if (EventsManager.Instance.CheckIsEventActive("TRADEWAR2019")) {
            if (PlayerSystem.Instance.IsFirstFaction) {
                foreach (var icon in eventCurrencyIcons) {
                    icon.SetSprite("ui_conch_fragment_02");
                }
                butterflyIcon.SetSprite("ui_event_icon_01");
            } else {
                foreach (var icon in eventCurrencyIcons) {
                    icon.SetSprite("ui_conch_fragment_03");
                }
                butterflyIcon.SetSprite("ui_event_icon_02");

                descText.SetText(Language.Get("ui_popup_butterflyevent_desc2", "Events"));
                butterflyText.SetText(Language.Get("ui_popup_butterflyupgrade_title2", "Events"));
            }
            // Rows built before the player picked a faction used the first-faction rewards. This
            // block re-initialises them once now that the faction is known.
            if (!isFactionInitialized) {
                var mission = GetMission();

                if (!IsPrimaryMissionComplete) {
                    // Only rows 6 and 14 carry faction-specific rewards. The second faction takes
                    // alternativeRewards[0] for row 6 and alternativeRewards[1] for row 14, and
                    // every other row is re-initialised with null.
                    for (int i = 0; i < eventMissionItemList.Count; i++) {
                        if (i == 6 || i == 14) {
                            if (PlayerSystem.Instance.IsFirstFaction) {
                                eventMissionItemList[i].Reinit(mission.Data.rewards[i]);
                            } else {
                                eventMissionItemList[i].Reinit(mission.Data.alternativeRewards[i == 6 ? 0 : 1]);
                            }
                        } else {
                            eventMissionItemList[i].Reinit(null);
                        }
                    }
                } else {
                    foreach (var item in eventMissionItemEndlessList) {
                        item.Reinit(null);
                    }
                }

                isFactionInitialized = true;
            }
        }

        UpdateMission();

        ScrollToLatest();

        UpdateTimeLeft();

        eventButterflyPanel.OnPrepareBeforeShow();

        isUpdating = true;
    }

    public override void ShowPopUp(bool isSilent = false) {
        base.ShowPopUp(isSilent);
        eventButterflyPanel.OnShowPopUp();
    }

    public override void ShowPopUpWithEffect(bool isSilent = false) {
        // Replaces the base show-with-effect path, so initialisation and preparation are done here
        // before the content is made visible.
        if (!isInit) {
            Init();
        }

        PrepareBeforeShowPopUp();

        currentState = State.Opened;
        // EnableButtons is called by name through Unity's Invoke after delayDuration seconds.
        if (delayButtonsEnabling)
            Invoke("EnableButtons", delayDuration);

        thisGameObject.SetActive(true);
        // The scroll content stays inactive while the content scales from zero to full size over
        // 0.3 seconds. OnPopUpEffectDone re-enables it when the tween completes.
        scrollableContentParent.gameObject.SetActive(false);
        contentTransform.localScale = Vector3.zero;
        contentTransform.DOScale(Vector3.one, 0.3f).SetEase(Ease.InSine).OnComplete(OnPopUpEffectDone);

        if (!isSilent && AudioManager.isInstanceReady) {
            AudioManager.Instance.PlaySoundEffect(Audio.POPUP_SHOW, false, 1f);
        }
        eventButterflyPanel.OnShowPopUp();
    }

    /// <summary>
    /// Completion callback of the show tween. It reveals the scroll rows and then raises the
    /// external shown notification.
    /// </summary>
    void OnPopUpEffectDone() {
        scrollableContentParent.gameObject.SetActive(true);

        ExternalOnPopUpShown();
    }

    public override void HidePopUp(bool isSilent = false) {
        base.HidePopUp(isSilent);
        eventButterflyPanel.OnHidePopUp();

        // While the base event is active, closing this popup refreshes the faction popup's alert
        // text, which may depend on rewards claimed here.
        if (EventsManager.Instance.CheckIsEventActive("TRADEWAR2019", true)) {
            FactionPopUp factionPopup = (FactionPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.FACTION);
            factionPopup.UpdateAlertText();
        }
    }

    /// <summary>
    /// Per-frame countdown. The label is refreshed before the check, so the final frame shows
    /// "0:00:00" and updating then stops until the next show.
    /// </summary>
    void Update() {
        if (isUpdating) {
            UpdateTimeLeft();
            if (timeRemaining <= 0) {
                isUpdating = false;
            }
            timeRemaining -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Returns the primary mission until it reports complete, then the endless mission. Callers
    /// that act on "the current mission" therefore switch tracks automatically.
    /// </summary>
    MissionManager.Mission GetMission() {
        if (!MissionManager.Instance.FairyEventMission.IsMissionComplete) {
            return Get1stMission();
        } else {
            return Get2ndMission();
        }
    }

    MissionManager.Mission Get1stMission() {
        return MissionManager.Instance.FairyEventMission;
    }

    MissionManager.Mission Get2ndMission() {
        return MissionManager.Instance.FairyEventEndlessMission;
    }

    EventsManager.Event GetEvent() {
        EventsManager.Event eventItem = EventsManager.Instance.GetEventByEventCode("TRADEWAR2019_BFLY");
        return eventItem;
    }

    /// <summary>
    /// True once the primary mission is complete. Unlike GetMission, this always inspects the
    /// primary mission.
    /// </summary>
    bool IsPrimaryMissionComplete => Get1stMission().IsMissionComplete;

    /// <summary>
    /// Builds the rows and wires the handlers only when the base initialisation succeeds. Returning
    /// false leaves the popup without rows or handlers.
    /// </summary>
    public override bool Init() {
        if (base.Init()) {
            CreateUIItems();

            // With a mini-popup controller present, closing the popup or confirming in the
            // butterfly panel also closes every open mini popup.
            if (miniPopupController != null) {
                closeButton.OnClick += miniPopupController.CloseAllPopup;
                eventButterflyPanel.yesButton.OnClick += miniPopupController.CloseAllPopup;
                eventButterflyPanel.confirmButton.OnClick += miniPopupController.CloseAllPopup;

                endlessSideButton.Init();
                endlessSideButton.miniPopup.SetTitle(endlessSideButton.popupTitle);
                endlessSideButton.miniPopup.SetDesc(endlessSideButton.popupDesc);
            }

            UpdateMission();

            eventButterflyPanel.Init();

            // The completion overlay closes itself, hides the event button in the main UI and
            // hides this popup.
            completeUIOverlay.OnClick += delegate {
                completeUIOverlay.gameObject.SetActive(false);
                UIManager.Instance.HideButterflyEventButton(false);

                HidePopUp();
            };

            return true;
        }

        return false;
    }

    /// <summary>
    /// Builds the initial rows from the current mission. One row per target is built while the
    /// primary mission is incomplete, and only the endless row once it is complete. The scroll
    /// content length is always (row count + 1) * 270.
    /// </summary>
    void CreateUIItems() {
        var mission = GetMission();

        var template = missionItemPrefab;
        var eventMissionItemBucket = new List<EventMissionItem>();

        if (EventsManager.Instance.CheckIsEventActive("TRADEWAR2019")) {
            // Outside the base event, the flag keeps its initial true value, so no faction
            // re-initialisation happens later.
            isFactionInitialized = PlayerSystem.Instance.IsFirstFaction || PlayerSystem.Instance.IsSecondFaction;
        }

        if (!IsPrimaryMissionComplete) {
            eventMissionItemBucket = eventMissionItemList;

            for (int i = 0; i < mission.Data.targets.Length; i++) {
                var itemInstance = Instantiate(template) as GameObject;
                itemInstance.transform.SetParent(scrollableContentParent);
                // Rows stack downwards from the top: i = 2 lands at y = 3 * -270 - 105 = -915.
                itemInstance.transform.localPosition = new Vector3(480, (i + 1) * -ITEM_GAP + OFFSET_Y, 0);

                var eventMissionItem = itemInstance.GetComponent<EventMissionItem>();

                int dataRewardIndex = i;
                // There can be more targets than rewards; extra rows reuse the last reward. With
                // 10 rewards and 16 targets, rows 10 to 15 all show rewards[9].
                if (dataRewardIndex > mission.Data.rewards.Length - 1) {
                    dataRewardIndex = mission.Data.rewards.Length - 1;
                }

                eventMissionItem.Init(mission.Data.rewards[dataRewardIndex], (int)mission.Data.targets[i], i);

                // For the second faction, rows 6 and 14 are initialised a second time with the
                // alternative rewards, overwriting the first Init.
                if (EventsManager.Instance.CheckIsEventActive("TRADEWAR2019") && PlayerSystem.Instance.IsSecondFaction) {
                    if (dataRewardIndex == 6) {
                        eventMissionItem.Init(mission.Data.alternativeRewards[0], (int)mission.Data.targets[i], i);
                    } else if (dataRewardIndex == 14) {
                        eventMissionItem.Init(mission.Data.alternativeRewards[1], (int)mission.Data.targets[i], i);
                    }
                }

                eventMissionItem.OnClaimButtonClicked += MissionItemClaimButtonClickedHandler;
                eventMissionItem.SetMinipopup(miniPopupController);
                eventMissionItemBucket.Add(eventMissionItem);
            }
            // The background line spans every row: 16 rows give 16 * 270 = 4320 units.
            backgroundLine.SetDimensionY(eventMissionItemBucket.Count * ITEM_GAP);
            backgroundLine.gameObject.SetActiveWithCheck(true);
            highlightLine.gameObject.SetActiveWithCheck(true);
            startObject.gameObject.SetActiveWithCheck(true);
            endlessSideButton.gameObject.SetActiveWithCheck(true);
        } else {
            // Endless setup. Any primary rows already in the list are destroyed first.
            for (int i = 0; i < eventMissionItemList.Count; i++) {
                Destroy(eventMissionItemList[i].gameObject);
            }

            template = missionItemEndlessPrefab;
            eventMissionItemBucket = eventMissionItemEndlessList;

            // The endless row shows the reward for the number of completed rounds, clamped to the
            // last target. With 5 targets and 7 rounds done, index 4 is used.
            int dataRewardIndex = mission.CompletedRounds;
            if (dataRewardIndex > mission.Data.targets.Length - 1) {
                dataRewardIndex = mission.Data.targets.Length - 1;
            }

            var itemInstance = Instantiate(template) as GameObject;
            itemInstance.transform.SetParent(scrollableContentParent);
            // -645 is the row-1 position (2 * -270 - 105), which is also where UpdateMission and
            // TransitionSequence place the progress indicator in endless mode.
            itemInstance.transform.localPosition = new Vector3(480, -645, 0);

            var eventMissionItem = itemInstance.GetComponent<EventMissionEndlessItem>();
            eventMissionItem.Init(mission.Data.rewards[dataRewardIndex], (int)mission.Data.targets[dataRewardIndex], dataRewardIndex);

            int currentIndexData = 0;
            // The endless part previews the next round's target, clamped to the last one. With 5
            // targets and 3 rounds done it shows targets[4]; with 4 or more rounds done it stays
            // on targets[4].
            if (mission.CompletedRounds + 1 < mission.Data.targets.Length) {
                currentIndexData = mission.CompletedRounds + 1;
            } else {
                currentIndexData = mission.Data.targets.Length - 1;
            }
            eventMissionItem.InitEndlessPart((int)mission.Data.targets[currentIndexData]);
            eventMissionItem.UpdateAlertText(mission.RewardsLeftCount);
            eventMissionItem.OnClaimButtonClicked += MissionItemClaimButtonClickedHandler;
            eventMissionItem.SetMinipopup(miniPopupController);

            eventMissionItemBucket.Add(eventMissionItem);

            backgroundLine.gameObject.SetActiveWithCheck(false);
            highlightLine.gameObject.SetActiveWithCheck(false);
            startObject.gameObject.SetActiveWithCheck(false);
            endlessSideButton.gameObject.SetActiveWithCheck(false);

            showingEndlessUI = true;
        }
        // One extra row of length is added beyond the rows themselves, so a single endless row
        // gives 2 * 270 = 540.
        rewardsScrollableArea.ContentLength = (eventMissionItemBucket.Count + 1) * ITEM_GAP;
    }

    /// <summary>
    /// Called after the last primary reward is claimed. When the primary mission is complete it
    /// plays the transition once, with input blocked. Otherwise it builds primary rows whenever the
    /// list holds fewer rows than there are targets.
    /// </summary>
    void CheckIfCreate() {
        var mission = GetMission();

        var template = missionItemPrefab;
        var eventMissionItemBucket = eventMissionItemList;
        if (IsPrimaryMissionComplete) {
            if (!showingEndlessUI) {
                // blockCollider covers the popup while the transition runs and is turned off in
                // the sequence's completion callback.
                blockCollider.gameObject.SetActive(true);
                TransitionSequence().Play().OnComplete(() => {
                    blockCollider.gameObject.SetActive(false);
                });

                showingEndlessUI = true;
            }

        } else {
            // Rows are created for every target, following the same position, reward clamping and
            // faction substitution rules as CreateUIItems.
            if (eventMissionItemBucket.Count < mission.Data.targets.Length) {
                for (int i = 0; i < mission.Data.targets.Length; i++) {
                    var itemInstance = Instantiate(template) as GameObject;
                    itemInstance.transform.SetParent(scrollableContentParent);
                    itemInstance.transform.localPosition = new Vector3(480, (i + 1) * -ITEM_GAP + OFFSET_Y, 0);

                    var eventMissionItem = itemInstance.GetComponent<EventMissionItem>();
                    int dataRewardIndex = i;
                    if (dataRewardIndex > mission.Data.rewards.Length - 1) {
                        dataRewardIndex = mission.Data.rewards.Length - 1;
                    }
                    eventMissionItem.Init(mission.Data.rewards[dataRewardIndex], (int)mission.Data.targets[i], i);

                    if (EventsManager.Instance.CheckIsEventActive("TRADEWAR2019") && PlayerSystem.Instance.IsSecondFaction) {
                        if (i == 6) {
                            eventMissionItem.Init(mission.Data.alternativeRewards[0], (int)mission.Data.targets[i], i);
                        } else if (i == 14) {
                            eventMissionItem.Init(mission.Data.alternativeRewards[1], (int)mission.Data.targets[i], i);
                        }
                    }

                    eventMissionItem.OnClaimButtonClicked += MissionItemClaimButtonClickedHandler;
                    eventMissionItem.SetMinipopup(miniPopupController);
                    eventMissionItemBucket.Add(eventMissionItem);
                }
            }

            backgroundLine.gameObject.SetActiveWithCheck(true);
            highlightLine.gameObject.SetActiveWithCheck(true);
            startObject.gameObject.SetActiveWithCheck(true);
            endlessSideButton.gameObject.SetActiveWithCheck(true);
            rewardsScrollableArea.ContentLength = (eventMissionItemBucket.Count + 1) * ITEM_GAP;

            showingEndlessUI = true;
        }
    }

    /// <summary>
    /// Builds the transition from the primary track to the endless row. The steps run strictly in
    /// order: the side button and indicator come forward, a fake background fades in, the primary
    /// rows are swapped out while it is opaque, and then it fades out and the side button is
    /// hidden.
    /// </summary>
    Sequence TransitionSequence() {
        Sequence sequence = DOTween.Sequence();
        sequence.AppendCallback(() => {
            miniPopupController.CloseAllPopup();

            endlessSideButton.IsEnabled = false;

            // Moving the side button and the indicator to z -1.01 keeps them in front of fakeBg
            // while it is opaque, and the final callback returns the indicator to z -0.01.
            endlessSideButton.transform.SetLocalPositionZ(-1.01f);
            currentProgressIndicatorTransform.SetLocalPositionZ(-1.01f);
        });

        sequence.Append(fakeBg.DOToAlpha(1, 0.3f));

        sequence.AppendCallback(() => {
            // 540 is the length for one endless row, (1 + 1) * 270, set before the rows change.
            rewardsScrollableArea.ContentLength = 540f;
        });

        // The side button moves and its sprite scales while the indicator slides to y -645. Join
        // makes these tweens run together.
        sequence.Append(endlessSideButton.transform.DOLocalMove(new Vector3(-8, -28, -1.01f), 0.5f).SetEase(Ease.InSine));
        sequence.Join(endlessSideButton.GetComponentInChildren<tk2dBaseSprite>().DOToScale(new Vector3(1.2f, 1.2f, 1), 0.8f)).SetEase(Ease.InSine);
        sequence.Join(currentProgressIndicatorTransform.DOLocalMoveY(-645, 0.5f).SetEase(Ease.InOutSine));

        // Runs while fakeBg is fully opaque, so the primary rows and track lines are removed out
        // of view.
        sequence.AppendCallback(() => {
            for (int i = 0; i < eventMissionItemList.Count; i++) {
                Destroy(eventMissionItemList[i].gameObject);
            }
            eventMissionItemList.Clear();

            backgroundLine.gameObject.SetActiveWithCheck(false);
            highlightLine.gameObject.SetActiveWithCheck(false);
            startObject.gameObject.SetActiveWithCheck(false);
        });

        sequence.AppendCallback(() => {
            var mission = GetMission();

            var template = missionItemEndlessPrefab;
            var eventMissionItemBucket = eventMissionItemEndlessList;

            // Creates the endless row only if none exists. It starts from reward and target index
            // 0, and the UpdateMission call at the end of this step replaces them with the current
            // round's data.
            if (eventMissionItemBucket.Count < 1) {
                for (int i = 0; i < 1; i++) { // create only 1 item
                    var itemInstance = Instantiate(template) as GameObject;
                    itemInstance.transform.SetParent(scrollableContentParent);
                    itemInstance.transform.localPosition = new Vector3(480, -645, 0);

                    var eventMissionItem = itemInstance.GetComponent<EventMissionEndlessItem>();
                    eventMissionItem.Init(mission.Data.rewards[i], (int)mission.Data.targets[i], i);
                    eventMissionItem.OnClaimButtonClicked += MissionItemClaimButtonClickedHandler;
                    eventMissionItem.SetMinipopup(miniPopupController);

                    int currentIndexData = 0;
                    if (mission.CompletedRounds + 1 < mission.Data.targets.Length) {
                        currentIndexData = mission.CompletedRounds + 1;
                    } else {
                        currentIndexData = mission.Data.targets.Length - 1;
                    }
                    eventMissionItem.InitEndlessPart((int)mission.Data.targets[currentIndexData]);

                    eventMissionItemBucket.Add(eventMissionItem);
                }
            }
            rewardsScrollableArea.ContentLength = (eventMissionItemBucket.Count + 1) * ITEM_GAP;

            UpdateMission();
        });

        // After the fake background fades out and a 0.3-second pause, the side button is hidden
        // and the indicator goes back to its normal depth.
        sequence.Append(fakeBg.DOToAlpha(0, 0.3f));
        sequence.AppendInterval(0.3f);

        sequence.AppendCallback(() => {
            endlessSideButton.gameObject.SetActiveWithCheck(false);
        });

        sequence.AppendCallback(() => {
            endlessSideButton.gameObject.SetActive(false);
            currentProgressIndicatorTransform.SetLocalPositionZ(-0.01f);
        });

        return sequence;
    }

    /// <summary>
    /// Grants a reward only if the current mission's progress has reached the row's target. Instant
    /// chests and dynamic rewards go to their own popups with CompleteMission as the callback.
    /// Every other type plays an effect and is completed immediately.
    /// </summary>
    void MissionItemClaimButtonClickedHandler(EventMissionItem missionItem) {
        var mission = GetMission();
        if (mission.CurrentProgress >= (int)mission.Data.targets[missionItem.RewardIndex]) {
            MonoSingleton<GameManager>.Instance.AutoPlayEffects = false;

            int rewardIndex = missionItem.RewardIndex;
            RewardData rewardData = null;
            // Rows 6 and 14 give the alternative rewards only to the second faction while the base
            // event is active. Every other case uses the mission's regular reward at that index.
            if (rewardIndex == 6 || rewardIndex == 14) {
                if (EventsManager.Instance.CheckIsEventActive("TRADEWAR2019") && PlayerSystem.Instance.IsSecondFaction) {
                    rewardData = rewardIndex == 6 ? RewardManager.Instance.GiveReward(mission.AlternativeRewards[0]) : RewardManager.Instance.GiveReward(mission.AlternativeRewards[1]);
                } else {
                    rewardData = RewardManager.Instance.GiveReward(mission.Rewards[rewardIndex]);
                }
            } else {
                rewardData = RewardManager.Instance.GiveReward(mission.Rewards[rewardIndex]);
            }

            if (rewardData != null) {
                if (rewardData.type == RewardItemData.RewardType.EventInstantChest)
                {
                    UIManager.Instance.ShowEventInstantChestPopup(rewardData.amount, CompleteMission, rewardIndex);
                } else if (rewardData.type == RewardItemData.RewardType.Dynamic)
                {
                    UIManager.Instance.ShowDynamicRewardPopup(mission.Rewards[rewardIndex] as SelectableRewardItemData, CompleteMission, rewardIndex);
                }
                else
                {
                    // isPlayingEffect is raised here, and each effect's completion callback clears
                    // it through OnCompleteRewardEffect. The default case clears it at once.
                    isPlayingEffect = true;
                    List<CrystalData> crystalDataList;

                    switch (rewardData.type) {
                        case RewardItemData.RewardType.Gem:
                            UIManager.Instance.ShowReceiveRewardGravityEffect(rewardData.amount, 50, null, 0, 0, 0, () => {
                                OnCompleteRewardEffect();
                            });
                            break;
                        case RewardItemData.RewardType.SkillPoint:
                            UIManager.Instance.ShowReceiveRewardGravityEffect(0, 0, null, rewardData.amount, 0, 0, () => {
                                OnCompleteRewardEffect();
                            });
                            break;
                        case RewardItemData.RewardType.Chest:
                            UIManager.Instance.ShowReceiveRewardGravityEffect(0, 0, null, 0, 0, rewardData.amount, () => {
                                // After a chest reward, players who have not prestiged and are
                                // below the co-op unlock progress are shown the unlock popup with
                                // the co-op message.
                                if (PlayerSystem.Instance.PrestigeCount < 1 && (int)PlayerSystem.Instance.Progress < FormulaSettings.Instance.gameVars.coopUnlockProgressRequirement) {
                                    var unlockAtPopup = (UnlockAtPopup)PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.UNLOCKAT);
                                    unlockAtPopup.SetMessageTextId("ui_popup_unlocktext_coop");
                                }
                                OnCompleteRewardEffect();
                            });
                            break;
                        case RewardItemData.RewardType.EventChest:
                            UIManager.Instance.ShowReceiveRewardGravityEffect(0, 0, null, 0, 0, 0, () => {
                                if (PlayerSystem.Instance.PrestigeCount < 1 && (int)PlayerSystem.Instance.Progress < FormulaSettings.Instance.gameVars.coopUnlockProgressRequirement) {
                                    var unlockAtPopup = (UnlockAtPopup)PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.UNLOCKAT);
                                    unlockAtPopup.SetMessageTextId("ui_popup_unlocktext_coop");
                                }
                                OnCompleteRewardEffect();
                            }, Vector3.zero, rewardData.amount);
                            break;
                        case RewardItemData.RewardType.Crystal:
                        case RewardItemData.RewardType.AmethystCrystalSet:
                        case RewardItemData.RewardType.EmeraldCrystalSet:
                        case RewardItemData.RewardType.GarnetCrystalSet:
                            MonoSingleton<GameManager>.Instance.AutoPlayEffects = false;

                            // Crystal rewards display whatever the crystal manager recorded as
                            // newly acquired, then reset that record so those crystals are not
                            // shown again.
                            crystalDataList = CrystalManager.Instance.GetNewAcquiredCrystals();
                            CrystalManager.Instance.ResetNewAcquiredCrystals();
                            UIManager.Instance.ShowReceiveRewardGravityEffect(0, 0, crystalDataList, 0, 0, 0, () => {
                                OnCompleteRewardEffect();
                            });
                            break;
                        case RewardItemData.RewardType.SeasonSkin:
                            isPlayingEffect = true;
                            var effect = EffectsManager.Instance.GetSceneEffect(EffectsManager.Effects.EasterEventReward) as EasterEventRewardEffect;
                            effect.gemAmount = 0;
                            effect.crystalAmount = 0;
                            effect.skillPointAmount = 0;
                            effect.crystalDataList = new CrystalData[0];
                            // The effect is pushed to z -400 while it plays, and its original
                            // depth is restored in the completion callback.
                            var lastZ = effect.transform.localPosition.z;
                            effect.transform.SetLocalPositionZ(-400);
                            EffectsManager.Instance.PlayEffect(EffectsManager.Effects.EasterEventReward, null, null, null, null, false, () => {
                                effect.transform.SetLocalPositionZ(lastZ);
                                OnCompleteRewardEffect();
                            });
                            break;
                        case RewardItemData.RewardType.FortuneGem:
                            isPlayingEffect = true;
                            crystalDataList = CrystalManager.Instance.GetNewAcquiredCrystals();
                            CrystalManager.Instance.ResetNewAcquiredCrystals();
                            var crystalBurst = EffectsManager.Instance.GetSceneEffect(EffectsManager.Effects.GemBox) as CapBurstingChestEffect;
                            crystalBurst.SetCrystalDataList(crystalDataList);
                            EffectsManager.Instance.PlayEffect(EffectsManager.Effects.GemBox, null, null, null, null, false, () => {
                                OnCompleteRewardEffect();
                            });
                            break;
                        default:
                            OnCompleteRewardEffect();
                            break;
                    }

                    // Completion is recorded right after the effect starts, not when it ends, so
                    // the save and the row refresh happen at once.
                    CompleteMission(rewardIndex);
                    // Once every reward flag is set, the close button is disabled until the
                    // endless layout is shown. The coroutine runs on UIManager, so it is not
                    // stopped when this popup's GameObject is deactivated.
                    if (CheckBoolArr(mission.RewardsClaimed)) {
                        closeButton.enabled = false;
                        UIManager.Instance.StartCoroutine(WaitUntilMissionComplete());
                    }

                    AudioManager.Instance.PlaySoundEffect(Audio.ARTIFACT_BOUGHT, false, 1f);
                }
            }
        }
    }

    /// <summary>
    /// Ends a reward effect: it releases the wait in WaitUntilMissionComplete and turns automatic
    /// effects back on.
    /// </summary>
    void OnCompleteRewardEffect() {
        isPlayingEffect = false;
        MonoSingleton<GameManager>.Instance.AutoPlayEffects = true;
    }

    /// <summary>
    /// Returns true only if every flag is set. An empty array also returns true.
    /// </summary>
    bool CheckBoolArr(bool[] isAllClaimed) {
        for (int i = 0; i < isAllClaimed.Length; i++) {
            if (!isAllClaimed[i]) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Waits for the reward effect to finish and for the unlock popup to be closed. Only then does
    /// it switch to the endless layout and re-enable the close button.
    /// </summary>
    IEnumerator WaitUntilMissionComplete() {
        var mission = GetMission();
        yield return new WaitUntil(() => {
            return !isPlayingEffect;
        });

        var popup = PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.UNLOCKAT) as PopUp;
        yield return popup.WaitUntilStateClosed();
        ShowEndlessUI();
        closeButton.enabled = true;
        yield break;
    }

    void ShowCompleteUI() {
        if (completeUIOverlay != null) {
            completeUIOverlay.enabled = false;
            completeUIOverlay.gameObject.SetActive(true);

            DOVirtual.DelayedCall(1.0f, () => {
                completeUIOverlay.enabled = true;
            }, true);
        }
    }

    void ShowEndlessUI() {
        CheckIfCreate();
    }

    /// <summary>
    /// The label shows dashes until server time has synchronised, and zeros once the time has run
    /// out.
    /// </summary>
    protected virtual void UpdateTimeLeft() {
        string timeLeftString = "";
        if (TimeManager.Instance.IsServerTimeSync == false) {
            timeLeftString = "--:--:--";
        } else {
            if (timeRemaining > 0) {
                // Remaining seconds are formatted as hours, minutes and seconds by DateTimeEx.
                timeLeftString = DateTimeEx.SecondsToHourMinutesString(timeRemaining);
            } else {
                timeLeftString = "0:00:00";
            }
        }
        // Format "{0} {2}{1}{3}" gives: the localized label, a space, the highlight colour code,
        // the time string, and then a white colour code.
        timeLeftText.SetText(string.Format("{0} {2}{1}{3}", Language.Get("ui_text_timeleft"), timeLeftString, ColorSettingManager.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), true);
    }

    /// <summary>
    /// Recomputes the row states and the progress visuals. The primary branch is used while the
    /// primary mission is incomplete or no endless row exists yet; otherwise the endless row is
    /// updated and the indicator is pinned to it.
    /// </summary>
    void UpdateMission() {

        MissionManager.Mission mission = GetMission();
        var eventMissionItemBucket = eventMissionItemList;

        int completeCount = -1;
        float indicatorY = 0;
        if (!IsPrimaryMissionComplete || eventMissionItemEndlessList.Count < 1) {
            mission = Get1stMission();

            for (int i = 0; i < eventMissionItemBucket.Count; i++) {
                // Rows whose target has not been reached are unavailable. Reached rows are
                // available or claimed depending on the reward flag, and completeCount ends as the
                // index of the last reached row.
                if (mission.CurrentProgress < (int)mission.Data.targets[i]) {
                    eventMissionItemBucket[i].SetStateNotAvailable();
                } else {
                    if (!mission.RewardsClaimed[i]) {
                        eventMissionItemBucket[i].SetStateAvailable();
                    } else {
                        eventMissionItemBucket[i].SetStateClaimed();
                    }
                    completeCount = i;
                }
            }
            // The indicator starts at the last reached row and moves down by the fraction of the
            // way to the next target. Example: no row reached (completeCount -1), targets[0] =
            // 100, progress 50 gives -105 - 50 / 100 * 270 = -240.
            indicatorY = (completeCount + 1) * -ITEM_GAP + OFFSET_Y;
            // When the last row has been reached, the indicator stays exactly on it.
            if (completeCount < eventMissionItemBucket.Count - 1) {
                float floorValue = 0;
                if (completeCount >= 0) {
                    floorValue = (int)mission.Data.targets[completeCount];
                }
                indicatorY -= (mission.CurrentProgress - floorValue) / ((int)mission.Data.targets[completeCount + 1] - floorValue) * ITEM_GAP;
            }

            // The highlight height is the indicator depth minus the top offset. In the example
            // above, 240 - 105 gives 135.
            highlightLine.SetDimensionY(-indicatorY + OFFSET_Y);
        } else {

            if (eventMissionItemEndlessList.Count >= 1) {
                var item = eventMissionItemEndlessList[0] as EventMissionEndlessItem;

                // The default index is the completed-round count clamped to the last target. The
                // loop then moves it to the first target that has been reached but not yet
                // claimed, if there is one.
                int dataRewardIndex = mission.CompletedRounds;
                if (dataRewardIndex > mission.Data.targets.Length - 1) {
                    dataRewardIndex = mission.Data.targets.Length - 1;
                }

                for (int i = 0; i < mission.Data.targets.Length; i++) {
                    if (mission.CurrentProgress < (int)mission.Data.targets[i]) {
                        // not done
                        continue;
                    } else {
                        if (!mission.RewardsClaimed[i]) {
                            dataRewardIndex = i;
                            break;
                        }
                    }
                }

                // The row shows that index's reward as unavailable, available or claimed,
                // following the same rules as the primary rows.
                if (mission.CurrentProgress < (int)mission.Data.targets[dataRewardIndex]) {
                    item.UpdateData(mission.Data.rewards[dataRewardIndex], (int)mission.Data.targets[dataRewardIndex], dataRewardIndex);
                    item.SetStateNotAvailable();
                } else if (!mission.RewardsClaimed[dataRewardIndex]) {
                    item.UpdateData(mission.Data.rewards[dataRewardIndex], (int)mission.Data.targets[dataRewardIndex], dataRewardIndex);
                    item.SetStateAvailable();
                } else {
                    // all done
                    item.UpdateData(mission.Data.rewards[dataRewardIndex], (int)mission.Data.targets[dataRewardIndex], dataRewardIndex);
                    item.SetStateClaimed();
                }
                item.UpdateAlertText(mission.RewardsLeftCount);

                int currentIndexData = 0;
                if (mission.CompletedRounds + 1 < mission.Data.targets.Length) {
                    currentIndexData = mission.CompletedRounds + 1;
                } else {
                    currentIndexData = mission.Data.targets.Length - 1;
                }
                item.InitEndlessPart((int)mission.Data.targets[currentIndexData]);
            }

            // In endless mode the indicator sits at row 1: 2 * -270 - 105 = -645, the endless
            // row's position. The highlight line collapses to zero.
            completeCount = 1;
            indicatorY = (completeCount + 1) * -ITEM_GAP + OFFSET_Y;
            highlightLine.SetDimensionY(0);
        }


        currentProgressIndicatorTransform.SetLocalPositionY(indicatorY);

        currentProgressAmountText.SetText(mission.CurrentProgress.ToString(), true);
    }

    /// <summary>
    /// Marks one reward index complete on the current mission and sends an analytics event with a
    /// two-digit, one-based index (index 6 is sent as "07"). It uses the "Collected" tag for the
    /// primary mission and "Conches" for the endless one, then saves and refreshes.
    /// </summary>
    void CompleteMission(int rewardIndex) {
        var mission = GetMission();
        mission.Complete(rewardIndex);

        var eventItem = GetEvent();
        if (eventItem != null) {
            if (mission == MissionManager.Instance.FairyEventMission) {
                AnalyticsManager.SendDesignEvent(string.Format("Events:{0}:Collected:{1}", eventItem.eventCode, (rewardIndex + 1).ToString("D2")));
            } else {
                AnalyticsManager.SendDesignEvent(string.Format("Events:{0}:Conches:{1}", eventItem.eventCode, (rewardIndex + 1).ToString("D2")));
            }
        }

        GameManager.Instance.SaveGame(true);

        UpdateMission();
    }

    /// <summary>
    /// Index-less overload: completes the mission as a whole and always sends index "01" under the
    /// "Collected" tag.
    /// </summary>
    void CompleteMission() {
        var mission = GetMission();
        mission.Complete();

        var eventItem = GetEvent();
        if (eventItem != null) {
            AnalyticsManager.SendDesignEvent(string.Format("Events:{0}:Collected:{1}", eventItem.eventCode, (1).ToString("D2")));
        }

        GameManager.Instance.SaveGame(true);

        UpdateMission();
    }

    /// <summary>
    /// Scrolls to the first unclaimed primary reward, or to row 2 in endless mode. The scroll value
    /// is the row offset divided by the scrollable span, for example row 3 gives 810 /
    /// (ContentLength - VisibleAreaLength).
    /// </summary>
    void ScrollToLatest() {
        var mission = GetMission();
        int progressToStandAt = 0;
        if (!IsPrimaryMissionComplete) {
            // If every reward is claimed, no index is found and the scroll stays at the top (0).
            for (int i = 0; i < mission.RewardsClaimed.Length; i++) {
                if (!mission.RewardsClaimed[i]) {
                    progressToStandAt = i;
                    break;
                }
            }
        } else {
            progressToStandAt = 2;
        }

        var totalLength = rewardsScrollableArea.ContentLength - rewardsScrollableArea.VisibleAreaLength;
        var pos = progressToStandAt * ITEM_GAP;
        rewardsScrollableArea.Value = pos / totalLength;
    }
}
