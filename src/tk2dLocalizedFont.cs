using System;
using UnityEngine;

/// <summary>
/// Gives the text mesh beside it the font of the current language (MultiLanguageSetting). A font
/// here is what the text mesh stand-in lays text out with: its character width and line height.
/// Languages without an entry get the font the mesh had before it was first localized.
/// </summary>
[RequireComponent(typeof(tk2dTextMesh))]
public class tk2dLocalizedFont : MonoBehaviour
{
    [Serializable]
    public class LanguageFont
    {
        /// <summary>Language code as MultiLanguageSetting names it, e.g. "ja".</summary>
        public string language;
        public float characterWidth = 16f;
        public float lineHeight = 32f;
    }

    public LanguageFont[] fonts = new LanguageFont[0];

    private LanguageFont defaultFont;

    /// <summary>
    /// Puts the current language's font on the text mesh and commits it, so the text is laid out
    /// again with the new metrics.
    /// </summary>
    public void LocalizeAsset()
    {
        tk2dTextMesh textMesh = GetComponent<tk2dTextMesh>();
        if (textMesh == null)
        {
            Debug.LogWarning("tk2dLocalizedFont needs a tk2dTextMesh on " + name);
            return;
        }

        if (defaultFont == null)
        {
            defaultFont = new LanguageFont { characterWidth = textMesh.characterWidth, lineHeight = textMesh.lineHeight };
        }

        string language = MonoSingleton<MultiLanguageSetting>.Instance.CurrentLanguage;
        LanguageFont font = FindFont(language) ?? defaultFont;
        textMesh.characterWidth = font.characterWidth;
        textMesh.lineHeight = font.lineHeight;
        textMesh.Commit();
    }

    private LanguageFont FindFont(string language)
    {
        if (fonts == null)
        {
            return null;
        }
        for (int i = 0; i < fonts.Length; i++)
        {
            if (fonts[i] != null && fonts[i].language == language)
            {
                return fonts[i];
            }
        }
        return null;
    }
}
