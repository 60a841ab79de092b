using UnityEngine;

/// <summary>
/// Pop-up telling the player that a feature opens later; the caller picks the message by its
/// localization id after showing it.
/// </summary>
public class UnlockAtPopup : PopUp
{
    public tk2dTextMesh messageText;

    public void SetMessageTextId(string textId)
    {
        if (messageText != null)
        {
            messageText.SetLanguageText(textId, "Game");
        }
    }
}
