using UnityEngine;

/// <summary>
/// Side button of the butterfly milestone event. Its icon follows the player's faction, its badge
/// counts unclaimed milestone rewards, and EventRequirementFulfilledAlert lights the badge when
/// the player can now join the event but hasn't chosen a faction.
/// </summary>
public class ButterflyEventButton : SpriteButton
{
    public tk2dBaseSprite iconSprite;
    public string defaultIconName = "ui_event_icon_00";
    public string firstFactionIconName = "ui_event_icon_01";
    public string secondFactionIconName = "ui_event_icon_02";

    public AlertIcon alertIcon;
    public tk2dTextMesh alertText;

    public void Init()
    {
        UpdateIcon();
        UpdateAlertText();
    }

    public void UpdateIcon()
    {
        if (iconSprite == null)
        {
            return;
        }
        string iconName = defaultIconName;
        if (PlayerSystem.Instance.IsFirstFaction)
        {
            iconName = firstFactionIconName;
        }
        else if (PlayerSystem.Instance.IsSecondFaction)
        {
            iconName = secondFactionIconName;
        }
        iconSprite.SetSprite(iconName);
    }

    /// <summary>Shows the badge with "!" until the next UpdateAlertText.</summary>
    public void EventRequirementFulfilledAlert()
    {
        SetAlert(true, "!");
    }

    /// <summary>
    /// The badge shows the unclaimed rewards of the current milestone mission (the endless one once
    /// the first is complete); it replaces the requirement alert.
    /// </summary>
    public void UpdateAlertText()
    {
        int rewardsLeft = 0;
        MissionManager.Mission mission = MissionManager.Instance.FairyEventMission;
        if (mission != null && mission.IsMissionComplete)
        {
            mission = MissionManager.Instance.FairyEventEndlessMission;
        }
        if (mission != null)
        {
            rewardsLeft = mission.RewardsLeftCount;
        }
        SetAlert(rewardsLeft > 0, rewardsLeft.ToString());
    }

    private void SetAlert(bool active, string text)
    {
        if (alertIcon != null)
        {
            alertIcon.SetActive(active);
        }
        if (alertText != null)
        {
            alertText.SetText(text);
        }
    }
}
