using DG.Tweening;
using UnityEngine;

/// <summary>
/// UI picture of a custom creature: body, two claws and two legs, set from CustomCreatureData
/// (null hides the parts). Tint and alpha apply to every part together.
/// </summary>
public class CustomCreatureUI : MonoBehaviour
{
    public tk2dBaseSprite bodySprite;
    public tk2dBaseSprite leftClawSprite;
    public tk2dBaseSprite rightClawSprite;
    public tk2dBaseSprite leftLegSprite;
    public tk2dBaseSprite rightLegSprite;

    private float alpha = 1f;

    public void AssembleCustomCreatureUI(CustomCreatureData data)
    {
        bool hasData = data != null;
        foreach (tk2dBaseSprite part in Parts())
        {
            part.gameObject.SetActiveWithCheck(hasData);
        }
        if (!hasData)
        {
            return;
        }
        SetPart(bodySprite, data.bodyPartSettings);
        SetPart(leftClawSprite, data.leftClawPartSettings);
        SetPart(rightClawSprite, data.rightClawPartSettings);
        SetPart(leftLegSprite, data.legsPartSettings);
        SetPart(rightLegSprite, data.legsPartSettings);
    }

    public void SetActive(bool value)
    {
        gameObject.SetActiveWithCheck(value);
    }

    /// <summary>Tints every part; the current alpha is kept.</summary>
    public void SetColorAll(Color color)
    {
        color.a = alpha;
        foreach (tk2dBaseSprite part in Parts())
        {
            part.color = color;
        }
    }

    public void SetAlpha(float value)
    {
        alpha = value;
        foreach (tk2dBaseSprite part in Parts())
        {
            part.SetAlpha(value);
        }
    }

    /// <summary>A tween fading every part to endAlpha, for a caller's sequence.</summary>
    public Tweener GetAlphaTween(float endAlpha, float duration)
    {
        return DOTween.To(() => alpha, SetAlpha, endAlpha, duration).SetTarget(this);
    }

    private static void SetPart(tk2dBaseSprite sprite, CustomCreaturePartSettings settings)
    {
        if (sprite == null || settings == null)
        {
            return;
        }
        // A claw is drawn by its icon in the UI; it has no sprite of its own.
        sprite.SetSprite(settings.sprite ?? settings.uiIconSprite);
    }

    private System.Collections.Generic.IEnumerable<tk2dBaseSprite> Parts()
    {
        tk2dBaseSprite[] parts = { bodySprite, leftClawSprite, rightClawSprite, leftLegSprite, rightLegSprite };
        for (int i = 0; i < parts.Length; i++)
        {
            if (parts[i] != null)
            {
                yield return parts[i];
            }
        }
    }
}
