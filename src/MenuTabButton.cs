using UnityEngine;

/// <summary>
/// A tab of a tabbed menu. The open tab is disabled (so it can't be clicked again) and drawn
/// selected: its sprite swaps to selectedSprite and its label to selectedColor.
/// </summary>
public class MenuTabButton : SpriteButton
{
    public tk2dBaseSprite tabSprite;
    public tk2dSpriteData selectedSprite;
    public tk2dSpriteData unselectedSprite;
    public tk2dTextMesh label;
    public Color selectedColor = Color.white;
    public Color unselectedColor = Color.gray;

    public override bool IsEnabled
    {
        get { return base.IsEnabled; }
        set
        {
            base.IsEnabled = value;
            UpdateGraphic();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        UpdateGraphic();
    }

    private void UpdateGraphic()
    {
        if (tabSprite != null)
        {
            tk2dSpriteData sprite = isEnabled ? unselectedSprite : selectedSprite;
            if (sprite != null)
            {
                tabSprite.SetSprite(sprite);
            }
        }
        if (label != null)
        {
            label.color = isEnabled ? unselectedColor : selectedColor;
            label.Commit();
        }
    }
}
