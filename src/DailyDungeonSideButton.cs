/*
 * Shows the daily dungeon's state on a side button, re-checked once per second after Start
 * subscribes to the shared polling timer. Each tick picks one public setter, which toggles the
 * incomplete, completed and effect objects and the alert icon.
 */
using UnityEngine;

public class DailyDungeonSideButton : SpriteButton
{
    public GameObject incompleteObject;
    public GameObject availableEffectObject;
    public GameObject completedObject;

    public AlertIcon alertIcon;

    protected override void Start()
    {
        base.Start();

        MonoSingleton<PollingHelper>.Instance.OnOneSecondInterval += PollingHelperOneSecondIntervalHandler;
    }

    void PollingHelperOneSecondIntervalHandler()
    {
        // Without synced server time the state is treated as not available. Availability is tested
        // before boss defeat, so an available dungeon never shows as completed.
        if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            SetStatusNotAvailable();
        else if (MonoSingleton<DailyDungeonManager>.Instance.IsAvailable)
            SetStatusAvailable();
        else if (MonoSingleton<DailyDungeonManager>.Instance.IsBossDefeated)
            SetStatusCompleted();
        else
            SetStatusNotAvailable();
    }

    public void SetStatusAvailable()
    {
        incompleteObject.SetActiveWithCheck(true);
        completedObject.SetActiveWithCheck(false);
        availableEffectObject.SetActiveWithCheck(true);

        // The alert can appear only in the available state, and only while the manager's flag is
        // set.
        alertIcon.SetActive(MonoSingleton<DailyDungeonManager>.Instance.showAlert);
    }

    public void SetStatusNotAvailable()
    {
        incompleteObject.SetActiveWithCheck(true);
        completedObject.SetActiveWithCheck(false);
        availableEffectObject.SetActiveWithCheck(false);

        alertIcon.SetActive(false);
    }

    public void SetStatusCompleted()
    {
        incompleteObject.SetActiveWithCheck(false);
        completedObject.SetActiveWithCheck(true);

        alertIcon.SetActive(false);
    }
}
