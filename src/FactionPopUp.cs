/*
 * Shows the running faction event: both scores and player counts, which side leads, the player's
 * faction, the time left on the event with code "TRADEWAR2019", and a badge counting mission
 * rewards left. PrepareBeforeShowPopUp works out the remaining seconds from the event end date and
 * the server UTC time. Update then counts that value down each frame while isUpdating is set. The
 * milestone button opens the MILESTONEEVENT popup.
 */
using UnityEngine;
using DG.Tweening;

public class FactionPopUp : PopUp
{
	public tk2dTextMesh score1;
    public tk2dTextMesh score2;
    public IconText playerCount1;
    public IconText playerCount2;
    public GameObject[] factionBG;
    public GameObject[] faction2BG;
    public GameObject[] playerIcons;
    public SpriteButton milestoneButton;
    public tk2dTextMesh timeLeftText;
    public Transform contentTransform;
    public AlertIcon alertIcon;
    public tk2dTextMesh alertText;
    public Color32 goldColour;

    /// <summary>
    /// Seconds until the event ends. PrepareBeforeShowPopUp sets it and Update decreases it by the
    /// frame time.
    /// </summary>
    private double timeRemaining;
    /// <summary>
    /// Starts true, is cleared by Update once the countdown reaches zero, and is set again on each
    /// prepare.
    /// </summary>
    private bool isUpdating = true;

    public FactionPopUp			() {}
	public override bool Init()
	{
		if(isInit == false &&
			base.Init() == true)
		{
            MonoSingleton<EventsManager>.Instance.UpdateFactions(EventsManager.ServerResult.SUCCESS);
            milestoneButton.OnClick += ()=>
                                        {
                                            MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.MILESTONEEVENT, false, true);

                                        };
            UpdateAlertText();
            return true;
		}
		return false;
	}
    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        // If no event has this code, timeRemaining keeps its previous value, which is 0 before any
        // event is found.
        var eventData = MonoSingleton<EventsManager>.Instance.GetEventByEventCode("TRADEWAR2019");
        if(eventData != null)
        {
            // For example, an end of 18:00 with a server time of 17:30 gives 1800 seconds. An
            // event that has already ended gives a negative value.
            timeRemaining = eventData.endDate.Subtract(MonoSingleton<TimeManager>.Instance.ServerUtcTime).TotalSeconds;
        }	
        score1.SetText(MonoSingleton<EventsManager>.Instance.FactionScore1.ToString());
        playerCount1.SetText(MonoSingleton<EventsManager>.Instance.FactionPlayerCount1.ToString());
        score2.SetText(MonoSingleton<EventsManager>.Instance.FactionScore2.ToString());
        playerCount2.SetText(MonoSingleton<EventsManager>.Instance.FactionPlayerCount2.ToString());

        // A tie colours both scores gold and shows both [0] backgrounds.
        if (MonoSingleton<EventsManager>.Instance.FactionScore1 > MonoSingleton<EventsManager>.Instance.FactionScore2)
        {
            score1.color = goldColour;
            score2.color = Color.white;
            factionBG[0].SetActive(true);
            factionBG[1].SetActive(false);
            faction2BG[0].SetActive(false);
            faction2BG[1].SetActive(true);
        }
        else if (MonoSingleton<EventsManager>.Instance.FactionScore1 < MonoSingleton<EventsManager>.Instance.FactionScore2)
        {
            score2.color = goldColour;
            score1.color = Color.white;
            faction2BG[0].SetActive(true);
            faction2BG[1].SetActive(false);
            factionBG[0].SetActive(false);
            factionBG[1].SetActive(true);
        }
        else
        {
            score1.color = goldColour;
            score2.color = goldColour;
            factionBG[0].SetActive(true);
            factionBG[1].SetActive(false);
            faction2BG[0].SetActive(true);
            faction2BG[1].SetActive(false);
        }
        // Both icons are hidden first so that exactly one ends up shown.
        playerIcons[0].SetActive(false);
        playerIcons[1].SetActive(false);
        if (PlayerSystem.Instance.IsFirstFaction)
        {
            playerIcons[0].SetActive(true);
        }
        else
        {
            playerIcons[1].SetActive(true);
        }
        UpdateTimeLeft();
        UpdateAlertText();
        isUpdating = true;
    }
    public override void ShowPopUpWithEffect(bool isSilent = false)
    {
        if (isInit == false)
        {
            Init();
        }

        PrepareBeforeShowPopUp();
        currentState = State.Opened;

        if (delayButtonsEnabling)
        {
            Invoke("EnableButtons", delayDuration);
        }

        thisGameObject.SetActive(true);
        contentTransform.localScale = Vector3.zero;

        contentTransform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack).OnComplete(ExternalOnPopUpShown);

        if (isSilent == false && MonoSingleton<AudioManager>.isInstanceReady)
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.POPUP_SHOW);
        }
    }

    /// <summary>
    /// The text is refreshed before the check and the decrement. For example, at 0.01 seconds left
    /// the frame shows the remaining time and drops below zero. The next frame shows "0:00:00",
    /// then stops updating.
    /// </summary>
    private void Update()
    {        
        if(isUpdating)
        {
            UpdateTimeLeft();
            if(timeRemaining <= 0)
            {
                isUpdating = false;
            }
            timeRemaining -= Time.deltaTime;
            
        }
    }
    public void UpdateAlertText()
    {
        
        var mission = GetMission();
        int rewardLeft = mission.RewardsLeftCount;
        // The count text is set even when it is zero. Only the icon's visibility depends on it.
        if (rewardLeft > 0)
        {
            ToggleAlertIcon(true);
            alertText.SetText(rewardLeft.ToString());
        }
        else
        {   
            ToggleAlertIcon(false);
            alertText.SetText(rewardLeft.ToString());


        }
    }
    private void ToggleAlertIcon(bool isActive)
    {
        alertIcon.gameObject.SetActiveWithCheck(isActive);
    }
    /// <summary>
    /// The format "{0} {2}{1}{3}" gives: label, a space, the highlight colour code, the time, then
    /// the white colour code. Only the time is coloured.
    /// </summary>
    protected virtual void UpdateTimeLeft()
    {
        string timeLeft = string.Empty;

        // Until server time is synced, a placeholder is shown whatever timeRemaining holds.
        if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            timeLeft = "--:--:--";
        }
        else if (timeRemaining > 0)
        {
            timeLeft =  DateTimeEx.SecondsToHourMinutesString(timeRemaining);
        }
        else
        {
            timeLeft = "0:00:00";
        }

        timeLeftText.SetText(
                string.Format("{0} {2}{1}{3}",
                    Evmevan.Language.Get("ui_text_timeleft", "Game"),
                    timeLeft,
                    MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(),
                    Color.white.ToTk2dTextColorCode()
                ));
    }
    /// <summary>
    /// Returns FairyEventMission until it is complete, then FairyEventEndlessMission.
    /// </summary>
    private MissionManager.Mission GetMission()
    {
        if (!MonoSingleton<MissionManager>.Instance.FairyEventMission.IsMissionComplete)
        {
            return MonoSingleton<MissionManager>.Instance.FairyEventMission;
        }
        else
        {
            return MonoSingleton<MissionManager>.Instance.FairyEventEndlessMission;
        }
    }
}
