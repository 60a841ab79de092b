/*
 * Offers the king mount skill early for gems, or free once its cooldown ends.
 * PrepareBeforeShowPopUp resets the buttons, fills the description, price and gem count, copies
 * the remaining cooldown from KingMountManager and turns on per-frame updates. Update then counts
 * that copy down, refreshing the time and price text, and at zero swaps the paid buttons for the
 * free activate button. When confirmButton is assigned, buying takes two taps: the yes button
 * reveals confirmButton, whose click spends the gems. ShowPopUp and HidePopUp add and remove the
 * gem-count listener as a pair.
 */
using System;
using UnityEngine;
using Evmevan;

public class BuyKingMountSkillPopup : OptionPopUp
{
    /// <summary>
    /// Gems charged per minute of cooldown left; RecalculatePrice divides the seconds by 60,
    /// multiplies by this and rounds the product up.
    /// </summary>
    private const float PRICE_PER_MINUTE = 1.6667f;
    public tk2dTextMesh titleText;
    public tk2dBaseSprite iconSprite;
    public tk2dTextMesh descriptionText;
    public tk2dTextMesh timeleftText;
    public tk2dTextMesh costText;
    public tk2dTextMesh extraText;
    public IconText currentGemsText;
    public SpriteButton confirmButton;
    public tk2dTextMesh confirmButtonCostText;
    public SpriteButton activateButton;
    /// <summary>
    /// Local copy of the cooldown in seconds, set on show and lowered by frame time in Update; it
    /// is not reread from KingMountManager while counting.
    /// </summary>
    private double timeRemaining;
    /// <summary>
    /// Gates Update; set when the popup is prepared and cleared once the countdown reaches zero.
    /// </summary>
    private bool isUpdating;
    /// <summary>
    /// Starting value only; UpdateCostText overwrites it each time the popup is prepared and on
    /// every updating frame.
    /// </summary>
    private int price = 100;
    public override bool Init()
    {
        if (base.Init())
        {
            if (confirmButton != null)
            {
                confirmButton.OnClick += ConfirmButtonClickHandler;
            }
            if (activateButton != null)
            {
                activateButton.OnClick += SkillReadyButtonHandler;
            }
            return true;
        }
        return false;
    }
    private void UpdateRemainingTime()
    {
        // TimeWhenSkillReady is used as seconds left, since it is counted down by Time.deltaTime
        // and formatted as seconds.
        timeRemaining = MonoSingleton<KingMountManager>.Instance.TimeWhenSkillReady;
        UpdateTimeLeft();
    }
    private void Update()
    {
        if (isUpdating)
        {
            // Text is refreshed before the zero check, so the frame that ends the countdown shows
            // the zero string from TimeErrorString.
            UpdateTimeLeft();
            UpdateCostText();
            if (timeRemaining <= 0)
            {
                if (confirmButton != null)
                {
                    // Once ready, the paid path is hidden and the free activate button shown; with
                    // no confirmButton assigned, the yes button is left as it is.
                    confirmButton.gameObject.SetActiveWithCheck(false);
                    yesButton.gameObject.SetActiveWithCheck(false);
                }
                if (activateButton != null)
                {
                    activateButton.gameObject.SetActiveWithCheck(true);
                }
                isUpdating = false;
            }
            // The decrement follows the check, so the zero case is handled on the frame after the
            // value drops to or below zero.
            timeRemaining -= Time.deltaTime;
        }
    }
    private void UpdateTimeLeft()
    {
        string str = string.Empty;
        // Without server time sync, dashes are shown instead of the countdown, whatever
        // timeRemaining holds.
        if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            str = TimeErrorString();
        }
        else
        {
            if (timeRemaining > 0)
            {
                str = SecondsToHourMinutesStringCustom(timeRemaining);
            }
            else
            {
                str = TimeErrorString();
            }
        }
        timeleftText.SetText(str);
    }
    /// <summary>
    /// Fills the same localized template as the countdown: dashes in all three fields when time is
    /// not synced, otherwise "0" and "00" for a finished countdown.
    /// </summary>
    string TimeErrorString()
    {
        var string_key = "ui_text_kingmountskill_premium_timeleft";
        string str = string.Empty;
        string ss = string.Empty;
        string mm = string.Empty;
        if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            string error = "--";
            mm = error;
            ss = error;
            str = error;
        }
        else
        {
            str = "0";
            ss = mm = "00";
        }
        return string.Format(Language.Get(string_key, "Game"), str, ss, mm);
    }
    string SecondsToHourMinutesStringCustom(double seconds)
    {
        var string_key = "ui_text_kingmountskill_premium_timeleft";
        // Splits seconds into whole hours, minutes and seconds; for 3725 seconds hh is 1, mm is
        // floor(125 / 60) = 2 and ss is 5, giving "1", "02", "05".
        var hh = Math.Floor(seconds / 3600);
        var mm = Math.Floor((seconds - hh * 3600) / 60);
        var ss = Math.Floor(seconds - hh * 3600 - mm * 60);
        return string.Format(Language.Get(string_key, "Game"), string.Format("{0:0}", hh), string.Format("{0:00}", mm), string.Format("{0:00}", ss));
    }
    private void ConfirmButtonClickHandler()
    {
        // The purchase is ignored entirely while the mount is attacking or when there is no king
        // mount.
        if (!MonoSingleton<KingMountManager>.Instance.IsAttacking && MonoSingleton<KingMountManager>.Instance.HasKingMount)
        {
            // The displayed gem count decides between buying and the not-enough popup; the real
            // Gems check then guards the deduction, and if it fails nothing happens.
            if (PlayerSystem.Instance.DisplayedGems >= price)
            {
                if (PlayerSystem.Instance.Gems >= price)
                {
                    PlayerSystem.Instance.AddGems(-price);
                    PlayerSystem.Instance.AddDisplayedGems(-price);
                    AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Sink, "Pearl", price, "Event", "MountSkill");
                    MonoSingleton<KingMountManager>.Instance.ActivateSkill();
                    HidePopUp();
                }
            }
            else
            {
                MonoSingleton<UIManager>.Instance.ShowNotEnoughGemPopUp(price);
            }
        }
    }
    protected override void YesButtonClickHandler()
    {
        // With confirmButton present, the first tap only swaps the yes button for the confirm
        // button; without one, the yes tap buys directly.
        base.YesButtonClickHandler();
        if (confirmButton != null)
        {
            confirmButton.gameObject.SetActive(true);
            yesButton.gameObject.SetActive(false);
        }
        else
        {
            ConfirmButtonClickHandler();
        }
    }
    private void SkillReadyButtonHandler()
    {
        // Free activation after the cooldown: there is no gem check, and only the attacking guard
        // applies, not HasKingMount.
        if (!MonoSingleton<KingMountManager>.Instance.IsAttacking)
        {
            MonoSingleton<KingMountManager>.Instance.ActivateSkill();
            HidePopUp();
        }
    }
    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        descriptionText.SetText(string.Format(Language.Get("ui_text_kingmountskill_premium_desc", "Game"), NumberUtils.ToGameDisplayString(PlayerCreatureSystem.Instance.AverageDamage, true), MonoSingleton<KingMountManager>.Instance.SkillDuration, NumberUtils.ToGameDisplayString(MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureDamage, true)));
        // Resets to the purchase state on every show (activate hidden, confirm hidden, yes
        // visible) before the countdown restarts.
        activateButton.gameObject.SetActiveWithCheck(false);
        if (confirmButton != null)
        {
            confirmButton.gameObject.SetActive(false);
        }
        yesButton.gameObject.SetActive(true);
        UpdateCostText();
        UpdateCurrentGems();
        UpdateRemainingTime();
        isUpdating = true;
    }
    public override void ShowPopUp(bool isSilent = false)
    {
        base.ShowPopUp(isSilent);
        if (currentGemsText != null)
        {
            PlayerSystem.Instance.OnDisplayedGemsUpdated += UpdateCurrentGems;
        }
    }
    public override void HidePopUp(bool isSilent = false)
    {
        // Always hides non-silently; isSilent is ignored.
        base.HidePopUp(false);
        if (currentGemsText != null)
        {
            // Removes the listener added in ShowPopUp under the same condition, so a hidden popup
            // stops reacting to gem changes.
            PlayerSystem.Instance.OnDisplayedGemsUpdated -= UpdateCurrentGems;
        }
    }
    private void UpdateCurrentGems()
    {
        if (currentGemsText != null)
        {
            currentGemsText.SetText(PlayerSystem.Instance.DisplayedGems.ToString(), false, false);
        }
    }
    private void RecalculatePrice()
    {
        // Prices the remaining cooldown read fresh from KingMountManager rather than the local
        // countdown; 300 seconds gives 300 / 60 * 1.6667 = 8.3335, rounded up to 9 gems.
        price = Mathf.CeilToInt(MonoSingleton<KingMountManager>.Instance.TimeWhenSkillReady / 60f * PRICE_PER_MINUTE);
    }
    private void UpdateCostText()
    {
        RecalculatePrice();
        costText.SetText(price.ToString());
        confirmButtonCostText.SetText(price.ToString());
    }
}
