/*
 * Drives one power-up button from per-frame polling: Update calls RefreshState, which reads the
 * power-up's lock, cooldown and active state into the enabled flag, the two indicators, the bar
 * ratio and the timer text. The icon changes only through the power-up's unlock, talent and
 * data-loaded events, which AssignPowerUp subscribes and Unsubscribe or OnDestroy drop. A tap goes
 * through PowerUpManager when the power-up is one of its powerUps, and otherwise activates it
 * directly.
 */
using System;
using UnityEngine;

/// <summary>
/// The on-screen button of one power-up. A tap activates it through PowerUpManager; the button is
/// enabled while the power-up is unlocked and not cooling down. The bar shows the time left of an
/// active instance or the cooldown filling back up, and the text the seconds remaining.
/// </summary>
public class SkillButton : SpriteButton
{
    public tk2dBaseSprite iconSprite;
    public CooldownProgressBar cooldownProgressBar;
    public tk2dTextMesh timerText;
    public GameObject activeIndicator;
    public GameObject lockedIndicator;

    private PowerUp powerUp;
    /// <summary>
    /// Last whole-second value written to timerText; -1 matches no computed value, so the first
    /// refresh always writes the text.
    /// </summary>
    private int shownSeconds = -1;

    protected override void Awake()
    {
        base.Awake();
        OnClick += ClickHandler;
    }

    public void AssignPowerUp(PowerUp newPowerUp)
    {
        // Dropping the old power-up's handlers first stops its events from redrawing this button
        // after the swap.
        Unsubscribe();
        powerUp = newPowerUp;
        if (powerUp != null)
        {
            powerUp.OnUnlocked += RefreshIcon;
            powerUp.OnTalentChanged += RefreshIcon;
            powerUp.OnDataLoaded += RefreshIcon;
        }
        RefreshIcon();
        RefreshState();
    }

    private void Update()
    {
        RefreshState();
    }

    private void OnDestroy()
    {
        Unsubscribe();
    }

    private void Unsubscribe()
    {
        if (powerUp != null)
        {
            powerUp.OnUnlocked -= RefreshIcon;
            powerUp.OnTalentChanged -= RefreshIcon;
            powerUp.OnDataLoaded -= RefreshIcon;
        }
    }

    private void ClickHandler()
    {
        if (powerUp == null || powerUp.IsLocked || powerUp.IsCoolingDown)
        {
            return;
        }

        PowerUpManager manager = MonoSingleton<PowerUpManager>.Instance;
        // The power-up's position in manager.powerUps is cast straight to PowerUpType, so that
        // array's order decides which type is activated.
        int index = manager.powerUps != null ? Array.IndexOf(manager.powerUps, powerUp) : -1;
        if (index >= 0)
        {
            manager.ActivatePowerUp((PowerUpManager.PowerUpType)index);
        }
        else
        {
            // A power-up outside the manager's array is activated here, and the manager is still
            // told about the activation.
            powerUp.Activate();
            manager.PowerActivateAction();
        }
        RefreshState();
    }

    /// <summary>Activates the power-up as a stacked special instance (the all-powers offer).</summary>
    public void StackableActivate()
    {
        if (powerUp != null)
        {
            powerUp.StackableActivate();
            RefreshState();
        }
    }

    public void PrestigeReset()
    {
        // Forgets the shown value so the next refresh rewrites the timer even if the seconds
        // match.
        shownSeconds = -1;
        RefreshIcon();
        RefreshState();
    }

    private void RefreshIcon()
    {
        if (powerUp == null || iconSprite == null)
        {
            return;
        }
        tk2dSpriteData icon = powerUp.SelectedTalentData != null ? powerUp.SelectedTalentData.iconSprite : powerUp.IconSprite;
        if (icon != null)
        {
            iconSprite.SetSprite(icon);
        }
    }

    private void RefreshState()
    {
        if (powerUp == null)
        {
            IsEnabled = false;
            return;
        }

        IsEnabled = !powerUp.IsLocked && !powerUp.IsCoolingDown;

        if (activeIndicator != null)
        {
            activeIndicator.SetActiveWithCheck(powerUp.IsActive);
        }
        if (lockedIndicator != null)
        {
            lockedIndicator.SetActiveWithCheck(powerUp.IsLocked);
        }

        // Neither active nor cooling down: full bar and no time shown.
        float ratio = 1f;
        float seconds = 0f;
        if (powerUp.IsActive)
        {
            ratio = powerUp.DurationRatio;
            seconds = powerUp.DurationRemaining;
        }
        else if (powerUp.IsCoolingDown)
        {
            // The bar shows 1 minus CooldownRatio, so a CooldownRatio of 0.25 draws the bar at
            // 0.75.
            ratio = 1f - powerUp.CooldownRatio;
            seconds = powerUp.CooldownRemaining;
        }

        if (cooldownProgressBar != null)
        {
            cooldownProgressBar.UpdateProgressBar(ratio);
        }

        // Rounding up keeps 0.2 s shown as "0:01" instead of blank. The text is rebuilt only when
        // the whole-second value changes: 75 gives "1:15", and 0 gives an empty string.
        int wholeSeconds = Mathf.CeilToInt(seconds);
        if (timerText != null && wholeSeconds != shownSeconds)
        {
            shownSeconds = wholeSeconds;
            timerText.SetText(wholeSeconds > 0 ? string.Format("{0}:{1:00}", wholeSeconds / 60, wholeSeconds % 60) : string.Empty);
        }
    }
}
