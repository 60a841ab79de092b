using System;
using UnityEngine;

/// <summary>
/// The share pop-up: a preview camera renders the picture of the player's stats to share, the
/// share button sends the player to the share page, and cancelling (or the back key) closes the
/// preview. GameManager holds it as facebookShareObject.
/// </summary>
public class FBSharePopUp : PopUp
{
    /// <summary>Renders the preview of the shared picture; active only while the pop-up is open.</summary>
    public Camera previewCamera;
    public SpriteButton shareButton;
    public tk2dTextMesh progressText;
    public tk2dTextMesh prestigeCountText;

    /// <summary>The share page opened by the share button; {0} is replaced by the escaped shareLink.</summary>
    public string shareUrlFormat = "https://www.facebook.com/sharer/sharer.php?u={0}";
    public string shareLink = "http://evmevan.com/";

    public override bool Init()
    {
        if (base.Init())
        {
            if (shareButton != null)
            {
                shareButton.OnClick += ShareButtonClickHandler;
            }
            return true;
        }
        return false;
    }

    /// <summary>Fills the stats and opens the preview.</summary>
    public void ShowSharePreview()
    {
        ShowPopUp();
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        if (progressText != null)
        {
            progressText.SetText(((int)PlayerSystem.Instance.Progress).ToString());
        }
        if (prestigeCountText != null)
        {
            prestigeCountText.SetText(PlayerSystem.Instance.PrestigeCount.ToString());
        }
        SetPreviewActive(true);
    }

    public override void HidePopUp(bool isSilent = false)
    {
        SetPreviewActive(false);
        base.HidePopUp(isSilent);
    }

    public override void CancelPopUp()
    {
        base.CancelPopUp();
        SetPreviewActive(false);
    }

    private void ShareButtonClickHandler()
    {
        Application.OpenURL(string.Format(shareUrlFormat, Uri.EscapeDataString(shareLink)));
        AnalyticsManager.SendDesignEvent("Share:Stats");
        HidePopUp();
    }

    private void SetPreviewActive(bool value)
    {
        if (previewCamera != null)
        {
            previewCamera.gameObject.SetActive(value);
        }
    }
}
