using System;
using UnityEngine;

/// <summary>
/// Inspector attribute marking a string field as an asset path; the preset says what the path is
/// relative to (Resources: a path for Resources.Load, without extension).
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class PathAttribute : PropertyAttribute
{
    public enum PresetPath
    {
        Resources,
    }

    public PresetPath Preset { get; private set; }

    public PathAttribute(PresetPath preset)
    {
        Preset = preset;
    }
}
