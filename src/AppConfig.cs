using System;
using System.Reflection;
using LanvoRo.LanvoRoConnect;

namespace LanvoRo
{
    /// <summary>
    /// Application-specific configuration.
    ///
    /// 1. CONFIGURE APP ID (Critical)
    ///    Obtain the App ID by searching your app name on the Autodesk App Store:
    ///    URL Format: https://apps.autodesk.com/RVT/en/Detail/Index?id={YOUR_APP_ID}
    /// </summary>
    public class AppConfig : AppConfigBase
    {
        /// <summary>
        /// Paths is built from this instance, so the base constructor must have set the folder
        /// properties before it runs; AppConfigBase's constructor always runs first.
        /// </summary>
        public LanvoRo.ThisApp.AppPaths Paths { get; }

        // 🔥 [1. BẮT BUỘC] ID và Tên App
        public override string AppId => "YOUR_APP_ID";
        public override string AppName => "AutoSaveNC";

        // Default Params
        protected static int CountWeb { get; set; } = 27;
        /// <summary>
        /// Ads are considered only when the use count exceeds CountWeb and is a multiple of
        /// TanSuatWeb, e.g. 30, 33, 36 with 27 and 3.
        /// </summary>
        protected static int TanSuatWeb { get; set; } = 3;
        protected int CountRating { get; set; } = 10;
        /// <summary>
        /// Rating prompt appears from the CountRating-th use on every TanSuatRating-th use, e.g.
        /// 10, 12, 14; a value of 0 would make the modulo throw.
        /// </summary>
        protected int TanSuatRating { get; set; } = 2;

        /// <summary>
        /// Reads the version of the assembly holding this code, which can differ from the calling
        /// add-in's assembly.
        /// </summary>
        public static string AssemVersion
            => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        // Constructor: Khởi tạo đường dẫn và thư mục chuẩn
        protected AppConfig()
        {
            Paths = new ThisApp.AppPaths(this);

            // Gọi hàm tạo thư mục tập trung
            AppInitializer.Initialize(Paths);
        }

        // 🔥 [2. BẮT BUỘC] Đăng ký Singleton
        public static AppConfig Instance { get; } = new AppConfig();
    }
}
