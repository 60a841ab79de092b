/*
 * Shows one auto creature slot's art, name, description, level and final stats in a pop-up and
 * keeps them current. SetCreatureSlot moves the stats-recalculated and creature-changed
 * subscriptions from the previous slot to the new one, so only the current slot triggers repaints.
 * The fields are filled when the pop-up opens and again on each event from the slot, and any text
 * or sprite field left unassigned is skipped.
 */
using UnityEngine;

/// <summary>
/// Details of one auto crab slot: thumbnail, name, description, level and its final stats. The
/// caller sets the slot, then shows the pop-up; it repaints while the slot's stats or creature change.
/// </summary>
public class AutoCreatureDetailsPopUp : PopUp
{
    public tk2dBaseSprite iconSprite;
    public tk2dTextMesh nameText;
    public tk2dTextMesh descriptionText;
    public tk2dTextMesh levelText;
    public tk2dTextMesh dpsText;
    public tk2dTextMesh spawnRateText;
    public tk2dTextMesh critRateText;
    public tk2dTextMesh critDamageText;
    public tk2dTextMesh dodgeText;
    public tk2dTextMesh speedText;

    public AutoCreatureSlot CurrentCreatureSlot { get; private set; }

    public void SetCreatureSlot(AutoCreatureSlot slot)
    {
        // The old slot is detached first so its later events no longer repaint this pop-up;
        // passing null leaves it with no slot and no subscriptions.
        if (CurrentCreatureSlot != null)
        {
            CurrentCreatureSlot.OnStatsRecalculated -= SlotChangedHandler;
            CurrentCreatureSlot.OnCreatureChanged -= SlotChangedHandler;
        }
        CurrentCreatureSlot = slot;
        if (CurrentCreatureSlot != null)
        {
            CurrentCreatureSlot.OnStatsRecalculated += SlotChangedHandler;
            CurrentCreatureSlot.OnCreatureChanged += SlotChangedHandler;
        }
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        // Fills the fields as the pop-up opens, which covers a slot that was set without any event
        // since.
        UpdateDisplay();
    }

    private void SlotChangedHandler(CreatureSlot slot)
    {
        UpdateDisplay();
    }

    private void UpdateDisplay()
    {
        var slot = CurrentCreatureSlot;
        // With no slot set, the fields keep whatever they last showed.
        if (slot == null)
        {
            return;
        }
        if (iconSprite != null) iconSprite.SetSprite(slot.CreatureThumbnailSprite);
        if (nameText != null) nameText.SetText(slot.CreatureName, true);
        if (descriptionText != null) descriptionText.SetText(slot.CreatureDescription, true);
        if (levelText != null) levelText.SetText(((int)slot.Level).ToString());
        if (dpsText != null) dpsText.SetText(slot.FinalDPS.ToGameDisplayString());
        // A spawn interval of 1.25 s shows as "1.25s".
        if (spawnRateText != null) spawnRateText.SetText(slot.FinalSpawnInterval.ToString("0.##") + "s");
        // The stored chance is printed unchanged with a percent sign, so a value of 5 shows as
        // "5%".
        if (critRateText != null) critRateText.SetText(string.Format("{0}%", slot.FinalCriticalChance));
        if (critDamageText != null) critDamageText.SetText("x" + slot.FinalCriticalDamageMultiplier);
        if (dodgeText != null) dodgeText.SetText(string.Format("{0}%", slot.FinalDodgeChance));
        // Speed is rounded to a whole number, so 3.6 shows as "4".
        if (speedText != null) speedText.SetText(Mathf.RoundToInt(slot.FinalSpeed).ToString());
    }
}
