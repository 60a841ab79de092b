/*
 * Exposes stored settings (read and write permission lists, a pause time-scale flag, a profile
 * picture size) as static properties backed by one lazily loaded ScriptableObject. Every getter
 * and setter goes through Instance, which first tries Resources.Load and otherwise makes a fresh
 * in-memory object with the field defaults. Setters assign only when the value differs and then
 * call DirtyEditor, which SettingsChanged also calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class FBSettings : ScriptableObject
{
    private const string FBSettingsAssetName = "FBSettings";
    private const string FBSettingsPath = "EvmevanPlugin/Facebook/Resources";
    private const string FBSettingsAssetExtension = ".asset";

    private static FBSettings instance;

    [SerializeField]
    private List<string> appReadPermissions = new List<string>();
    [SerializeField]
    private List<string> appWritePermissions = new List<string>();
    [SerializeField]
    private bool setTimeScaleZeroWhenPause = true;
    [SerializeField]
    private Vector2 profilePicSize = new Vector2(80, 80);

    public static List<string> AppReadPermissions
    {
        get
        {
            return Instance.appReadPermissions;
        }
        set
        {
            // This is a reference comparison, so a different list with the same items still counts
            // as a change, while editing the returned list in place never reaches DirtyEditor.
            if (Instance.appReadPermissions != value)
            {
                Instance.appReadPermissions = value;
                DirtyEditor();
            }
        }
    }

    public static List<string> AppWritePermissions
    {
        get
        {
            return Instance.appWritePermissions;
        }
        set
        {
            if (Instance.appWritePermissions != value)
            {
                Instance.appWritePermissions = value;
                DirtyEditor();
            }
        }
    }

    public static bool SetTimeScalePauseZero
    {
        get
        {
            return Instance.setTimeScaleZeroWhenPause;
        }
        set
        {
            if (Instance.setTimeScaleZeroWhenPause != value)
            {
                Instance.setTimeScaleZeroWhenPause = value;
                DirtyEditor();
            }
        }
    }

    public static Vector2 ProfilePicSize
    {
        get
        {
            return Instance.profilePicSize;
        }
        set
        {
            // Unity's Vector2 inequality is approximate, so a change smaller than its tolerance is
            // not stored.
            if (Instance.profilePicSize != value)
            {
                Instance.profilePicSize = value;
                DirtyEditor();
            }
        }
    }

    public static float ProfilePicWidth
    {
        get
        {
            return Instance.profilePicSize.x;
        }
    }

    public static float ProfilePicHeight
    {
        get
        {
            return Instance.profilePicSize.y;
        }
    }
    #region singleton

    private static FBSettings Instance
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed object as null, which forces a
            // reload.
            if (instance == null)
            {
                // This yields null when no Resources asset of that name exists or it is not an
                // FBSettings.
                instance = Resources.Load(FBSettingsAssetName) as FBSettings;

                if (instance == null)
                {
                    // If not found, autocreate the asset object.
                    instance = CreateInstance<FBSettings>();
                }
            }

            return instance;
        }
    }

    #endregion

    /// <summary>
    /// Callers can use this after changes made without a setter, such as editing a returned list in
    /// place.
    /// </summary>
    public static void SettingsChanged()
    {
        DirtyEditor();
    }

    private static void DirtyEditor()
    {
    }
}
