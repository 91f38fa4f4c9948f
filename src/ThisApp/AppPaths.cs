/*
 * Builds every file and folder path the app uses under the user's LocalApplicationData\LanvoRo
 * tree. Each path is recomputed on each access from AppConfigBase's AppName and AppId. It writes
 * nothing to disk, except that TempFamily creates its folder.
 */
using System;
using System.IO;

namespace LanvoRo.ThisApp
{   
    public class AppPaths
    {
        /// <summary>
        /// Supplies AppName and AppId, which pick the per-app folders. Changing either on the
        /// config moves every dependent path.
        /// </summary>
        private readonly AppConfigBase _config;

        public AppPaths(AppConfigBase config)
        {
            _config = config;
        }

        public string LocalAppDataPath =>
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        /// <summary>
        /// Language and About live directly under LanvoRo, so every app that uses this class shares
        /// them.
        /// </summary>
        public string LanvoRoPath => Path.Combine(LocalAppDataPath, "LanvoRo");
        public string AboutPath => Path.Combine(LanvoRoPath, "About");
        public string LanguagePath => Path.Combine(LanvoRoPath, "Language");
        /// <summary>
        /// Each app gets its own subfolder named by AppName, e.g.
        /// LocalAppData\LanvoRo\&lt;AppName&gt;. Most file paths below sit inside it.
        /// </summary>
        public string AppFolderPath => Path.Combine(LanvoRoPath, _config.AppName);

        public const string LicenseFileName = "LanvoRoKey.json";
        public const string DonateFileName = "Donate.json";
        public const string TrialFileName = "LanvoRoTrial.json";
        public const string AutodeskLicFileName = "AutodeskLic.json";
        public const string RateUsFileName = "rateus.json";
        public const string LanguageFileName = "language.json";

        /// <summary>
        /// Licences are grouped under About by AppId rather than by AppName. For example, an AppId
        /// of "X" gives ...\LanvoRo\About\X\LanvoRoKey.json.
        /// </summary>
        public string LicenseFolderPath => Path.Combine(AboutPath, _config.AppId);
        /// <summary>
        /// The Donate folder is shared by all apps, not split per app.
        /// </summary>
        public string DonateFolderPath => Path.Combine(AboutPath, "Donate Apps");

        public string RateUsFilePath => Path.Combine(AppFolderPath, RateUsFileName);

        public string LanguageFilePath => Path.Combine(LanguagePath, LanguageFileName);
        public string DonateFilePath => Path.Combine(DonateFolderPath, DonateFileName);
        public string AccessLicenseLsFilePath => Path.Combine(LicenseFolderPath, LicenseFileName);
        public string LogPath => Path.Combine(AppFolderPath, "Logs");
        public string SortSettingsPath => Path.Combine(AppFolderPath, "sort_settings.json");

        /// <summary>
        /// Puts a bare file name inside the per-app folder. For example, with AppName "Tool",
        /// "settings.json" becomes LocalAppData\LanvoRo\Tool\settings.json.
        /// </summary>
        private string FilePath(string fileName) => Path.Combine(AppFolderPath, fileName);

        public string ExportExcelPath => FilePath("ExportExcelPath.json");
        public string CheckedSchedulesPath => FilePath("CheckedSchedulesPath.json");
        public string LogFilePath => FilePath("LanvoRoLog.txt");

        public string DynamicDataSettingsPath => FilePath("DynamicDataSettingsPath.json");

        public string ExcelImageJsonPath => FilePath("excelImage.json");

        /// <summary>
        /// The caller passes a name without an extension and ".jpg" is appended, so "logo" maps to
        /// ...\&lt;AppName&gt;\logo.jpg.
        /// </summary>
        public string ExcelImagePath(string imageName) => FilePath(imageName + ".jpg");

        public string FormulaFilePath => FilePath("FormulaFile.json");

        /// <summary>
        /// This file is read by BgRun for the stopwatch duration and its on/off flag.
        /// </summary>
        public string BoxSetup => FilePath("TimeBoxSetup.json");

        public string RenameFamilyJson => FilePath("RenameFamilyInProject.json");

        public string Settings => FilePath("settings.json");

        /// <summary>
        /// This file is rewritten at each Revit startup by RibbonApp.
        /// </summary>
        public string BgRunning => FilePath("setBg.json");

        public string ImageList => FilePath("ImageList.json");

        public string ElementList => FilePath("ElementList.json");

        public string ImportedList => FilePath("ImportedList.json");

        public string LevelList => FilePath("LevelList.json");

        public string LinkList => FilePath("LinkList.json");

        public string RoomList => FilePath("RoomList.json");

        public string ViewList => FilePath("ViewList.json");

        public string ViewScheduleList => FilePath("ViewScheduleList.json");

        public string ViewSectionList => FilePath("ViewSectionList.json");

        public string ViewSheetList => FilePath("ViewSheetList.json");

        public string ViewThreeDList => FilePath("ViewThreeDList.json");

        /// <summary>
        /// Every read calls Directory.CreateDirectory, which creates the folder and its missing
        /// parents if needed and otherwise just returns the existing folder.
        /// </summary>
        public DirectoryInfo TempFamily => Directory.CreateDirectory(FilePath("TempFamily"));
    }
}
