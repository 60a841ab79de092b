/*
 * Spawns random player creatures at a fixed rate inside startArea while active, and each one
 * appears through an effect chosen by its family. ActivateInternal resets the spawn clock and
 * derives the interval from spawnsPerSecond. Update then spawns each time the accumulated time
 * passes the next due spawn. The activation time is saved, and on load and on each server time
 * sync CheckDuration rebuilds the elapsed time from the wall clock and stops spawning once the
 * full duration has passed.
 */
using DG.Tweening;
using UnityEngine;

public class AutoSpawnSpecialPowerUp : PowerUp
{
    public float spawnsPerSecond;
    public Area startArea;

    /// <summary>
    /// time holds seconds of spawning summed from deltaTime, and previousSpawnTime holds the time
    /// at which the next spawn falls due.
    /// </summary>
    float time;
    float previousSpawnTime;
    bool isSpawning;
    float spawnInterval;
    bool spawnEffect;

    protected override bool Init()
    {
        if (base.Init())
        {
            isSpawning = false;
            spawnEffect = false;
            return true;
        }
        else
            return false;
    }

    public override void Activate()
    {
        base.Activate();
        spawnEffect = true;

        MonoSingleton<UIManager>.Instance.HideMenu();
    }

    protected override void ActivateInternal()
    {
        base.ActivateInternal();
        isSpawning = true;
        time = 0.0f;
        previousSpawnTime = 0.0f;
        // Example: 4 spawns per second gives 0.25 s; a value of 0 gives an infinite float
        // interval, so only the first spawn happens.
        spawnInterval = 1.0f / spawnsPerSecond;

        ShowDisplayTextTimer();
    }

    public override void Deactivate()
    {
        base.Deactivate();
        isSpawning = false;
        currentInstanceDuration = activeDuration = 0;
    }

    protected override void Update()
    {
        base.Update();

        if (isSpawning == true)
        {
            // A loop rather than an if, so a long frame catches up: with a 0.25 s interval and
            // time at 0.6, three spawns fire, due at 0, 0.25 and 0.5. The first frame spawns
            // nothing, because 0 < 0 is false and time only grows after the check.
            while (previousSpawnTime < time)
            {
                SpawnCreature();
                previousSpawnTime += spawnInterval;
            }
            time += Time.deltaTime;
        }
    }

    private void SpawnCreature()
    {
        Vector3 spawnPosition = Vector3.zero;

        spawnPosition = startArea.GetRandomPosition();

        CreatureSlot creatureSlotObject = PlayerCreatureSystem.Instance.GetRandomCreatureSlot();
        EffectsManager.Effects effectEnum = EffectsManager.Effects.QueenUnlockMini_A;
        // Families other than these three keep the QueenUnlockMini_A default.
        switch (creatureSlotObject.CreatureFamily)
        {
            case Creature.Family.Krill:
                effectEnum = EffectsManager.Effects.QueenUnlockMini_A;
                break;
            case Creature.Family.Crab:
                effectEnum = EffectsManager.Effects.QueenUnlockMini_B;
                break;
            case Creature.Family.Lobster:
                effectEnum = EffectsManager.Effects.QueenUnlockMini_C;
                break;
        }
        MonoSingleton<EffectsManager>.Instance.PlayEffect(effectEnum, spawnPosition, null, null, null, false, null, () =>
        {
            // Runs as the effect's callback: the creature is placed 140 units below the effect
            // position, and its movement stays disabled for 0.3 s through a DOTween sequence.
            spawnPosition.y -= 140;
            Creature creature = MonoSingleton<CreatureSpawnManager>.Instance.SpawnPlayerCreature(
                spawnPosition,
                creatureSlotObject,
                false);
            creature.DisableMovement();
            DOTween.Sequence()
           .AppendInterval(0.3f)
           .AppendCallback(creature.EnableMovement)
           ;
        }
        );
    }

    private void ShowDisplayTextTimer()
    {
        System.Func<float> funcDurationRemaining = () =>
        {
            return DurationRemaining;
        };

        MonoSingleton<UIManager>.Instance.ShowDisplayText(
            MonoSingleton<ShopManager>.Instance.Items[(int)ShopItem.AutoSummoning].Description,
            MonoSingleton<ShopManager>.Instance.Items[(int)ShopItem.AutoSummoning].spriteName,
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

            // Recomputed first, so actualDuration is up to date when CheckDuration compares
            // against it.
            RecalculateActualDurationAndCooldown();

            currentInstanceCooldown = actualCooldown;
            currentInstanceDuration = actualDuration;
            CheckDuration();
            // Removing the handler before adding it keeps a single subscription when data is
            // loaded more than once.
            MonoSingleton<TimeManager>.Instance.OnServerTimeSynced -= ServerTimeSyncedHandler;
            MonoSingleton<TimeManager>.Instance.OnServerTimeSynced += ServerTimeSyncedHandler;
        }
        catch (System.Exception)
        {
            Debug.LogWarningFormat("AbyssDistanceBoostSpecialPowerUp.LoadSaveGameData : Error when loading game data.");
        }
    }

    protected override void ServerTimeSyncedHandler()
    {
        CheckDuration();
    }

    /// <summary>
    /// Check the duration. If the duration has ended, disable summoning.
    /// </summary>
    private void CheckDuration()
    {
        float secondsHasPassed;
        // Server time is used once it is synced; otherwise the device UTC clock is used, and the
        // sync event runs this check again later.
        if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            // Clamped at 0, so an activation time in the future counts as no time passed.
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

        activeDuration = secondsHasPassed;
        // Backdates the start on the realtimeSinceStartup clock: activated 100 s ago with
        // realtimeSinceStartup at 30 gives -70, so the elapsed time counts as already spent.
        previousActivatedTime = Time.realtimeSinceStartup - secondsHasPassed;

        // Only stops spawning and never starts it; Deactivate is not called here.
        if (secondsHasPassed >= actualDuration)
        {
            isSpawning = false;
        }
    }

}
