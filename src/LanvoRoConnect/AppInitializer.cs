using System.IO;

namespace LanvoRo.LanvoRoConnect
{
    /// <summary>
    /// Responsible for checking and creating the required application directory structure 
    /// defined in <see cref="ThisApp.AppPaths"/> during startup.
    /// </summary>
    public static class AppInitializer
    {
        /// <summary>
        /// Initializes the application by ensuring all necessary folders exist.
        /// </summary>
        /// <param name="paths">The AppPaths configuration object.</param>
        public static void Initialize(ThisApp.AppPaths paths)
        {
            // Runs from the AppConfig constructor, so any exception here surfaces when
            // AppConfig.Instance is first touched.
            EnsureFoldersExist(paths);
        }

        /// <summary>
        /// Checks the existence of critical path members and creates the corresponding directories if they are missing.
        /// </summary>
        private static void EnsureFoldersExist(ThisApp.AppPaths paths)
        {
            // 1. Main data path (AppPaths.LanvoRoPath)
            CreateIfNotExist(paths.LanvoRoPath);

            // 2. App Name folder (AppPaths.AppFolderPath)
            CreateIfNotExist(paths.AppFolderPath);

            // 3. Info folder (AppPaths.AboutPath)
            CreateIfNotExist(paths.AboutPath);

            // 4. Language folder (AppPaths.LanguagePath)
            CreateIfNotExist(paths.LanguagePath);

            // 6. License folder (AppPaths.LicenseFolderPath)
            CreateIfNotExist(paths.LicenseFolderPath);

            // 7. Donate folder (AppPaths.DonateFolderPath)
            CreateIfNotExist(paths.DonateFolderPath);

            // 8. Log folder (AppPaths.LogPath)
            CreateIfNotExist(paths.LogPath);
        }

        /// <summary>
        /// Helper function: Checks if a path exists and creates it if not.
        /// </summary>
        private static void CreateIfNotExist(string path)
        {
            // Directory.CreateDirectory already tolerates an existing folder and creates missing
            // parents, so order among these paths does not matter.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
    }
}
