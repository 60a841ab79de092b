/*
 * A side button refreshed once per second by PollingHelper: once progress passes the unlock
 * requirement or the player has prestiged, it is enabled and shows an effect while a free entry is
 * available, and its alert shows for new chests or notifications.
 */
using UnityEngine;

public class CoopSideButton : SpriteButton { 
    // object reference
    public GameObject availableEffectObject;
    public AlertIcon alertIcon;

    public ToggleSprite toggleSprite;

    protected override void Start() {
        base.Start();

        // events
        MonoSingleton<PollingHelper>.Instance.OnOneSecondInterval += PollingHelperOneSecondIntervalHandler;

    }

    private void PollingHelperOneSecondIntervalHandler() {
        UpdateButtonState();
    }

    private void UpdateButtonState() {
        // The comparison is strict, so progress equal to the requirement still counts as locked.
        if ((int)PlayerSystem.Instance.Progress > FormulaSettings.Instance.gameVars.coopUnlockProgressRequirement || PlayerSystem.Instance.PrestigeCount > 0) {
            availableEffectObject.SetActiveWithCheck(MonoSingleton<CoopManager>.Instance.IsFreeEntryAvailable);
            toggleSprite.IsEnabled = true;
        }
        else {
            availableEffectObject.SetActiveWithCheck(false);
            toggleSprite.IsEnabled = false;
        }

        alertIcon.SetActive(MonoSingleton<CoopManager>.Instance.HasNewChests || MonoSingleton<CoopManager>.Instance.HasNotification);
    }
}
