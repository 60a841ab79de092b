/*
 * Binds each skill button to the power up at the same index and activates power ups by their
 * PowerUpType value. It also restores, saves and resets them, along with several special power ups
 * held in separate fields. Load must run first: it pairs the buttons, hooks the burrow crab launch
 * button and registers this object with SaveGameSystem under the key "PowerUp", which then calls
 * GetSaveGameData and LoadSaveGameData. After loading, CheckAllSkillActive restarts power ups
 * whose effects were still running.
 */
using Newtonsoft.Json;
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Power up manager. Manages the power ups of the game and their skill buttons.
/// </summary>
public class PowerUpManager : MonoSingleton<PowerUpManager>, ISaveGameDataHandler
{
    /// <summary>
    /// Parallel to powerUps: the button at index i drives the power up at index i, so both arrays
    /// must follow the order of the PowerUpType values.
    /// </summary>
    public SkillButton[] skillButtons;
    public PowerUp[] powerUps;
    public PowerUp speedBoostPowerUp;
    public GoldenMonsterBoostPowerUp goldenMonsterBoostPowerUp;

    public MassiveGoldSpecialPowerUp massiveGoldSpecialPowerUp;
    public PowerUp instantKillSpecialPowerUp;
    public PowerUp refreshSkillSpecialPowerUp;
    public AutoTapSpecialPowerUp autoTapSpecialPowerUp;
    public MonsterGoldBoostSpecialPowerUp monsterGoldBoostSpecialPowerUp;
    public AbyssDistanceBoostSpecialPowerUp abyssDistanceBoostSpecialPowerUp;
    public PowerUp dmgBoostSpecialPowerUp;
    public PowerUp autoSpawnSpecialPowerUp;

    public SpriteButton launchBurrowCrabButton;
    public BurrowCrabSpecialPowerUp burrowCrabSpecialPowerUp;

    /// <summary>
    /// Raised by PowerActivateAction, which ActivatePowerUp calls after each activation.
    /// </summary>
    public event Action OnPowerUpActivated;

    /// <summary>
    /// The type enum to refer to the power up index.
    /// </summary>
    public enum PowerUpType
    {
        Nuke,
        AutoSpawn,
        Critical,
        ExtraAutoCreature,
        ExtraPlayerCreature,
        Gold
    }

    // Use this for initialization
    void Start()
    {
        
    }

    public void PowerActivateAction()
    {
        if (OnPowerUpActivated != null)
        {
            OnPowerUpActivated();
        }
    }

    public void Load()
    {
        for (int i = 0; i < skillButtons.Length; i++)
        {
            // powerUps must hold at least as many entries as skillButtons, or this indexing
            // throws.
            skillButtons[i].AssignPowerUp(powerUps[i]);
        }

        launchBurrowCrabButton.OnClick += LaunchBurrowCrabButtonClickHandler;

        SaveGameSystem.Instance.RegisterSaveGameData("PowerUp", this);
    }

    void LaunchBurrowCrabButtonClickHandler()
    {
        // The button stays disabled for one second after a launch so rapid taps cannot spend
        // several crabs at once. The count is reduced and the UI refreshed before the power up
        // activates.
        launchBurrowCrabButton.IsEnabled = false;

        PlayerSystem.Instance.AddBurrowCrabCount(-1);

        MonoSingleton<UIManager>.Instance.UpdateLaunchBurrowCrabButton();

        burrowCrabSpecialPowerUp.Activate();
        DOVirtual.DelayedCall(1, delegate
        {
            launchBurrowCrabButton.IsEnabled = true;
        });
    }

    /// <summary>
    /// Activates the power up of the given type and raises the activation event.
    /// </summary>
    /// <param name="type">The power up index.</param>
    public void ActivatePowerUp(PowerUpType type)
    {
        // The enum value is used directly as an array index, so Critical, which is 2, selects
        // powerUps[2].
        int index = (int)type;
        powerUps[index].Activate();
        MonoSingleton<PowerUpManager>.Instance.PowerActivateAction();
    }

    public void ActivatePowerUpSpecial(PowerUpType type)
    {
        int index = (int)type;
        // Unlike ActivatePowerUp, this path does not raise OnPowerUpActivated.
        powerUps[index].ActivateSpecial();
    }

    public bool IsPowerUpActive(PowerUpType type)
    {
        int index = (int)type;
        return powerUps[index].IsActive;
    }

    public PowerUp GetPowerUp(PowerUpType type)
    {
        int index = (int)type;
        return powerUps[index];
    }

    public void CheckAllSkillActive()
    {
        for (int i = 0; i < powerUps.Length; i++)
        {
            // Power ups still running according to their loaded state are restarted and their
            // buttons re-enabled. The special power ups below have no buttons and are only
            // reactivated.
            if (powerUps[i].CheckIsStillActive())
            {
                powerUps[i].Reactivate();
                skillButtons[i].IsEnabled = true;
            }
        }

        if (monsterGoldBoostSpecialPowerUp.CheckIsStillActive())
        {
            monsterGoldBoostSpecialPowerUp.Reactivate();
        }

        if (abyssDistanceBoostSpecialPowerUp.CheckIsStillActive())
        {
            abyssDistanceBoostSpecialPowerUp.Reactivate();
        }

        if (dmgBoostSpecialPowerUp.CheckIsStillActive())
        {
            dmgBoostSpecialPowerUp.Reactivate();
        }

        if (autoSpawnSpecialPowerUp.CheckIsStillActive())
        {
            autoSpawnSpecialPowerUp.Reactivate();
        }
    }

    public float CalculateResetCooldownCost()
    {
        float totalCooldownRemaining = 0;
        for (int i = 0; i < powerUps.Length; i++)
        {
            // Only power ups that are cooling down count. With two inactive ones at 30 and 45
            // remaining, 75 is passed to the formula.
            if (!powerUps[i].IsActive)
            {
                totalCooldownRemaining += powerUps[i].CooldownRemaining;
            }
        }
        return FormulaCalculations.CalculateResetCooldownCost(totalCooldownRemaining);
    }

    public void StackableActivateAllPowerUps()
    {
        // The menu is hidden before each skill button activates its power up.
        MonoSingleton<UIManager>.Instance.HideMenu();
        for (int i = 0; i < skillButtons.Length; i++)
        {
            skillButtons[i].StackableActivate();
        }
    }

    public void PauseAllPowerUps()
    {
        for (int i = 0; i < powerUps.Length; i++)
        {
            powerUps[i].Pause();
        }
    }

    public void ResumeAllPowerUps()
    {
        for (int i = 0; i < powerUps.Length; i++)
        {
            powerUps[i].Resume();
        }
    }

    #region ISaveGameDataHandler implementation
    public string GetSaveGameData()
    {
        PowerUpManagerSaveData saveGameData = new PowerUpManagerSaveData();
        // One JSON string per power up, in array order, which LoadSaveGameData relies on to match
        // entries back by index.
        saveGameData.BasicDatas = new string[powerUps.Length];

        for (int i = 0; i < powerUps.Length; ++i)
        {
            saveGameData.BasicDatas[i] = powerUps[i].GetSaveGameData();
        }

        saveGameData.BoostData = monsterGoldBoostSpecialPowerUp.GetSaveGameData();
        saveGameData.AbyssData = abyssDistanceBoostSpecialPowerUp.GetSaveGameData();
        saveGameData.DmgData = dmgBoostSpecialPowerUp.GetSaveGameData();
        saveGameData.SpawnData = autoSpawnSpecialPowerUp.GetSaveGameData();

        return JsonConvert.SerializeObject(saveGameData);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        try
        {
            PowerUpManagerSaveData loadedData = JsonConvert.DeserializeObject<PowerUpManagerSaveData>(dataString);

            // Extra entries in a saved array longer than powerUps are ignored, and a shorter array
            // leaves the remaining power ups untouched.
            for (int i = 0; i < loadedData.BasicDatas.Length; ++i)
            {
                if (powerUps.Length > i) powerUps[i].LoadSaveGameData(versionNumber, loadedData.BasicDatas[i]);
            }
            // Null or empty strings leave the matching special power up unchanged.
            if (!string.IsNullOrEmpty(loadedData.BoostData)) monsterGoldBoostSpecialPowerUp.LoadSaveGameData(versionNumber, loadedData.BoostData);
            if (!string.IsNullOrEmpty(loadedData.AbyssData)) abyssDistanceBoostSpecialPowerUp.LoadSaveGameData(versionNumber, loadedData.AbyssData);
            if (!string.IsNullOrEmpty(loadedData.DmgData)) dmgBoostSpecialPowerUp.LoadSaveGameData(versionNumber, loadedData.DmgData);
            if (!string.IsNullOrEmpty(loadedData.SpawnData)) autoSpawnSpecialPowerUp.LoadSaveGameData(versionNumber, loadedData.SpawnData);
        }
        catch (Exception)
        {
            // Any failure is logged and swallowed, so entries loaded before the error keep their
            // new values.
            Debug.LogWarningFormat("PowerUpManager.LoadSaveGameData : Error when loading game data.");
        }
    }
    #endregion

    #region Prestige
    public void PrestigeReset()
    {
        // Every power up and skill button is reset, followed by the abyss distance and damage
        // boost special power ups.
        foreach (var powerUp in powerUps)
        {
            powerUp.PrestigeReset();
        }

        for (int i = 0; i < skillButtons.Length; ++i)
        {
            skillButtons[i].PrestigeReset();
        }

        abyssDistanceBoostSpecialPowerUp.PrestigeReset();
        dmgBoostSpecialPowerUp.PrestigeReset();
    }
    #endregion
}
