/*
 * Shows the daily dungeon's seven-day reward track and whether today's battle can be fought.
 * Opening the pop-up clears the manager's alert flag and fills each day item with the reward of
 * day i+1. Each item is marked against CurrentDay, and the status is then refreshed. Update
 * refreshes the status text, the countdown and the fight button every frame, so they stay current
 * while the pop-up is open. A fight click hides the pop-up if EnterDailyDungeon succeeds. Every
 * hide resumes the counting of UIManager's event buttons.
 */
using System;
using UnityEngine;

/// <summary>
/// The daily dungeon pop-up: the seven days of the reward cycle (done, the next one, to come) with
/// their rewards, the state of today's battle with the time until the next one, and the fight
/// button that enters the battle (DailyDungeonGameManager.EnterDailyDungeon).
/// </summary>
public class DailyDungeonPopUp : PopUp
{
    public SpriteButton fightButton;
    public tk2dTextMesh statusText;
    public tk2dTextMesh timeText;
    public DailyDungeonPopUpDayItem[] dayItems;
    public tk2dSpriteData gemRewardSpriteData;
    public tk2dSpriteData crystalRewardSpriteData;

    public override bool Init()
    {
        if (base.Init())
        {
            // The handler is subscribed once, and only when the base initialisation succeeds.
            fightButton.OnClick += FightButtonClickHandler;
            return true;
        }
        return false;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        DailyDungeonManager dungeon = MonoSingleton<DailyDungeonManager>.Instance;
        dungeon.showAlert = false;

        // CurrentDay is compared with the zero-based index. For example, with CurrentDay 2, items
        // 0 and 1 are Completed, item 2 (day 3) is Current and items 3 onward are Incomplete.
        int currentDay = dungeon.CurrentDay;
        for (int i = 0; i < dayItems.Length; i++)
        {
            DailyDungeonManager.Reward reward = dungeon.GetReward(i + 1);
            dayItems[i].UpdateDayText(i + 1);
            // Any reward type other than Gem gets the crystal sprite.
            dayItems[i].UpdateRewardSprite(reward.type == DailyDungeonManager.RewardType.Gem ? gemRewardSpriteData : crystalRewardSpriteData);
            dayItems[i].UpdateRewardAmountText(string.Format("x{0}", reward.amount));
            dayItems[i].SetActive(i < currentDay ? DailyDungeonPopUpDayItem.Mode.Completed
                : i == currentDay ? DailyDungeonPopUpDayItem.Mode.Current : DailyDungeonPopUpDayItem.Mode.Incomplete);
        }
        UpdateStatus();
    }

    public override void HidePopUp(bool isSilent = false)
    {
        base.HidePopUp(isSilent);
        // This runs on every hide, whether the pop-up is closed or hidden after entering the
        // battle.
        MonoSingleton<UIManager>.Instance.ResumeCountingEventButtons();
    }

    private void Update()
    {
        UpdateStatus();
    }

    /// <summary>
    /// Locked, open, beaten today (until the next local day) or waiting for the retry after a lost
    /// battle.
    /// </summary>
    private void UpdateStatus()
    {
        DailyDungeonManager dungeon = MonoSingleton<DailyDungeonManager>.Instance;
        TimeManager time = MonoSingleton<TimeManager>.Instance;
        double? secondsLeft = null;
        string key;

        // The checks run in this order, so an available dungeon shows its text even without server
        // time sync. Only the two countdown branches below need ServerUtcTime.
        if (!dungeon.IsUnlocked)
        {
            key = "ui_popup_dailydungeon_text_locked";
        }
        else if (dungeon.IsAvailable)
        {
            key = "ui_popup_dailydungeon_text_available";
        }
        else if (!time.IsServerTimeSync)
        {
            key = "ui_popup_dailydungeon_text_notavailable";
        }
        else if (dungeon.IsBossDefeated)
        {
            key = "ui_popup_dailydungeon_text_comebacktomorrow";
            // The server's UTC time is moved to local wall time using the device's current offset.
            // The countdown then runs to the next local midnight; for example, local 22:30:00
            // leaves 5400 seconds, shown as "1:30:00".
            TimeSpan utcOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            DateTime localNow = time.ServerUtcTime.Add(utcOffset);
            secondsLeft = (localNow.Date.AddDays(1) - localNow).TotalSeconds;
        }
        else
        {
            key = "ui_popup_dailydungeon_text_retry";
            // This is the last fight plus the cooldown, minus now. It is negative once the
            // cooldown has passed, and the clamp below then shows "0:00:00".
            secondsLeft = (dungeon.LastFightDate.AddSeconds(DailyDungeonManager.BATTLE_COOLDOWN) - time.ServerUtcTime).TotalSeconds;
        }

        statusText.SetLanguageText(key, "Game");
        timeText.SetText(secondsLeft.HasValue ? DateTimeEx.SecondsToHourMinutesString(Math.Max(0.0, secondsLeft.Value)) : string.Empty);
        // The button state is worked out separately from the chosen text. It also stays disabled
        // while already inside the daily dungeon.
        fightButton.IsEnabled = dungeon.IsUnlocked && dungeon.IsAvailable && !MonoSingleton<DailyDungeonGameManager>.Instance.IsInDailyDungeon;
    }

    private void FightButtonClickHandler()
    {
        if (MonoSingleton<DailyDungeonGameManager>.Instance.EnterDailyDungeon())
        {
            HidePopUp();
        }
        else
        {
            // A failed entry refreshes the status at once, so the text and button match the
            // manager's state.
            UpdateStatus();
        }
    }
}
