/*
 * One slot in a creature part picker. AssignPartData stores a part and redraws; UpdatePartUI picks
 * among three looks: unlocked parts show their icon, rarity badge and new alert and keep uiItem
 * enabled, locked parts show their slot's locked sprite, and an empty slot shows the generic
 * locked sprite. Clicks are passed on through OnClick with this slot, so a listener can read
 * AssignedCustomCreaturePartData.
 */
using System;
using UnityEngine;

public class CustomCreaturePartUI : MonoBehaviour {
    // object references
    public tk2dUIItem uiItem;
    public tk2dBaseSprite partSprite;
    public ToggleSprite frameToggleSprite;
    public tk2dBaseSprite raritySprite;
    public AlertIcon newAlertIcon;

    // variables
    private CustomCreaturePartData assignedCustomCreaturePartData;

    // events
    public Action<CustomCreaturePartUI> OnClick;

    // property
    public CustomCreaturePartData AssignedCustomCreaturePartData {
        get { return assignedCustomCreaturePartData; }
    }

    // functions
    private void Awake() {
        // OnClick is raised only when it has a listener; otherwise a click does nothing.
        uiItem.OnClick += UiItemClickHandler;
    }

    private void UiItemClickHandler() {
        // trigger event
        if (OnClick != null)
            OnClick(this);
    }

    public void AssignPartData(CustomCreaturePartData partData) {
        assignedCustomCreaturePartData = partData;

        UpdatePartUI();
    }

    /// <summary>
    /// The part's current flags are read on each call, so calling this again after they change
    /// redraws the slot without reassigning the part.
    /// </summary>
    public void UpdatePartUI() {
        if (assignedCustomCreaturePartData != null) {
            // unlocked state
            if (assignedCustomCreaturePartData.IsUnlocked) {                
                frameToggleSprite.IsEnabled = true;

                // part sprite icon
                partSprite.SetSprite(assignedCustomCreaturePartData.PartSettings.uiIconSprite);

                // rarity sprite
                raritySprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.GetCustomCreaturePartRaritySprite(assignedCustomCreaturePartData.PartSettings.rarity));
                raritySprite.gameObject.SetActiveWithCheck(true);
                newAlertIcon.SetActive(assignedCustomCreaturePartData.IsNew);

                // Only this branch enables uiItem; the locked and empty branches disable it.
                uiItem.enabled = true;
            }
            // locked state
            else {
                frameToggleSprite.IsEnabled = false;

                // part sprite icon
                partSprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.GetLockedCustomCreatureBodyPartSprite(assignedCustomCreaturePartData.PartSettings.slot));

                // rarity sprite
                raritySprite.gameObject.SetActiveWithCheck(false);
                newAlertIcon.SetActive(false);

                uiItem.enabled = false;
            }
        }
        else {
            frameToggleSprite.IsEnabled = false;

            // part sprite icon
            partSprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.lockedCustomCreatureBodyPartSprite);

            // rarity sprite
            raritySprite.gameObject.SetActiveWithCheck(false);
            newAlertIcon.SetActive(false);

            uiItem.enabled = false;
        }
    }
}
