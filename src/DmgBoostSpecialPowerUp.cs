/*
 * Raises the damage of all player creatures by adding a Stat to GlobalStatSystem for a timed
 * duration. Activate hides the menu and plays a start bolt effect, passing ShowDisplayTextTimer
 * and a follow-up effect to it as callbacks. ActivateInternal adds the Stat, and Deactivate
 * removes the same instance and zeroes the duration counters. Only the activation time is saved,
 * and on load and on each server time sync CheckDuration rebuilds the elapsed time from the wall
 * clock.
 */
using System;
using UnityEngine;

public class DmgBoostSpecialPowerUp : PowerUp
{
    public int multiplier;
    public Transform effectPosition;

    /// <summary>
    /// Created once in Init and passed to both AddStat and RemoveStat, so the same instance is
    /// added and removed.
    /// </summary>
    Stat dmgMultiplier;

    protected override bool Init()
    {
        if (base.Init())
        {
            dmgMultiplier = new Stat(Stat.Type.AllPlayerCreatureDamageMultiplier, multiplier);
            return true;
        }
        else
            return false;
    }

    public override void Activate()
    {
        base.Activate();
        MonoSingleton<UIManager>.Instance.HideMenu();
        MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.DamageBoostStartBolt, 
            effectPosition.position, 
            null, 
            null,
            null,
           false, ShowDisplayTextTimer, () => 
            {
                MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.DamageBoostStart, effectPosition.position);
            });
    }

    protected override void ActivateInternal()
    {
        base.ActivateInternal();

        MonoSingleton<GlobalStatSystem>.Instance.AddStat(dmgMultiplier);

    }

    public override void Reactivate()
    {
        base.Reactivate();

        // Shown here directly because Reactivate does not go through the effect callbacks that
        // Activate uses.
        ShowDisplayTextTimer();
    }

    public override void Deactivate()
    {
        base.Deactivate();

        MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(dmgMultiplier);
        currentInstanceDuration = activeDuration = 0;
    }

    public override void PrestigeReset()
    {
        // Adds the multiplier only while the power-up still counts as active.
        if (CheckIsStillActive())
        {
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(dmgMultiplier);
        }
    }

    private void ShowDisplayTextTimer()
    {
        // Evaluated each time it is called, so the UI reads the live DurationRemaining.
        System.Func<float> funcDurationRemaining = () =>
        {
            return DurationRemaining;
        };

        MonoSingleton<UIManager>.Instance.ShowDisplayText(
            MonoSingleton<ShopManager>.Instance.Items[(int)ShopItem.AllCreatureBuff].Description,
            MonoSingleton<ShopManager>.Instance.Items[(int)ShopItem.AllCreatureBuff].spriteName,
            funcDurationRemaining,
            true,
            false);
    }

    public override string GetSaveGameData()
    {
        PowerUpSaveData data = new PowerUpSaveData
        {
            LastActivate = lastActivatedDateTime
        };

        return Newtonsoft.Json.JsonConvert.SerializeObject(data);
    }

    public override void LoadSaveGameData(int versionNumber, string dataString)
    {
        try
        {
            PowerUpSaveData data = Newtonsoft.Json.JsonConvert.DeserializeObject<PowerUpSaveData>(dataString);

            lastActivatedDateTime = data.LastActivate;

            RecalculateActualDurationAndCooldown();

            // Copied after the recalculation, so both current-instance values match the new
            // totals.
            currentInstanceCooldown = actualCooldown;
            currentInstanceDuration = actualDuration;
            CheckDuration();
            MonoSingleton<TimeManager>.Instance.OnServerTimeSynced -= ServerTimeSyncedHandler;
            MonoSingleton<TimeManager>.Instance.OnServerTimeSynced += ServerTimeSyncedHandler;
        }
        catch (Exception)
        {
            Debug.LogWarningFormat("DmgBoostSpecialPowerUp.LoadSaveGameData : Error when loading game data.");
        }
    }

    protected override void ServerTimeSyncedHandler()
    {
        CheckDuration();
    }

    /// <summary>
    /// Update the elapsed active duration from the last activation time.
    /// </summary>
    private void CheckDuration()
    {
        float secondsHasPassed;
        // Uses server time once synced and device UTC otherwise; the elapsed seconds are clamped
        // at 0 when the activation time lies in the future.
        if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            secondsHasPassed = System.Math.Max(System.Convert.ToSingle(
                MonoSingleton<TimeManager>.Instance.ServerUtcTime.Subtract(lastActivatedDateTime).TotalSeconds
            ), 0.0f);
        }
        else
        {
            secondsHasPassed = System.Math.Max(System.Convert.ToSingle(
                System.DateTime.UtcNow.Subtract(lastActivatedDateTime).TotalSeconds
            ), 0.0f);
        }

        // Unlike the summoning power-up, nothing ends here. The elapsed value is only stored in
        // activeDuration and in a backdated previousActivatedTime: for example, 50 s elapsed at
        // realtimeSinceStartup 20 gives -30.
        activeDuration = secondsHasPassed;
        previousActivatedTime = Time.realtimeSinceStartup - secondsHasPassed;
    }
}
