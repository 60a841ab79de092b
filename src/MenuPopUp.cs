using System;
using UnityEngine;

/// <summary>
/// The game's menu pop-up: a list of buttons, each opening another pop-up (achievements, crystals,
/// evolution, statistics, options...). The achievement, crystal and evolution buttons carry alert
/// icons that the rows of those pop-ups join as children, so a claimable row lights its button.
/// </summary>
public class MenuPopUp : PopUp
{
    [Serializable]
    public class Entry
    {
        public SpriteButton button;
        public PopUp popUp;
    }

    public AlertIcon achievementButtonAlertIcon;
    public AlertIcon crystalButtonAlertIcon;
    public AlertIcon evolutionButtonAlertIcon;
    /// <summary>Opens the prestige pop-up, once the player's level reaches the requirement.</summary>
    public PrestigeButton prestigeButton;

    /// <summary>The menu's buttons and the pop-up each one opens.</summary>
    public Entry[] entries = new Entry[0];

    /// <summary>The pop-up last opened from the menu, null while none was.</summary>
    public PopUp LastOpenedPopUp { get; private set; }

    public override bool Init()
    {
        if (base.Init())
        {
            for (int i = 0; i < entries.Length; i++)
            {
                var entry = entries[i];
                if (entry != null && entry.button != null)
                {
                    entry.button.OnClick += () => OpenEntry(entry);
                }
            }
            prestigeButton.OnClick += () => PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.PRESTIGE);
            return true;
        }
        return false;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        prestigeButton.IsEnabled = FormulaCalculations.GetLevelFromProgress(PlayerSystem.Instance.Progress) >= FormulaSettings.Instance.gameVars.prestigeLevelRequirement;
    }

    /// <summary>Opens the pop-up of the entry at index, as its button does.</summary>
    public void OpenEntry(int index)
    {
        if (entries.HasIndex(index))
        {
            OpenEntry(entries[index]);
        }
    }

    private void OpenEntry(Entry entry)
    {
        if (entry.popUp == null)
        {
            return;
        }
        LastOpenedPopUp = entry.popUp;
        entry.popUp.ShowPopUp();
    }
}
