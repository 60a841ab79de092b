/*
 * Configures one skill tree node as an asset. Its key builds localized name and description
 * lookups in the Skills sheet, and nodeSize drives the node's display scale, frame sprite,
 * collider radius and selected scale. A stat and a cost are stored for other code to use.
 */
using UnityEngine;
using Evmevan;

[System.Serializable]
public class SkillSettings : ScriptableObject
{

    public enum NodeSize
    {
        Small,
        Medium,
        Large
    }

    public const string LOCALIZATION_SHEET_NAME = "Skills";

    public string shortKey;
    public NodeSize nodeSize;
    public tk2dSpriteData icon;
    public Stat stat;
    public int cost;

    public string Name
    {
        get
        {
            // For example, shortKey "heal" produces the key "skill_heal_name".
            string localizationkeyName = string.Format("skill_{0}_{1}", shortKey, "name");

            return Language.Get(localizationkeyName, LOCALIZATION_SHEET_NAME);
        }
    }

    public string Description
    {
        get {
            string localizationkeyName = string.Format("skill_{0}_{1}", shortKey, "desc");

            return Language.Get(localizationkeyName, LOCALIZATION_SHEET_NAME);
        }
    }



    /// <summary>
    /// The default branch only applies to values outside the three declared sizes, which can arise
    /// from casting an int to NodeSize.
    /// </summary>
    public float GetSize ()
    {
        switch (nodeSize)
        {
            case SkillSettings.NodeSize.Small:
                return .3f;
            case SkillSettings.NodeSize.Medium:
                return .5f;
            case SkillSettings.NodeSize.Large:
                return 1f;
            default:
                return 1f;
        }
    }

    /// <summary>
    /// Searches the loaded scene for a SpriteSettingManager on every call. FindObjectOfType returns
    /// null when none exists, so one must be present before this is called.
    /// </summary>
    public tk2dSpriteData GetFrameSprite()
    {
        switch (nodeSize)
        {
            case SkillSettings.NodeSize.Small:
                return GameObject.FindObjectOfType<SpriteSettingManager>().skillTreeNodeFrameSmall;
            case SkillSettings.NodeSize.Medium:
                return GameObject.FindObjectOfType<SpriteSettingManager>().skillTreeNodeFrameMedium;
            case SkillSettings.NodeSize.Large:
                return GameObject.FindObjectOfType<SpriteSettingManager>().skillTreeNodeFrameLarge;
            default:
                return GameObject.FindObjectOfType<SpriteSettingManager>().skillTreeNodeFrameLarge;
        }
    }

    /// <summary>
    /// These radii sit on a different scale from GetSize. Here the default value of 1 does not
    /// match the Large radius.
    /// </summary>
    public float GetColliderRadius()
    {
        switch (nodeSize)
        {
            case SkillSettings.NodeSize.Small:
                return 40f;
            case SkillSettings.NodeSize.Medium:
                return 50f;
            case SkillSettings.NodeSize.Large:
                return 100f;
            default:
                return 1f;
        }
    }
    /// <summary>
    /// Only x and y change with the node size. The z scale stays 1 in every case.
    /// </summary>
    public Vector3 GetSelectedSize()
    {
        switch (nodeSize)
        {
            case SkillSettings.NodeSize.Small:
                return new Vector3(.7f, .7f, 1f);
            case SkillSettings.NodeSize.Medium:
                return new Vector3(1f, 1f, 1f);
            case SkillSettings.NodeSize.Large:
                return new Vector3(2f, 2f, 1f);
            default:
                return new Vector3(1f, 1f, 1f);
        }
    }
}
