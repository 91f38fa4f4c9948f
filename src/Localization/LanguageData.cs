using System.Collections.Generic;

namespace LanvoRo.Localization
{
    /// <summary>
    /// Texts for each language besides English, by language code and key; English is the default
    /// text each caller passes to TranslationManager.Translate. No job of this version shows a
    /// translated text, so the table holds no language.
    /// </summary>
    public static class LanguageData
    {
        public static readonly Dictionary<string, Dictionary<string, string>> Translations =
            new Dictionary<string, Dictionary<string, string>>();
    }
}
