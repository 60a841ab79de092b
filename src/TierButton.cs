/*
 * Shows one co-op tier as a labelled button. It colours the label for the current tier and marks
 * as selected the tier in use, which is the previous tier when usingPrevTier is set.
 */
using UnityEngine;
using Evmevan;

public class TierButton : SpriteButton
{
    public int                  tierNum;
    public GameObject           unselectedGraphic;
    public GameObject           selectedGraphic;
    public tk2dTextMesh         tierText;
    public Color32              currentTierColor;

    private void OnEnable()
    {
        // A non-positive tier hides the button, but the text and graphic are still set below.
        if (this.tierNum <= 0)
            this.gameObject.SetActive(false);

        this.SetTierText();
        this.SetGraphic();
    }

    private void SetTierText()
    {
        this.tierText.SetText(string.Format(Language.Get("ui_popup_coopreptile_textformat_tier", "Game"), this.tierNum));

        if (this.tierNum == CoopManager.Instance.CoopTier)
            this.tierText.color = this.currentTierColor;
        else
            this.tierText.color = Color.white;
    }

    private void SetGraphic()
    {
        this.unselectedGraphic.SetActive(true);
        this.selectedGraphic.SetActive(false);

        // Example: CoopTier 3, usingPrevTier true and prevCoopTier 2 give tier 3 the highlight
        // colour and tier 2 the selected graphic.
        if ((!CoopManager.Instance.usingPrevTier) && CoopManager.Instance.CoopTier == this.tierNum ||
            CoopManager.Instance.usingPrevTier && CoopManager.Instance.prevCoopTier == this.tierNum)
        {
            this.unselectedGraphic.SetActive(false);
            this.selectedGraphic.SetActive(true);
        }
    }
}
