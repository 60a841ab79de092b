/*
 * Holds an upgradable skill's key, icon, stat and per-level cost. It builds localization keys in
 * the Skills sheet from shortKey, and fills the per-level bonus text from the stat.
 */
using UnityEngine;
using Evmevan;

public class UpgradeSkillSettings : ScriptableObject
{
    public const string LOCALIZATION_SHEET_NAME = "Skills";

    public string shortKey;
    public tk2dSpriteData icon;
    public Stat stat;
    public int costPerLevel;

    public string Name
    {
        get
        {
            // For example, shortKey "heal" produces the key "upgradeskill_heal_name". The other
            // properties end in "descformat" and "bonusformat".
            string localizationkeyName = string.Format("upgradeskill_{0}_{1}", shortKey, "name");

            return Language.Get(localizationkeyName, LOCALIZATION_SHEET_NAME);
        }
    }

    public string DescriptionFormat
    {
        get
        {
            string localizationkeyName = string.Format("upgradeskill_{0}_{1}", shortKey, "descformat");

            return Language.Get(localizationkeyName, LOCALIZATION_SHEET_NAME);
        }
    }

    public string BonusPerLevel
    {
        get
        {
            string localizationkeyName = string.Format("upgradeskill_{0}_{1}", shortKey, "bonusformat");
            // The localized text is used as a format string, with stat.amount filling its {0}
            // placeholder.
            return string.Format(Language.Get(localizationkeyName, LOCALIZATION_SHEET_NAME), stat.amount);
        }
    }
}
