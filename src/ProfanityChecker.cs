using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Checks player names against the word list shipped in Resources (Data/ProfanityWords). Names
/// are compared in lower case with common look-alike digits and symbols read as letters
/// ("5h1t" reads "shit"); words matched anywhere also match with runs of one letter squeezed
/// ("fuuuck" matches "fuck").
/// </summary>
public class ProfanityChecker : MonoSingleton<ProfanityChecker>
{
    public string wordListPath = "Data/ProfanityWords";

    /// <summary>Words that match anywhere in the name, spaces and symbols removed.</summary>
    private readonly List<string> anywhereWords = new List<string>();
    /// <summary>Words that match only a whole word of the name.</summary>
    private readonly HashSet<string> wholeWords = new HashSet<string>();

    protected override void init()
    {
        base.init();
        var asset = Resources.Load(wordListPath) as TextAsset;
        if (asset == null)
        {
            Debug.LogWarning("ProfanityChecker: word list not found at " + wordListPath);
            return;
        }
        LoadWords(asset.text);
    }

    /// <summary>
    /// Replaces the words with those of a list in the shipped format (one a line, "#" comments,
    /// "=" for whole-word entries).
    /// </summary>
    public void LoadWords(string list)
    {
        anywhereWords.Clear();
        wholeWords.Clear();
        foreach (string rawLine in list.Split('\n'))
        {
            string line = rawLine.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            bool wholeWordOnly = line.StartsWith("=");
            string word = Normalize(wholeWordOnly ? line.Substring(1) : line);
            if (word.Length == 0)
            {
                continue;
            }
            if (wholeWordOnly)
            {
                wholeWords.Add(word);
            }
            else
            {
                anywhereWords.Add(word);
            }
        }
    }

    /// <summary>
    /// True when the text holds a listed word.
    /// </summary>
    public bool CheckProfanity(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }

        string normalized = Normalize(text);

        // Whole words: the text split on everything that is not a letter.
        var word = new StringBuilder();
        var letters = new StringBuilder();
        foreach (char c in normalized + " ")
        {
            if (char.IsLetter(c))
            {
                word.Append(c);
                letters.Append(c);
            }
            else if (word.Length > 0)
            {
                string w = word.ToString();
                if (wholeWords.Contains(w))
                {
                    return true;
                }
                word.Length = 0;
            }
        }

        // Anywhere: letters only, with repeated letters squeezed too.
        string joined = letters.ToString();
        string squeezed = Squeeze(joined);
        foreach (string bad in anywhereWords)
        {
            if (joined.Contains(bad) || squeezed.Contains(Squeeze(bad)))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Lower case, with look-alike digits and symbols read as the letters they copy.</summary>
    private static string Normalize(string text)
    {
        var sb = new StringBuilder(text.Length);
        foreach (char c in text.ToLowerInvariant())
        {
            switch (c)
            {
                case '0': sb.Append('o'); break;
                case '1': case '!': case '|': sb.Append('i'); break;
                case '3': sb.Append('e'); break;
                case '4': case '@': sb.Append('a'); break;
                case '5': case '$': sb.Append('s'); break;
                case '7': case '+': sb.Append('t'); break;
                case '8': sb.Append('b'); break;
                case '9': sb.Append('g'); break;
                default: sb.Append(c); break;
            }
        }
        return sb.ToString();
    }

    /// <summary>Collapses each run of one letter to a single letter.</summary>
    private static string Squeeze(string text)
    {
        var sb = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            if (sb.Length == 0 || sb[sb.Length - 1] != c)
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }
}
