/*
 * Saves the chosen UI language as a small JSON object at the configured language-file path and
 * reads it back; both methods swallow every exception, so a bad path or corrupt file never throws
 * to the caller.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace LanvoRo.Localization
{
    public class LanguageSettings
    {
        public string SelectedLanguage { get; set; } = "en-US";
    }

    public static class LanguageConfigHelper
    {
        public static void SaveLanguage(string language)
        {
            try
            {
                string path = AppConfig.Instance.Paths.LanguageFilePath;
                string directory = Path.GetDirectoryName(path);
                // File.WriteAllText does not create missing folders, so the parent directory is
                // made first.
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                var settings = new LanguageSettings { SelectedLanguage = language };
                string json = JsonConvert.SerializeObject(settings, Formatting.Indented);
                File.WriteAllText(path, json);
            }
            catch (Exception) { }
        }

        public static string LoadLanguage()
        {
            try
            {
                string path = AppConfig.Instance.Paths.LanguageFilePath;
                if (File.Exists(path))
                {
                    string json = File.ReadAllText(path);
                    var settings = JsonConvert.DeserializeObject<LanguageSettings>(json);
                    // A file whose JSON is null, or whose language value is null, yields en-US.
                    return settings?.SelectedLanguage ?? "en-US";
                }
            }
            catch (Exception) { }
            // A missing file or any read or parse error ends here, returning an empty string
            // rather than en-US.
            return string.Empty;
        }
    }
}
