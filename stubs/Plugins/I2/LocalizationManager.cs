// Stand-in for I2 Localization: LocalizationManager, the languages and terms of the project's language source (the text
// resource I2Languages: a header "Term,English [en],Spanish [es]…" and a line a term, if the project ships one) and those
// it is given with SetLanguageAndCode; English at first. It raises OnLocalizeEvent when the language changes, and keeps the
// chosen language in PlayerPrefs, as the plug-in does, for the next start.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		public delegate void OnLocalizeCallback();

		private static readonly Dictionary<string, string> _languageCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { { "English", "en" } };
		private static readonly Dictionary<string, Dictionary<string, string>> _terms = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
		private static readonly string[] _rightToLeftCodes = { "ar", "he", "fa", "ur" };

		static LocalizationManager()
		{
			string[] lines = Resources.Load<TextAsset>("I2Languages")?.text.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToArray() ?? new string[0];
			string[] languages = lines.Length > 0 ? lines[0].Split(',').Skip(1).ToArray() : new string[0];
			for (int i = 0; i < languages.Length; i++)
			{
				string[] nameAndCode = languages[i].Split('[');
				languages[i] = nameAndCode[0].Trim();
				_languageCodes[languages[i]] = nameAndCode.Length > 1 ? nameAndCode[1].TrimEnd(']').Trim() : "";
				_terms[languages[i]] = new Dictionary<string, string>();
			}
			foreach (string[] cells in lines.Skip(1).Select(l => l.Split(',')))
				for (int i = 1; i < cells.Length && i <= languages.Length; i++)
					_terms[languages[i - 1]][cells[0]] = cells[i];
		}

		public static event OnLocalizeCallback OnLocalizeEvent;

		private const string LanguageKey = "I2Language";
		private static string _currentLanguage;

		public static string CurrentLanguage
		{
			get { return _currentLanguage ?? (_currentLanguage = PlayerPrefs.GetString(LanguageKey, "English")); }
			private set { PlayerPrefs.SetString(LanguageKey, _currentLanguage = value); }
		}

		public static bool IsRight2Left => _rightToLeftCodes.Contains(GetLanguageCode(CurrentLanguage).Split('-')[0]);

		public static string GetLanguageCode(string language)
		{
			return language != null && _languageCodes.TryGetValue(language, out string code) ? code : "";
		}

		public static string GetSupportedLanguage(string language)
		{
			return _languageCodes.Keys.FirstOrDefault(known => string.Equals(known, language, StringComparison.OrdinalIgnoreCase)) ?? "";
		}

		public static void SetLanguageAndCode(string language, string code)
		{
			_languageCodes[language] = code;
			if (CurrentLanguage == language)
				return;
			CurrentLanguage = language;
			OnLocalizeEvent?.Invoke();
		}

		internal static string GetTermTranslation(string term)
		{
			return _terms.TryGetValue(CurrentLanguage, out var terms) && term != null && terms.TryGetValue(term, out string translation) && translation.Length > 0 ? translation : term;
		}
	}
}
