/*
 * Holds the active language's strings in one static dictionary that LoadLanguage refills from
 * LanguageData.Translations and Translate reads. Until LoadLanguage runs, or after it runs with an
 * unknown code, every key falls back.
 */
using System.Collections.Generic;

namespace LanvoRo.Localization
{
    public static class TranslationManager
    {
        private static readonly Dictionary<string, string> _currentDictionary = new Dictionary<string, string>();

        public static string Translate(string key, string defaultValue = "")
        {
            // Lookup order is a stored translation, then a non-empty defaultValue, then the key in
            // brackets, so Translate("Ok") with no entry yields "[Ok]". A null or empty key
            // returns defaultValue as is.
            if (string.IsNullOrEmpty(key)) return defaultValue;

            if (_currentDictionary.TryGetValue(key, out string translatedText))
            {
                return translatedText;
            }

            return !string.IsNullOrEmpty(defaultValue) ? defaultValue : $"[{key}]";
        }

        public static void LoadLanguage(string languageCode)
        {
            // Cleared first, so an unknown language code leaves the dictionary empty rather than
            // keeping the previous language's entries.
            _currentDictionary.Clear();

            if (string.IsNullOrEmpty(languageCode))
            {
                languageCode = "en-US";
            }

            if (LanguageData.Translations.TryGetValue(languageCode, out var dict))
            {
                foreach (var item in dict)
                {
                    _currentDictionary[item.Key] = item.Value;
                }
            }
        }
    }
}
