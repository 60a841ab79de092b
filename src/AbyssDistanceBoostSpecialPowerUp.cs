/*
 * Grants a global abyss-distance multiplier that lasts for a number of charges, not for a timer.
 * Activate starts it only when no charges remain: it sets level to 5, adds the Stat to
 * GlobalStatSystem and shows a display text whose progress reads the live level. Each ReduceLevel
 * call spends one charge, and spending the last one calls Deactivate, which removes the same Stat
 * and zeroes level. Only level is saved and restored.
 */
using System;
using UnityEngine;

public class AbyssDistanceBoostSpecialPowerUp : PowerUp
{
    public int multiplier;
    public Transform effectPosition;

    /// <summary>
    /// Built once in Init from the multiplier field, and both AddStat and RemoveStat are given this
    /// same instance.
    /// </summary>
    Stat abyssDistanceMultiplier;

    protected override bool Init()
    {
        if (base.Init())
        {
            abyssDistanceMultiplier = new Stat(Stat.Type.AbysswyrmDistanceMultiplier, multiplier);
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Empty override, so the base per-frame logic does not run and nothing here counts the boost
    /// down; ReduceLevel does that.
    /// </summary>
    protected override void Update()
    {
    }

    public override void Activate()
    {
        // Ignored while charges remain, so activating again can neither stack a second Stat nor
        // reset the count.
        if (level <= 0)
        {
            currentState = State.Active;
            level = 5;

            ActivateInternal();
            MonoSingleton<UIManager>.Instance.HideMenu();
            MonoSingleton<EffectsManager>.Instance.PlayEffect(
                EffectsManager.Effects.AbyssRushEffect,
                effectPosition.position,
                null,
                null,
                null,
               false, null, ShowDisplayTextTimer);
        }
    }

    protected override void ActivateInternal()
    {
        base.ActivateInternal();

        MonoSingleton<GlobalStatSystem>.Instance.AddStat(abyssDistanceMultiplier);
    }

    public override void Reactivate()
    {
        currentState = State.Active;

        ActivateInternal();
        ShowDisplayTextTimer();
    }

    public override void Deactivate()
    {
        base.Deactivate();

        MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(abyssDistanceMultiplier);
        level = 0;
    }

    /// <summary>
    /// Example: after Activate, five calls take level from 5 through 4, 3, 2 and 1 to 0, and the
    /// fifth call runs Deactivate; later calls do nothing because of the level &gt; 0 guard.
    /// </summary>
    public void ReduceLevel()
    {
        if (level > 0)
        {
            level -= 1;

            if (level == 0)
            {
                Deactivate();
            }
        }
    }

    public override bool CheckIsStillActive()
    {
        return level > 0;
    }

    public override void PrestigeReset()
    {
        if (CheckIsStillActive())
        {
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(abyssDistanceMultiplier);
        }
    }

    private void ShowDisplayTextTimer()
    {
        // Reads level each time it is called, so the display follows ReduceLevel without being
        // refreshed.
        Func<float> levelProgressFunc = () =>
        {
            return level;
        };
        MonoSingleton<UIManager>.Instance.ShowDisplayText(
            MonoSingleton<ShopManager>.Instance.Items[(int)ShopItem.AbyssDistanceBoost].Description,
            MonoSingleton<ShopManager>.Instance.Items[(int)ShopItem.AbyssDistanceBoost].spriteName,
            levelProgressFunc,
            true,
           true);
    }

    public override string GetSaveGameData()
    {
        PowerUpSaveData data = new PowerUpSaveData
        {
            Lvl = level
        };

        return Newtonsoft.Json.JsonConvert.SerializeObject(data);
    }

    public override void LoadSaveGameData(int versionNumber, string dataString)
    {
        try
        {
            PowerUpSaveData data = Newtonsoft.Json.JsonConvert.DeserializeObject<PowerUpSaveData>(dataString);
            // Only the charge count comes back; on bad data the warning is logged and level keeps
            // its current value.
            level = data.Lvl;
        }
        catch (Exception)
        {
            Debug.LogWarningFormat("AbyssDistanceBoostSpecialPowerUp.LoadSaveGameData : Error when loading game data.");
        }
    }
}
