using UnityEngine;

/// <summary>
/// One skin cell of the special creature details: shows the skin's thumbnail, a lock while it is
/// not owned, its gem price while it is for sale and a highlight while it is worn. A cell with no
/// skin is blank.
/// </summary>
public class SkinSelectionButton : SpriteButton
{
    public ToggleSprite toggleSprite;
    public tk2dBaseSprite skinSprite;
    public GameObject lockedObject;
    public GameObject priceObject;
    public tk2dTextMesh priceText;
    public GameObject selectedHighlight;

    private CreatureSkinData currentSkinData;

    public CreatureSkinData CurrentSkinData { get { return currentSkinData; } }

    public void AssignSkinData(CreatureSkinData skinData)
    {
        currentSkinData = skinData;
        if (skinSprite != null)
        {
            skinSprite.gameObject.SetActiveWithCheck(skinData != null);
            if (skinData != null)
            {
                skinSprite.SetSprite(skinData.upgradeThumbnail ?? skinData.unlockedSpriteData);
            }
        }
        if (priceText != null)
        {
            priceText.SetText(skinData != null ? skinData.cost.ToString() : string.Empty);
        }
    }

    public void ToggleUnlocked(bool isUnlocked)
    {
        if (lockedObject != null)
        {
            lockedObject.SetActiveWithCheck(!isUnlocked && currentSkinData != null);
        }
        if (toggleSprite != null)
        {
            toggleSprite.IsEnabled = isUnlocked;
        }
    }

    public void TogglePrice(bool isShown)
    {
        if (priceObject != null)
        {
            priceObject.SetActiveWithCheck(isShown);
        }
    }

    public void ToggleSelectedHighlight(bool isSelected)
    {
        if (selectedHighlight != null)
        {
            selectedHighlight.SetActiveWithCheck(isSelected);
        }
    }
}
