/*
 * Builds the avatar tab. Init wires the slot buttons and the manager's events once.
 * PrepareBeforeShowPopUp redraws the creature, the part cells and the alert icon each time the
 * panel opens. Part cells are pooled in partUIs and laid out in a grid under partsContainer.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The avatar tab of the custom creature details: the player's creature and, for the chosen body
/// slot, one cell per part; tapping an unlocked part equips it. Leaving the tab after opening it
/// clears the parts' "new" marks.
/// </summary>
public class AvatarTabUI : MonoBehaviour
{
    /// <summary>
    /// Set by the caller when the tab is opened; HidePopUp clears the new marks and resets this
    /// flag only while it is true.
    /// </summary>
    public bool HasTabOpen { get; set; }

    public CustomCreatureUI playerCreatureUI;
    public Transform partsContainer;
    public GameObject partUiPrefab;
    public SpriteButton[] slotButtons = new SpriteButton[0];
    public AlertIcon buttonAlertIcon;
    public float partSpacing = 200f;
    public int partColumns = 4;

    private readonly List<CustomCreaturePartUI> partUIs = new List<CustomCreaturePartUI>();
    private CustomCreaturePartSettings.Slot currentSlot = CustomCreaturePartSettings.Slot.Body;

    public void Init()
    {
        // Button i picks slot i (Body, ClawLeft, ClawRight, Legs).
        for (int i = 0; i < slotButtons.Length; i++)
        {
            // Declared inside the loop, so each closure captures its own slot value.
            CustomCreaturePartSettings.Slot slot = (CustomCreaturePartSettings.Slot)i;
            slotButtons[i].OnClick += () => SelectSlot(slot);
        }
        MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureUpdated += UpdatePlayerCreatureUI;
        MonoSingleton<CustomCreatureManager>.Instance.OnNewPartsAcquired += UpdateAlertIcon;
        if (buttonAlertIcon != null)
        {
            MonoSingleton<UIManager>.Instance.newCreaturePartAlertIcon.AddChild(buttonAlertIcon);
        }
        UpdateAlertIcon();
    }

    public void PrepareBeforeShowPopUp()
    {
        UpdatePlayerCreatureUI();
        UpdatePartsUI();
        UpdateAlertIcon();
    }

    public void HidePopUp()
    {
        if (HasTabOpen)
        {
            MonoSingleton<CustomCreatureManager>.Instance.ClearAllPartDataIsNew();
            UpdateAlertIcon();
            HasTabOpen = false;
        }
    }

    public void SelectSlot(CustomCreaturePartSettings.Slot slot)
    {
        currentSlot = slot;
        for (int i = 0; i < slotButtons.Length; i++)
        {
            // The chosen slot's button is disabled and every other button is enabled.
            slotButtons[i].IsEnabled = i != (int)slot;
        }
        UpdatePartsUI();
    }

    private void UpdatePlayerCreatureUI()
    {
        if (playerCreatureUI != null)
        {
            playerCreatureUI.AssembleCustomCreatureUI(MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureData);
        }
    }

    /// <summary>Shows the parts of the current slot, reusing cells and making more as needed.</summary>
    private void UpdatePartsUI()
    {
        List<CustomCreaturePartData> parts = MonoSingleton<CustomCreatureManager>.Instance.GetCustomCreaturePartsListBySlot(currentSlot);
        // Cells are only ever added, never destroyed; with no prefab, the loop stops and any extra
        // parts get no cell.
        while (partUIs.Count < parts.Count && partUiPrefab != null)
        {
            GameObject cell = Instantiate(partUiPrefab);
            cell.transform.SetParent(partsContainer, false);
            int index = partUIs.Count;
            // Columns below 1 count as 1, so the modulo never divides by zero. With 4 columns and
            // spacing 200, cell 5 lands at column 1, row 1, which is (200, -200).
            int columns = Mathf.Max(1, partColumns);
            cell.transform.localPosition = new Vector3((index % columns) * partSpacing, -(index / columns) * partSpacing, 0f);
            CustomCreaturePartUI partUI = cell.GetComponent<CustomCreaturePartUI>();
            partUI.OnClick += PartClickHandler;
            partUIs.Add(partUI);
        }
        for (int i = 0; i < partUIs.Count; i++)
        {
            // Cells beyond the part count are hidden but kept for a later slot that has more
            // parts.
            bool used = i < parts.Count;
            partUIs[i].gameObject.SetActiveWithCheck(used);
            if (used)
            {
                partUIs[i].AssignPartData(parts[i]);
            }
        }
    }

    private void PartClickHandler(CustomCreaturePartUI partUI)
    {
        // A cell with no part assigned ignores taps.
        if (partUI.AssignedCustomCreaturePartData == null)
        {
            return;
        }
        MonoSingleton<CustomCreatureManager>.Instance.EquipPart(partUI.AssignedCustomCreaturePartData);
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.BUTTON_CLICK_SUCCESS);
    }

    private void UpdateAlertIcon()
    {
        if (buttonAlertIcon == null)
        {
            return;
        }
        CustomCreatureManager manager = MonoSingleton<CustomCreatureManager>.Instance;
        // Lit when any of the four part kinds has a new part, whichever slot is currently shown.
        buttonAlertIcon.SetActive(manager.HasNewBodyParts || manager.HasNewLegParts || manager.HasNewLClawParts || manager.HasNewRClawParts);
    }
}
