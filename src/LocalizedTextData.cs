using System;
using Evmevan;

/// <summary>
/// A serializable localized text: the key and the sheet of the text tables it is read from
/// (the default sheet when none is set). GetText returns the text in the current language.
/// </summary>
[Serializable]
public class LocalizedTextData
{
    public string key;
    public string sheet;

    public string GetText()
    {
        return string.IsNullOrEmpty(sheet) ? Language.Get(key) : Language.Get(key, sheet);
    }
}
