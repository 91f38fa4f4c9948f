/*
 * Supplies the shared configuration for the add-in. Derived classes must provide the app id and
 * name, and may override the ribbon name, icon file name and site addresses. The constructor fixes
 * four folder paths from the location of the running assembly. The window icon is loaded only on
 * the first read of IconWindow. HelperPath, AppWeb and InstallerName are rebuilt from AppId or
 * AppName on every read.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace LanvoRo
{
    /// <summary>
    /// Base configuration class containing common URLs and logic.
    /// </summary>
    public abstract class AppConfigBase
    {
        // =========================================================
        // 1. DECLARATIONS
        // =========================================================
        
        /// <summary>
        /// 1. CONFIGURE APP ID (Critical)
        /// OBTAIN FROM: https://apps.autodesk.com/RVT/en/Detail/Index?id={YOUR_APP_ID}
        /// </summary>
        public abstract string AppId { get; }

        /// <summary>
        /// 2. CONFIGURE APP NAME (Critical)
        /// </summary>
        public abstract string AppName { get; }

        // =========================================================
        // 3. CONFIGURATION FIELDS (Defaults)
        // =========================================================
        public virtual string RibbonName => "LanvoRo";
        /// <summary>
        /// LoadIconSafe joins this name with ImageFolder, so the icon file must sit directly in the
        /// Image folder; a missing file gives a null icon, not an error.
        /// </summary>
        public virtual string IconFileName => "About.ico";
        /// <summary>
        /// The site addresses are virtual, so a derived configuration can replace any of them
        /// without touching the members that read them.
        /// </summary>
        public virtual string LanvoroWeb => "https://vendor.example/";
        public virtual string DonateWeb => "https://vendor.example/#don";
        public virtual string VersionWeb => "https://vendor.example/wp-json/vendor/data/";
        public virtual string LsHelp => "https://vendor.example/help/";

        // =========================================================
        // 4. PATH PROPERTIES & RESOURCES
        // =========================================================
        public string DllFolder { get; }
        /// <summary>
        /// These folders are get-only and set once in the constructor, so they cannot change after
        /// the configuration object is built.
        /// </summary>
        public string ResourcesFolder { get; }
        public string ImageFolder { get; }
        public string SettingFolder { get; }

        // Shared Windows Icon
        public BitmapImage IconWindow => _iconWindowLazy.Value;

        // =========================================================
        // 5. COMPUTED & HELPER PROPERTIES
        // =========================================================
        public string HelperPath => "https://apps.autodesk.com/RVT/en/Detail/HelpDoc?appId="
                                  + AppId + "&appLang=en&os=Win64";

        /// <summary>
        /// AppId is appended unescaped to the store detail-page address, so the store page follows
        /// whatever the derived class returns.
        /// </summary>
        public string AppWeb => "https://apps.autodesk.com/RVT/en/Detail/Index?id="
                              + AppId;

        /// <summary>
        /// For example, an AppName of "AutoSaveNC" yields "AutoSaveNC.msi".
        /// </summary>
        public string InstallerName => $"{AppName}.msi";

        // =========================================================
        // 6. PRIVATE FIELDS
        // =========================================================
        private readonly Lazy<BitmapImage> _iconWindowLazy;

        // =========================================================
        // 7. CONSTRUCTOR
        // =========================================================
        protected AppConfigBase()
        {
            // ---------------------------------------------------------
            // Initialize paths
            // ---------------------------------------------------------
            DllFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                ?? throw new DirectoryNotFoundException("Cannot find DLL directory.");

            // For example, a DLL in C:\Addins\App\bin gives C:\Addins\App\Resources. A DLL in a
            // drive root has no parent, so Resources is then placed inside the DLL folder itself.
            ResourcesFolder = Path.Combine(
                Directory.GetParent(DllFolder)?.FullName ?? DllFolder,
                "Resources");

            // Settings and images are both found under Resources, so moving Resources moves both.
            SettingFolder = Path.Combine(ResourcesFolder, "Setting");
            ImageFolder = Path.Combine(ResourcesFolder, "Image");

            // ---------------------------------------------------------
            // Lazy loading resources
            // ---------------------------------------------------------
            _iconWindowLazy = new Lazy<BitmapImage>(LoadIconSafe);
        }

        // =========================================================
        // 10. PRIVATE HELPER METHODS
        // =========================================================

        private BitmapImage LoadIconSafe()
        {
            // Any load or decode failure is swallowed here, so reading IconWindow never throws.
            try
            {
                string iconPath = Path.Combine(ImageFolder, IconFileName);
                // Lazy caches this null as well, so a missing icon is not retried until a new
                // configuration object is created.
                if (!File.Exists(iconPath)) return null;

                var uri = new Uri(iconPath, UriKind.Absolute);
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole file during EndInit, so the image file is not held open
                // afterwards.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = uri;
                image.EndInit();
                // A frozen image is read-only and can be used from any thread, which lets every
                // window share this one cached instance.
                image.Freeze();
                return image;
            }
            catch
            {
                return null;
            }
        }
    }
}
