using UnityEngine;

/// <summary>
/// The game's helpers on 2D Toolkit objects: text setting, localized text, inline colour codes,
/// alpha, sliced sprite sizes and UI layout bounds.
/// </summary>
public static class Tk2dExtensions
{
    public enum CameraFitMode
    {
        StretchHorizontal,
        StretchVertical,
        StretchBoth,
    }

    #region Text
    /// <summary>
    /// Sets the text, growing the mesh's character limit so nothing is cut off. Text in the
    /// player's language (isLocalized) takes that language's font from the mesh's
    /// tk2dLocalizedFont; with commit the mesh is rebuilt at once.
    /// </summary>
    public static void SetText(this tk2dTextMesh textMesh, string text, bool isLocalized = false, bool commit = true)
    {
        if (text == null)
        {
            text = string.Empty;
        }
        if (textMesh.maxChars < text.Length)
        {
            textMesh.maxChars = text.Length;
        }
        tk2dLocalizedFont localizedFont = textMesh.GetComponent<tk2dLocalizedFont>();
        if (isLocalized && localizedFont != null)
        {
            localizedFont.LocalizeAsset();
        }
        textMesh.text = text;
        if (commit)
        {
            textMesh.Commit();
        }
    }

    /// <summary>
    /// Sets the localized text of key from the given sheet (or Language's default sheet).
    /// </summary>
    public static void SetLanguageText(this tk2dTextMesh textMesh, string key, string sheet = null)
    {
        textMesh.SetText(GetLanguageText(key, sheet), true);
    }

    /// <summary>
    /// Fills the localized format of key with args; Color args become inline colour codes, so a
    /// format like "Rank {1}{0}{2}" can wrap a value in a highlight colour and then white.
    /// </summary>
    public static void SetLanguageFormatText(this tk2dTextMesh textMesh, string key, string sheet, params object[] args)
    {
        object[] formatArgs = args == null ? new object[0] : (object[])args.Clone();
        for (int i = 0; i < formatArgs.Length; i++)
        {
            if (formatArgs[i] is Color)
            {
                formatArgs[i] = ((Color)formatArgs[i]).ToTk2dTextColorCode();
            }
        }
        textMesh.SetText(string.Format(GetLanguageText(key, sheet), formatArgs), true);
    }

    private static string GetLanguageText(string key, string sheet)
    {
        return sheet == null ? Evmevan.Language.Get(key) : Evmevan.Language.Get(key, sheet);
    }

    /// <summary>
    /// The inline style code that switches text after it to this colour: "^C" then RRGGBBAA,
    /// e.g. "^CFFFFFFFF" for white.
    /// </summary>
    public static string ToTk2dTextColorCode(this Color color)
    {
        return "^C" + color.ToRGBAHex();
    }
    #endregion

    #region Alpha
    public static void SetAlpha(this tk2dBaseSprite sprite, float alpha)
    {
        Color color = sprite.color;
        color.a = alpha;
        sprite.color = color;
    }

    public static void SetAlpha(this tk2dTextMesh textMesh, float alpha)
    {
        Color color = textMesh.color;
        color.a = alpha;
        textMesh.color = color;
    }
    #endregion

    #region Sliced sprite
    public static void SetDimensionX(this tk2dSlicedSprite sprite, float x)
    {
        sprite.dimensions = new Vector2(x, sprite.dimensions.y);
    }

    public static void SetDimensionY(this tk2dSlicedSprite sprite, float y)
    {
        sprite.dimensions = new Vector2(sprite.dimensions.x, y);
    }
    #endregion

    #region Layout bounds
    public static float GetBoundsLeft(this tk2dUILayout layout)
    {
        return layout.GetMinBounds().x;
    }

    public static float GetBoundsRight(this tk2dUILayout layout)
    {
        return layout.GetMaxBounds().x;
    }

    public static float GetBoundsTop(this tk2dUILayout layout)
    {
        return layout.GetMaxBounds().y;
    }

    public static float GetBoundsBottom(this tk2dUILayout layout)
    {
        return layout.GetMinBounds().y;
    }

    public static float GetBoundsWidth(this tk2dUILayout layout)
    {
        return layout.GetMaxBounds().x - layout.GetMinBounds().x;
    }

    public static float GetBoundsHeight(this tk2dUILayout layout)
    {
        return layout.GetMaxBounds().y - layout.GetMinBounds().y;
    }

    /// <summary>
    /// Moves the left edge to x, keeping the right edge.
    /// </summary>
    public static void SetBoundsLeft(this tk2dUILayout layout, float x)
    {
        layout.Reshape(ToLocal(layout, new Vector3(x - layout.GetBoundsLeft(), 0f, 0f)), Vector3.zero, true);
    }

    /// <summary>
    /// Moves the right edge to x, keeping the left edge.
    /// </summary>
    public static void SetBoundsRight(this tk2dUILayout layout, float x)
    {
        layout.Reshape(Vector3.zero, ToLocal(layout, new Vector3(x - layout.GetBoundsRight(), 0f, 0f)), true);
    }

    /// <summary>
    /// Moves the bottom edge to y, keeping the top edge.
    /// </summary>
    public static void SetBoundsBottom(this tk2dUILayout layout, float y)
    {
        layout.Reshape(ToLocal(layout, new Vector3(0f, y - layout.GetBoundsBottom(), 0f)), Vector3.zero, true);
    }

    /// <summary>
    /// Keeps the top edge and puts the bottom height below it; a negative height puts the bottom
    /// above the top, which pulls the items after it in a container upward.
    /// </summary>
    public static void SetBoundsHeight(this tk2dUILayout layout, float height)
    {
        layout.SetBoundsBottom(layout.GetBoundsTop() - height);
    }

    /// <summary>
    /// Stretches the layout to the camera's view on the chosen axes.
    /// </summary>
    public static void FitToCamera(this tk2dUILayout layout, Camera camera, CameraFitMode fitMode = CameraFitMode.StretchBoth)
    {
        Rect view = camera.GetViewportRect2D();
        Vector3 min = layout.GetMinBounds();
        Vector3 max = layout.GetMaxBounds();
        Vector3 dMin = Vector3.zero;
        Vector3 dMax = Vector3.zero;

        if (fitMode == CameraFitMode.StretchHorizontal || fitMode == CameraFitMode.StretchBoth)
        {
            dMin.x = view.xMin - min.x;
            dMax.x = view.xMax - max.x;
        }
        if (fitMode == CameraFitMode.StretchVertical || fitMode == CameraFitMode.StretchBoth)
        {
            dMin.y = view.yMin - min.y;
            dMax.y = view.yMax - max.y;
        }

        if (dMin != Vector3.zero || dMax != Vector3.zero)
        {
            layout.Reshape(ToLocal(layout, dMin), ToLocal(layout, dMax), true);
        }
    }

    // Bounds are read in world space while Reshape moves edges in the layout's local units.
    private static Vector3 ToLocal(tk2dUILayout layout, Vector3 worldDelta)
    {
        return layout.transform.InverseTransformVector(worldDelta);
    }
    #endregion

    #region Sprite data
    /// <summary>
    /// Shows the sprite the data names (from its collection, or the sprite's own when it has
    /// none). Null data or data without a name leaves the sprite as it is and returns false.
    /// </summary>
    public static bool SetSprite(this tk2dBaseSprite sprite, tk2dSpriteData spriteData)
    {
        if (spriteData == null || string.IsNullOrEmpty(spriteData.SpriteName))
        {
            Debug.LogWarning("SetSprite - no sprite data for " + sprite.name);
            return false;
        }
        return sprite.SetSprite(spriteData.Collection, spriteData.SpriteName);
    }

    /// <summary>
    /// The collection and name of the sprite shown now, e.g. to hand it to another sprite.
    /// </summary>
    public static tk2dSpriteData GetCurrentSpriteData(this tk2dBaseSprite sprite)
    {
        return new tk2dSpriteData(sprite.Collection, sprite.CurrentSpriteName);
    }
    #endregion

    #region Animation
    /// <summary>
    /// Plays the clip the data names, from its library or else the animator's own. Null data or
    /// data without a clip name leaves the animator as it is.
    /// </summary>
    public static void Play(this tk2dSpriteAnimator animator, tk2dSpriteAnimationClipData clipData)
    {
        if (clipData == null || string.IsNullOrEmpty(clipData.ClipName))
        {
            Debug.LogWarning("Play - no clip data for " + animator.name);
            return;
        }
        tk2dSpriteAnimation library = clipData.Library != null ? clipData.Library : animator.Library;
        animator.Play(library.GetOrAddClip(clipData.ClipName));
    }
    #endregion

    #region Scrolling
    /// <summary>
    /// Scrolls so the item (a transform inside the area's content) sits at the start of the
    /// visible area, or as near as the content allows. The content starts at its container's
    /// origin and runs down (vertical areas) or right (horizontal ones).
    /// </summary>
    public static void ScrollTo(this tk2dUIScrollableArea area, Transform item)
    {
        if (area.contentContainer == null || item == null)
        {
            return;
        }
        float scrollLength = area.ContentLength - area.VisibleAreaLength;
        if (scrollLength <= 0f)
        {
            area.Value = 0f;
            return;
        }
        // In the content's own space the item's place doesn't change as the content scrolls.
        Vector3 local = area.contentContainer.transform.InverseTransformPoint(item.position);
        float offset = area.scrollAxes == tk2dUIScrollableArea.Axes.YAxis ? -local.y : local.x;
        area.Value = Mathf.Clamp01(offset / scrollLength);
    }
    #endregion
}
