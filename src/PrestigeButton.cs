/*
 * A toggle sprite button whose label follows its enabled state. When enabled it shows the
 * localized prestige text, and when disabled it shows the unlock-by-level text with the prestige
 * level requirement.
 */
using UnityEngine;
using Evmevan;

public class PrestigeButton : ToggleSpriteButton {

    public tk2dTextMesh buttonText1;

    public override bool IsEnabled
    {
        get
        {
            return base.IsEnabled;
        }
        set
        {
            base.IsEnabled = value;

            if (value)
            {
                buttonText1.SetText(Language.Get("ui_text_prestige", "Game"), true);
            }
            else
            {
                buttonText1.SetText(string.Format(Language.Get("ui_textformat_unlockbylevel_2lines", "Game"), FormulaSettings.Instance.gameVars.prestigeLevelRequirement), true);
            }
        }
    }
}
