using UnityEngine;

/// <summary>
/// The butterfly panel of the milestone event pop-up: shows the event progress and an info page.
/// The open button asks first (yes/no); yes opens the info page, whose confirm button closes it.
/// Every sub-page is closed again when the pop-up is prepared or hidden.
/// </summary>
public class EventButterflyPanel : MonoBehaviour
{
    public SpriteButton openButton;
    public GameObject questionObject;
    public SpriteButton yesButton;
    public SpriteButton noButton;
    public GameObject infoObject;
    public SpriteButton confirmButton;
    public tk2dTextMesh progressText;

    private bool isInit;

    public void Init()
    {
        if (isInit)
        {
            return;
        }
        isInit = true;
        if (openButton != null) { openButton.OnClick += ShowQuestion; }
        if (yesButton != null) { yesButton.OnClick += ShowInfo; }
        if (noButton != null) { noButton.OnClick += CloseAll; }
        if (confirmButton != null) { confirmButton.OnClick += CloseAll; }
        CloseAll();
    }

    public void OnPrepareBeforeShow()
    {
        CloseAll();
        UpdateProgressText();
    }

    public void OnShowPopUp()
    {
        UpdateProgressText();
    }

    public void OnHidePopUp()
    {
        CloseAll();
    }

    private void ShowQuestion()
    {
        questionObject.SetActiveWithCheck(true);
        infoObject.SetActiveWithCheck(false);
    }

    private void ShowInfo()
    {
        questionObject.SetActiveWithCheck(false);
        infoObject.SetActiveWithCheck(true);
    }

    private void CloseAll()
    {
        if (questionObject != null) { questionObject.SetActiveWithCheck(false); }
        if (infoObject != null) { infoObject.SetActiveWithCheck(false); }
    }

    private void UpdateProgressText()
    {
        if (progressText == null)
        {
            return;
        }
        MissionManager.Mission mission = MissionManager.Instance.FairyEventMission;
        if (mission != null && mission.IsMissionComplete)
        {
            mission = MissionManager.Instance.FairyEventEndlessMission;
        }
        progressText.SetText(mission != null ? mission.CurrentProgress.ToString() : "0");
    }
}
