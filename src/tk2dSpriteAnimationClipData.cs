using System;
using UnityEngine;

/// <summary>
/// A serializable reference to one animation clip: the library holding it and the clip's name.
/// Played with <c>animator.Play(clipData)</c>; a missing library means the animator's own library.
/// </summary>
[Serializable]
public class tk2dSpriteAnimationClipData
{
    [SerializeField] private tk2dSpriteAnimation library;
    [SerializeField] private string clipName;

    public tk2dSpriteAnimation Library
    {
        get { return library; }
        set { library = value; }
    }

    public string ClipName
    {
        get { return clipName; }
        set { clipName = value; }
    }
}
