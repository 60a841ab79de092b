/*
 * Lets the player pick one of two event factions in two steps. Pressing a team's select button
 * swaps it for that team's confirm button. Confirming stores "Red" for team 1 or "Blue" for team 2
 * through SetEventFaction and closes the popup. Picking one team resets the other team's buttons,
 * so at most one confirm button is visible. Each prepare resets both button pairs and shows a
 * locked overlay when events aren't loaded or the player is below the progress gate.
 */
using UnityEngine;
using DG.Tweening;

public class FactionSelectPopUp : PopUp
{
    public SpriteButton selectButton;
    public SpriteButton confirmButton;
    public SpriteButton selectButton2;
    public SpriteButton confirmButton2;
    public Transform contentTransform;
    public GameObject lockedObject;
    public tk2dTextMesh lockedText;

	public FactionSelectPopUp			() {}
	public override bool Init()
	{
		if(isInit == false &&
			base.Init() == true)
		{
            selectButton.OnClick += OnClickTeam1;
            confirmButton.OnClick += OnClickConfirmTeam1;
            selectButton2.OnClick += OnClickTeam2;
            confirmButton2.OnClick += OnClickConfirmTeam2;
			return true;
		}
		return false;
	}
    public override void ShowPopUpWithEffect(bool isSilent = false)
    {
        if(isInit == false)
		{
			Init();
		}
		
		PrepareBeforeShowPopUp();
		currentState = State.Opened;
		
		if(delayButtonsEnabling == true)
		{
			Invoke("EnableButtons", delayDuration);
		}
		
		thisGameObject.SetActive(true);
        contentTransform.localScale = Vector3.zero;

        contentTransform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack).OnComplete(ExternalOnPopUpShown);

        if ( isSilent == false && MonoSingleton<AudioManager>.isInstanceReady )
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.POPUP_SHOW);
        }
    }
    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        HideConfirmButton(true);
        HideConfirmButton(false);
        // Cancelling stays allowed by default. It is turned off only when events are loaded,
        // lockedObject exists and the player passes the gate, which forces a choice.
        isCancellable = true;
        if (MonoSingleton<EventsManager>.Instance.IsEventLoadedFromServer)
        {
            if (lockedObject != null)
            {
                var eventData = MonoSingleton<EventsManager>.Instance.GetEventByEventCode("TRADEWAR2019");
                // The popup is locked only with no prestige and Progress under 150. For example, 0
                // prestige with 149 is locked, 0 with 150 is open, and 1 with 10 is open.
                if (PlayerSystem.Instance.PrestigeCount < 1 && PlayerSystem.Instance.Progress < 150)
                {

                    lockedObject.SetActiveWithCheck(true);
                    lockedText.SetLanguageFormatText("ui_textformat_unlockbyprogress", "Game", 150);
                }
                else
                {
                    isCancellable = false;
                    lockedObject.SetActiveWithCheck(false);
                }
            }
        }
        else
        {
            // When events failed to load, the overlay shows a server connection error instead of
            // the progress requirement.
            if (lockedObject != null)
            {
                lockedObject.SetActiveWithCheck(true);
                lockedText.SetLanguageText("ui_text_error_serverconnection", "Game");
            }  
        }
    }
    
    private void OnClickTeam1()
    {
        ShowConfirmButton(true);
        HideConfirmButton(false);

    }
    private void OnClickConfirmTeam1()
    {
        SelectFaction("Red");
    }

    private void OnClickTeam2()
    {
        ShowConfirmButton(false);
        HideConfirmButton(true);
    }
    private void OnClickConfirmTeam2()
    {
        SelectFaction("Blue");
    }

    /// <summary>
    /// Swaps the chosen team's select button for its confirm button.
    /// </summary>
    private void ShowConfirmButton(bool isTeam1)
    {
        if (isTeam1)
        {
            selectButton.gameObject.SetActive(false);
            confirmButton.gameObject.SetActive(true);
        }
        else
        {
            selectButton2.gameObject.SetActive(false);
            confirmButton2.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Restores the team's select button and hides its confirm button.
    /// </summary>
    private void HideConfirmButton(bool isTeam1)
    {
        if (isTeam1)
        {
            selectButton.gameObject.SetActive(true);
            confirmButton.gameObject.SetActive(false);
        }
        else
        {
            selectButton2.gameObject.SetActive(true);
            confirmButton2.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The faction is stored before the popup closes.
    /// </summary>
    private void SelectFaction(string faction)
    {
        PlayerSystem.Instance.SetEventFaction(faction);
        CloseButtonClickHandler();
    }
}
