using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A pooled HUD line (icon, text and countdown) for a running boost. Show takes a function giving
/// what is left: seconds (shown as a clock) or, with specialTimer, a count (shown as a number).
/// The line fades out and deactivates once that reaches zero; with no function it stays for
/// defaultDuration seconds.
/// </summary>
public class DisplayTextWithTimer : MonoBehaviour
{
    public tk2dTextMesh displayText;
    public tk2dTextMesh timerText;
    public tk2dBaseSprite iconSprite;
    public float defaultDuration = 3f;
    public float fadeDuration = 0.3f;

    /// <summary>Kept through a prestige (UIManager hides the others).</summary>
    public bool shouldRemainPrestige;

    private Func<float> timerDelegate;
    private bool isSpecialTimer;
    private float shownTime;
    private bool isHiding;

    /// <summary>Clears what a previous use of this pooled object left.</summary>
    public void Init()
    {
        DOTween.Kill(this);
        timerDelegate = null;
        isSpecialTimer = false;
        isHiding = false;
        shouldRemainPrestige = false;
        shownTime = 0f;
        SetAlpha(1f);
    }

    public void UpdateDisplayText(string text)
    {
        displayText.SetText(text);
    }

    public void UpdateIconSprite(tk2dSpriteData sprite)
    {
        if (sprite != null)
        {
            iconSprite.SetSprite(sprite);
        }
    }

    public void UpdateIconSprite(string spriteName)
    {
        if (!string.IsNullOrEmpty(spriteName))
        {
            iconSprite.SetSprite(spriteName);
        }
    }

    public void Show(Func<float> timerDelegate, bool specialTimer = false)
    {
        this.timerDelegate = timerDelegate;
        isSpecialTimer = specialTimer;
        shownTime = 0f;
        isHiding = false;
        gameObject.SetActive(true);
        UpdateTimerText();
    }

    public void Hide()
    {
        if (isHiding)
        {
            return;
        }
        isHiding = true;
        DOTween.To(() => 1f, SetAlpha, 0f, fadeDuration).SetTarget(this).OnComplete(() =>
        {
            isHiding = false;
            gameObject.SetActive(false);
        });
    }

    private void Update()
    {
        if (isHiding)
        {
            return;
        }
        shownTime += Time.deltaTime;
        float remaining = UpdateTimerText();
        if (remaining <= 0f)
        {
            Hide();
        }
    }

    /// <summary>Writes and returns what is left.</summary>
    private float UpdateTimerText()
    {
        float remaining = timerDelegate != null ? timerDelegate() : defaultDuration - shownTime;
        string text;
        if (timerDelegate == null)
        {
            text = string.Empty;
        }
        else if (isSpecialTimer)
        {
            text = Mathf.Max(0, Mathf.CeilToInt(remaining)).ToString();
        }
        else
        {
            text = DateTimeEx.SecondsToHourMinutesString(Math.Max(0f, remaining));
        }
        if (timerText != null)
        {
            timerText.SetText(text);
        }
        return remaining;
    }

    private void SetAlpha(float alpha)
    {
        displayText.SetAlpha(alpha);
        if (timerText != null)
        {
            timerText.SetAlpha(alpha);
        }
        iconSprite.SetAlpha(alpha);
    }
}
