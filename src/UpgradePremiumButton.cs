/*
 * Drives a premium upgrade button priced in pearls, with current and next stat texts, an
 * upgrade-or-unlock label and an optional stats section. Its cost background greys out together
 * with the button.
 */
using UnityEngine;

public class UpgradePremiumButton : ToggleSpriteButton
{
    public override bool IsEnabled
    {
        get { return base.IsEnabled; }
        set
        {
            // Follows the same chain as the base: button state, then toggle sprite, then cost
            // background.
            base.IsEnabled = value;
            if (this.costBackgroundSprite != null)
                this.costBackgroundSprite.IsEnabled = value;
        }
    }

    public ToggleSprite costBackgroundSprite;

    public tk2dTextMesh currentStatText;
    public tk2dTextMesh nextStatText;

    public IconText pearlIconText;
    public tk2dTextMesh upgradeText;
    public tk2dTextMesh unlockText;
    public GameObject statsContainer;

    public int upgradeLevels;

    /// <summary>
    /// The pearl count is shown as a plain integer.
    /// </summary>
    public void UpdatePearlText(int pearl)
    {
        if (this.pearlIconText != null)
			this.pearlIconText.SetText(pearl.ToString());
    }

    public void UpdateCurrentStatText(string text)
    {
        if (this.currentStatText != null)
			Tk2dExtensions.SetText(this.currentStatText, text);
    }

    public void UpdateNextStatText(string text)
    {
        if (this.nextStatText != null)
			Tk2dExtensions.SetText(this.nextStatText, text);
    }

    /// <summary>
    /// Unlike the Update methods, these Show and Hide methods need their targets assigned.
    /// </summary>
    public void ShowUpgradeText()
    {
        this.upgradeText.gameObject.SetActive(true);
        this.unlockText.gameObject.SetActive(false);
    }

    public void ShowUnlockText()
    {
        this.upgradeText.gameObject.SetActive(false);
        this.unlockText.gameObject.SetActive(true);
    }

    public void HideCostText()
    {
        this.pearlIconText.gameObject.SetActive(false);
    }

    public void ShowCostText()
    {
        this.pearlIconText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Calling with no argument shows the section, and a missing statsContainer is skipped.
    /// </summary>
    public void ShowStatsPart(bool show = true)
    {
        if (this.statsContainer != null)
            this.statsContainer.gameObject.SetActive(show);
    }
}
