/*
 * A two-step purchase button: a click in Enabled mode switches to AlternateEnabled and plays the
 * click sound, and a second click runs the base click handling, then returns to Enabled. Each mode
 * change is copied to the optional cost background sprite and reported through
 * OnButtonModeChanged. Cost and label setters skip unassigned references.
 */
using UnityEngine;

public class ConfirmBuyButton : ThreeModeSpriteButton
{
    public ThreeModeSprite costBackgroundThreeModeSprite;

    public IconText costIconText;
    public tk2dTextMesh buttonText1, buttonText2;

    public event System.Action<ThreeModeSprite.Mode> OnButtonModeChanged;

    /// <summary>
    /// Clicks in any other mode, such as disabled, do nothing.
    /// </summary>
    protected override void UIItemClickHandler(tk2dUIItem uiItem)
    {
        if (buttonMode == ThreeModeSprite.Mode.Enabled)
        {
            ChangeButtonMode(ThreeModeSprite.Mode.AlternateEnabled);
            PlayClickAudio();
        }
        else if (buttonMode == ThreeModeSprite.Mode.AlternateEnabled)
        {
            // The base handler runs while the mode is still AlternateEnabled; the reset to Enabled
            // follows.
            base.UIItemClickHandler(uiItem);
            ChangeButtonMode(ThreeModeSprite.Mode.Enabled);
        }
    }

    protected override void ChangeButtonMode(ThreeModeSprite.Mode mode)
    {
        // Setting the same mode again does not touch the sprites or raise the event.
        if (buttonMode == mode)
        {
            return;
        }

        base.ChangeButtonMode(mode);
        if (costBackgroundThreeModeSprite != null)
        {
            costBackgroundThreeModeSprite.SpriteMode = mode;
        }

        // Listeners are notified only after the base sprite and the cost background already show
        // the new mode.
        if (OnButtonModeChanged != null)
        {
            OnButtonModeChanged(mode);
        }
    }

    /// <summary>
    /// BigNumber costs are shown through ToGameDisplayString; the int and string overloads below
    /// show the value as is.
    /// </summary>
    public void UpdateCostText(BigNumber cost)
    {
        if (costIconText != null)
        {
            costIconText.SetText(cost.ToGameDisplayString());
        }
    }

    public void UpdateCostText(int cost)
    {
        if (costIconText != null)
        {
            costIconText.SetText(cost.ToString());
        }
    }

    public void UpdateCostText(string cost)
    {
        if (costIconText != null)
        {
            costIconText.SetText(cost);
        }
    }

    public void UpdateButtonText1(string text)
    {
        if (buttonText1 != null)
        {
            buttonText1.SetText(text);
        }
    }

    public void UpdateButtonText2(string text)
    {
        if (buttonText2 != null)
        {
            buttonText2.SetText(text);
        }
    }

    /// <summary>
    /// Unlike the Update methods, these show and hide methods require buttonText1 and buttonText2
    /// to be assigned.
    /// </summary>
    public void HideButtonText1()
    {
        buttonText1.gameObject.SetActive(false);
    }

    public void ShowButtonText1()
    {
        buttonText1.gameObject.SetActive(true);
    }

    public void HideButtonText2()
    {
        buttonText2.gameObject.SetActive(false);
    }

    public void ShowButtonText2()
    {
        buttonText2.gameObject.SetActive(true);
    }
}
