// Stand-in for the maker's SDK (Evmevan): Language, localized text read from a JSON table under Resources.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Evmevan
{
	/// <summary>
	/// Localized text by key and sheet. The table for a language is the text asset
	/// Resources/Localization/&lt;language&gt;.json, shaped { "Sheet": { "key": "text" } }; a key missing
	/// there is looked up in the English table, and failing that the key itself is returned.
	/// </summary>
	public static class Language
	{
		public const string DefaultSheet = "Game";
		public const string DefaultLanguage = "en";

		private static readonly Dictionary<string, Dictionary<string, Dictionary<string, string>>> tables =
			new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
		private static string currentLanguage = DefaultLanguage;

		/// <summary>The language code whose table Get reads first (e.g. "en").</summary>
		public static string CurrentLanguage
		{
			get { return currentLanguage; }
			set { currentLanguage = string.IsNullOrEmpty(value) ? DefaultLanguage : value; }
		}

		public static string Get(string key, string sheet = DefaultSheet)
		{
			if (string.IsNullOrEmpty(key)) return key;
			string text;
			if (TryGet(currentLanguage, sheet, key, out text) || TryGet(DefaultLanguage, sheet, key, out text)) return text;
			return key;
		}

		private static bool TryGet(string language, string sheet, string key, out string text)
		{
			text = null;
			Dictionary<string, string> entries;
			return Table(language).TryGetValue(sheet ?? DefaultSheet, out entries) && entries.TryGetValue(key, out text);
		}

		private static Dictionary<string, Dictionary<string, string>> Table(string language)
		{
			// Keyed by the resource folder too, so a host or test that points Resources elsewhere gets fresh tables.
			string cacheKey = Resources.RootPath + "|" + language;
			Dictionary<string, Dictionary<string, string>> table;
			if (!tables.TryGetValue(cacheKey, out table))
			{
				TextAsset asset = Resources.Load<TextAsset>("Localization/" + language);
				table = asset == null ? null : JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(asset.text);
				table = table ?? new Dictionary<string, Dictionary<string, string>>();
				tables[cacheKey] = table;
			}
			return table;
		}
	}
}
