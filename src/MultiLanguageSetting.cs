using System;
using System.Globalization;
using Evmevan;
using UnityEngine;

/// <summary>
/// The player's language choice. The choice is kept in PlayerPrefs; on first run it follows the
/// device's language when the game supports it, else English. setLanguageAsset makes the text
/// tables (Evmevan.Language) read the chosen language; SetLanguage changes the choice.
/// </summary>
public class MultiLanguageSetting : MonoSingleton<MultiLanguageSetting>
{
    private const string LANGUAGE_PREF_KEY = "Language";

    /// <summary>Language codes the game offers, as named by its text tables.</summary>
    public string[] supportedLanguages = { "en", "zh-Hant", "zh-Hans", "ja", "ko", "th", "es", "pt", "de", "fr", "ru", "id" };

    public string CurrentLanguage { get; private set; }

    protected override void init()
    {
        base.init();
        CurrentLanguage = Language.DefaultLanguage;
    }

    /// <summary>
    /// Applies the saved language, or on first run the device's, to the text tables.
    /// </summary>
    public void setLanguageAsset()
    {
        string language = PlayerPrefs.GetString(LANGUAGE_PREF_KEY, string.Empty);
        if (!IsSupported(language))
        {
            language = GetDeviceLanguage();
        }
        Apply(language);
    }

    /// <summary>
    /// Chooses a language (an unsupported code is ignored), saves the choice and applies it.
    /// </summary>
    public bool SetLanguage(string language)
    {
        if (!IsSupported(language))
        {
            return false;
        }

        PlayerPrefs.SetString(LANGUAGE_PREF_KEY, language);
        PlayerPrefs.Save();
        Apply(language);
        return true;
    }

    public bool IsSupported(string language)
    {
        return !string.IsNullOrEmpty(language) && Array.IndexOf(supportedLanguages, language) >= 0;
    }

    private void Apply(string language)
    {
        CurrentLanguage = language;
        Language.CurrentLanguage = language;
    }

    /// <summary>
    /// The supported code closest to the device culture: Chinese picks traditional or simplified
    /// by script or region, others match by their two-letter code; English when none matches.
    /// </summary>
    private string GetDeviceLanguage()
    {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        string twoLetter = culture.TwoLetterISOLanguageName;
        string candidate = twoLetter;

        if (twoLetter == "zh")
        {
            string name = culture.Name;
            bool traditional = name.Contains("Hant") || name.EndsWith("TW") || name.EndsWith("HK") || name.EndsWith("MO");
            candidate = traditional ? "zh-Hant" : "zh-Hans";
        }

        return IsSupported(candidate) ? candidate : Language.DefaultLanguage;
    }
}
