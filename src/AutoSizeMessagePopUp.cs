using UnityEngine;

/// <summary>
/// Message pop-up whose background grows with its message: the height is the message's laid-out
/// height plus padding, never below minHeight. An empty button text keeps the button's own label.
/// </summary>
public class AutoSizeMessagePopUp : PopUp
{
    public tk2dTextMesh titleText;
    public tk2dTextMesh messageText;
    public tk2dTextMesh buttonText;
    public tk2dSlicedSprite background;

    public float minHeight = 400f;
    public float padding = 300f;

    public void SetMessage(string title, string message, string buttonLabel)
    {
        titleText.SetText(title);
        messageText.SetText(message);
        if (buttonText != null && !string.IsNullOrEmpty(buttonLabel))
        {
            buttonText.SetText(buttonLabel);
        }
        Resize();
    }

    private void Resize()
    {
        if (background == null)
        {
            return;
        }
        float messageHeight = messageText.GetEstimatedMeshBoundsForString(messageText.FormattedText).size.y;
        background.SetDimensionY(Mathf.Max(minHeight, messageHeight + padding));
    }
}
