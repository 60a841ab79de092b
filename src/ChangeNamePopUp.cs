/*
 * Lets the player rename themselves through a Unity UI input field drawn over the popup. The
 * change button is enabled only for non-blank text, and a profanity check gates submission. The
 * content slides in from above on show, and slides out again before the base hide runs.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class ChangeNamePopUp : PopUp
{
    public Transform contentTransform;
    public UnityEngine.UI.InputField playerNameInputField;
    public Canvas playerNameCanvas;
    public SpriteButton changeNameButton;
    public GameObject messageTextObj;
    public override bool Init()
    {
        if (base.Init())
        {
            playerNameCanvas.worldCamera = MonoSingleton<UIManager>.Instance.uiCamera;
            changeNameButton.OnClick += ChangeNameButtonClickHandler;
            // The listener ignores the passed string and rereads the field's text.
            playerNameInputField.onValueChanged.AddListener((string str)=> PlayerNameInputFieldValueChanged());
            return true;
        }
        return false;
    }
    private void ChangeNameButtonClickHandler()
    {
        
        if (playerNameInputField.text.Trim().Length > 0 )
        {
            // Profanity is checked on the untrimmed text, while the saved name is trimmed.
            if (MonoSingleton<ProfanityChecker>.Instance.CheckProfanity(playerNameInputField.text) == true)
            {
                messageTextObj.SetActiveWithCheck(true);
            }
            else
            {
                messageTextObj.SetActiveWithCheck(false);
                // The button is disabled before hiding, so taps during the half-second slide-out
                // cannot submit again.
                changeNameButton.IsEnabled = false;
                PlayerSystem.Instance.ChangeName(playerNameInputField.text.Trim());
                HidePopUp();
            }
        }
    }
    private void PlayerNameInputFieldValueChanged()
    {

        if (playerNameInputField.text.Trim().Length > 0 )
        {
            changeNameButton.IsEnabled = true;
        }
        else
        {
            changeNameButton.IsEnabled = false;
        }
    }
    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        playerNameInputField.text = PlayerSystem.Instance.Name;
        // The button is disabled after the field is filled, so the current name cannot be
        // resubmitted until the player edits it.
        changeNameButton.IsEnabled = false;
        messageTextObj.SetActiveWithCheck(false);
    }
    public override void ShowPopUp(bool isSilent = false)
    {
        base.ShowPopUp(isSilent);
        contentTransform.SetPositionY(1400f);
        // Slides the content in from y 1400 over half a second and focuses the field when it
        // lands.
        contentTransform.DOMoveY(0f, 0.5f).SetEase(Ease.OutBack).OnComplete(() => playerNameInputField.Select()); ;
    }
    public override void HidePopUp(bool isSilent = false)
    {
        // The base hide runs only when the slide-out finishes; isSilent is ignored.
        contentTransform.DOMoveY(1400f, 0.5f).SetEase(Ease.InBack).OnComplete(() => base.HidePopUp(false));
    }
    
}
