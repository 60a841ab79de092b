/*
 * Holds a shop skill's key, icon and obscured cost. The key builds localization keys in the Skills
 * sheet.
 */
using UnityEngine;
using Evmevan;
using CodeStage.AntiCheat.ObscuredTypes;

public class ShopSkillSettings : ScriptableObject
{
    public const string LOCALIZATION_SHEET_NAME = "Skills";

    public string shortKey;
    public tk2dSpriteData icon;
    public ObscuredInt cost;

    public string Name
    {
        get
        {
            // For example, shortKey "heal" produces the key "shopskill_heal_name". Description
            // uses the same pattern ending in "desc".
            string localizationkeyName = string.Format("shopskill_{0}_{1}", shortKey, "name");

            return Language.Get(localizationkeyName, LOCALIZATION_SHEET_NAME);
        }
    }

    public string Description
    {
        get
        {
            string localizationkeyName = string.Format("shopskill_{0}_{1}", shortKey, "desc");

            return Language.Get(localizationkeyName, LOCALIZATION_SHEET_NAME);
        }
    }

    public int Cost
    {
        get
        {
            return cost;
        }
    }
}
