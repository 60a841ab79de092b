using UnityEngine;

/// <summary>
/// An amount with its icon (gold, gems, pearls...): the icon sits just left of the text, and the
/// pair is centred on this object when centerAlign is set, so the pair stays together as the text
/// length changes.
/// </summary>
public class IconText : MonoBehaviour
{
    public tk2dTextMesh text;
    public tk2dBaseSprite icon;
    public float spacing = 10f;
    public float iconWidth = 60f;
    public bool centerAlign = true;

    /// <summary>
    /// Sets the text. isLocalized marks text already in the player's language (e.g. from
    /// Language.Get); the mesh then gets its language's font. callRefresh re-lays icon and text.
    /// </summary>
    public void SetText(string value, bool isLocalized = false, bool callRefresh = true)
    {
        text.SetText(value);
        if (isLocalized)
        {
            tk2dLocalizedFont localizedFont = text.GetComponent<tk2dLocalizedFont>();
            if (localizedFont != null)
            {
                localizedFont.LocalizeAsset();
            }
        }
        if (callRefresh)
        {
            Refresh();
        }
    }

    public void SetTextColor(Color color)
    {
        text.color = color;
        text.Commit();
    }

    /// <summary>Places the icon left of the text; centred, the pair's middle is at x = 0.</summary>
    public void Refresh()
    {
        float textWidth = text.GetEstimatedMeshBoundsForString(text.FormattedText).size.x;
        float totalWidth = iconWidth + spacing + textWidth;
        float left = centerAlign ? -totalWidth / 2f : 0f;
        if (icon != null)
        {
            icon.transform.SetLocalPositionX(left + iconWidth / 2f);
        }
        text.anchor = TextAnchor.MiddleLeft;
        text.transform.SetLocalPositionX(left + iconWidth + spacing);
        text.Commit();
    }
}
