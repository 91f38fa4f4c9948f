using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using LanvoRo.ThisApp;
using Newtonsoft.Json;

namespace LanvoRo.AutoSave {
    /// <summary>
    /// Deletes a document's old backups as the saved settings say.
    /// </summary>
    public class AutoCleanUp {
        // Revit's numbered backup of "<name>.rvt" is "<name>.0001.rvt" (".rfa" likewise).
        private static readonly Regex NumberedBackup = new Regex(@"^(.+)\.(\d{4})(\.(?:rvt|rfa))$", RegexOptions.IgnoreCase);

        public AutoCleanUp(string docPath) {
            string dataJson = File.ReadAllText(AppConfig.Instance.Paths.Settings);
            CleanUp(docPath, JsonConvert.DeserializeObject<AutoSaveJsonClass>(dataJson));
        }

        /// <summary>
        /// Keeps the NumberBackupFile newest numbered backups beside the model (CustomExt) and
        /// deletes the .dat / .rws files in its "&lt;name&gt;_backup" folder (DatExt / RwsExt).
        /// </summary>
        public static void CleanUp(string docPath, AutoSaveJsonClass settings) {
            string folder = Path.GetDirectoryName(docPath);
            if (settings.CustomExt) {
                foreach (string file in FindNumberedBackups(folder, SearchOption.TopDirectoryOnly, docPath).Skip(settings.NumberBackupFile))
                    File.Delete(file);
            }

            string backupFolder = Path.Combine(folder, Path.GetFileNameWithoutExtension(docPath) + "_backup");
            if (!Directory.Exists(backupFolder)) return;
            foreach (string file in Directory.GetFiles(backupFolder)) {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if ((settings.DatExt && ext == ".dat") || (settings.RwsExt && ext == ".rws"))
                    File.Delete(file);
            }
        }

        /// <summary>
        /// Revit's numbered backups in the folder, newest (highest number) first; with a model
        /// path only that model's own backups, never the model itself.
        /// </summary>
        public static List<string> FindNumberedBackups(string folder, SearchOption searchOption, string modelPath = null) {
            return Directory.GetFiles(folder, "*", searchOption)
                .Select(file => new { file, match = NumberedBackup.Match(Path.GetFileName(file)) })
                .Where(f => f.match.Success && (modelPath == null
                    || (string.Equals(f.match.Groups[1].Value, Path.GetFileNameWithoutExtension(modelPath), StringComparison.OrdinalIgnoreCase)
                        && string.Equals(f.match.Groups[3].Value, Path.GetExtension(modelPath), StringComparison.OrdinalIgnoreCase))))
                .OrderByDescending(f => f.match.Groups[2].Value)
                .Select(f => f.file)
                .ToList();
        }
    }
}
