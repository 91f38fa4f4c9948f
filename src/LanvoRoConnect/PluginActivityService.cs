using Autodesk.Revit.UI;
using LanvoRo.LicenseManager;
using LanvoRo.SendError;
using LanvoRo.Update;
using LanvoRo.WPF;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using LanvoRo.Auth;

namespace LanvoRo.LanvoRoConnect
{
    /// <summary>
    /// Deriving from AppConfig runs the base constructors again for every service, recomputing
    /// paths and re-checking folders on each command.
    /// </summary>
    public class PluginActivityService : AppConfig
    {
        // Use static HttpClient to reuse the connection pool (prevents Socket Exhaustion)
        private static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        
        // Static error container for ShowError class
        public static string ReportError = "No Error ♥";
        
        // NOTE: _doNotShowAgain shares a global state (Static) across the entire Add-in. 
        // The current implementation works correctly because only ONE button is triggered at a time.
        private static bool _doNotShowAgain = false;
        
        /// <summary>
        /// Static so the count persists across commands within one session; it is reloaded from
        /// file on every construction anyway.
        /// </summary>
        private static int _countLanvoRo;
        private readonly AuthService _authService; // Store the auth helper

        /// <summary>
        /// Every failure in the constructor is swallowed, so a command never fails because of usage
        /// tracking.
        /// </summary>
        public PluginActivityService(UIApplication uiapp, string commandName)
        {
            try
            {
                // 1. Initialize LicenseCheck module ( Must create before LoadUsageData to use API if needed )
                _authService = new AuthService(uiapp);

                // 2. Load local data
                LoadUsageData();

                // 3. Update count
                _countLanvoRo++;

                // 4. Save back to file (SYNC - Must be done on UI thread)
                SaveUsageData();

                // 5. Show Rate Window (Must be on UI thread)
                TryShowRatingBox();

                // 6. Prepare Data Payload (Capture UI data before switching threads)
                var analyticsPayload = new AnalyticsPayload
                {
                    // Capture static properties from AuthService
                    UserName = AuthService.UserName,
                    LoginUserId = AuthService.LoginUserId,
                    RvtVersion = AuthService.RvtVersion,
                    DocPath = AuthService.DocPath,
                    
                    CommandName = commandName,
                    AppVersion = AppConfig.AssemVersion,
                    AppName = AppConfig.Instance.AppName,
                    ReportError = ReportError,
                    CountLanvoRo = _countLanvoRo
                };

                // 7. Run background tasks (Analytics & Version Check)
                // We use Task.Run to ensure it runs off the UI thread
                Task.Run(() => ProcessBackgroundTasksAsync(analyticsPayload));
            }
            catch (Exception ex)
            {
                // Only Message is kept; the stack trace is lost here, unlike the background
                // handler.
                Debug.WriteLine("[LanvoRo Service Error]: " + ex.Message);
            }
        }

        /// <summary>
        /// Handles heavy operations directly in the background (Network, File IO).
        /// </summary>
        private async Task ProcessBackgroundTasksAsync(AnalyticsPayload data)
        {
            // Exceptions in the fire-and-forget task would otherwise go unobserved, so they are
            // caught and logged here.
            try
            {
                int cLanvoRo = data.CountLanvoRo;

                // --- TASK 1: Analytics ---
                if (cLanvoRo >= 10)
                {
                    // Analytics and the update check start only from the tenth use; the version
                    // check waits for analytics to finish.
                    await SendAnalyticsDataAsync(data);
                    
                    // --- TASK 2: Version Check ---
                    await CheckNewVersionAsync(cLanvoRo);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"[LanvoRo Background Error]: {ex}");
            }
        }

        #region Logic Methods

        /// <summary>
        /// Runs on the calling thread and blocks it with a modal dialog.
        /// </summary>
        private void TryShowRatingBox()
        {
            // Show rating window if not suppressed and appropriate count
            if (!_doNotShowAgain && _countLanvoRo >= CountRating && (_countLanvoRo % TanSuatRating) == 0)
            {
                var ratingWindow = new RatingBox(
                    AppConfig.Instance.ImageFolder,
                    AppConfig.Instance.AppWeb);

                ratingWindow.ShowDialog();

                // Closing the window without voting or choosing never leaves the prompt active, so
                // it returns at the next qualifying count.
                if (ratingWindow.Vote || ratingWindow.Never)
                {
                    _doNotShowAgain = true;
                    SaveUsageData();
                }
            }
        }

        private async Task SendAnalyticsDataAsync(AnalyticsPayload data)
        {
            // Combining name parts
            string appNameCombined = $"{data.AppName}/ {data.CommandName}";

            // Initialize Service Instance (Allows multiple concurrent sends)
            var sender = new SpreadSheetConnector(AppName, DllFolder);
            // Runs synchronously despite the async signature; the Task.CompletedTask await below
            // adds no real asynchrony.
            sender.SendDataSheet(data.UserName, data.LoginUserId, data.RvtVersion, $"{appNameCombined}-{data.AppVersion}", data.Features, data.ReportError, data.DocPath, data.CountLanvoRo);

            await Task.CompletedTask;
        }

        private async Task CheckNewVersionAsync(int currentCount)
        {
            // Use await for asynchronous ping check
            bool isWebAvailable = await IsWebsiteAvailableAsync(AppConfig.Instance.VersionWeb);
            
            // An unreachable version endpoint skips both the update check and ads.
            if (!isWebAvailable) return;

            // Start version check
            var checkUpdate = new CheckUpdate();
            // Called from the background thread, so anything it shows runs off the UI thread.
            checkUpdate.CheckUpdateMt(
                            AppConfig.Instance.AppId,
                            AppConfig.Instance.VersionWeb,
                            AppConfig.AssemVersion,
                            AppConfig.Instance.AppWeb);

            // Show Ad logic
            if (currentCount > CountWeb && (currentCount % TanSuatWeb) == 0)
            {
                // 1. Check license and login
                bool isBuyer = _authService.CheckLicenseAndLogin();

                // Licensed users return before the ad; an unlicensed result includes any failure
                // inside CheckLicenseAndLogin.
                if (isBuyer)
                {
                    // Buyer: Suppress Ad
                    return;
                }

                // 2. Show Ad
                new Adsense("Adsense", AppConfig.Instance.VersionWeb);
            }
        }
        
        // Helper private class for passing data safely
        private class AnalyticsPayload
        {
            public string UserName { get; set; }
            public string LoginUserId { get; set; }
            public string RvtVersion { get; set; }
            /// <summary>
            /// Values are copied on the UI thread so the background task never reads Revit API
            /// state.
            /// </summary>
            public string DocPath { get; set; } // Captured safely on Main Thread
            public string CommandName { get; set; }
            public string AppVersion { get; set; }
            public string AppName { get; set; }
            /// <summary>
            /// Features is never assigned, so it is always sent as null.
            /// </summary>
            public string Features { get; set; }
            public string ReportError { get; set; }
            public int CountLanvoRo { get; set; }
        }

        #endregion

        #region Core Helper Methods

        /// <summary>
        /// Any status outside 200–299, a timeout after 10 seconds, or a network error counts as
        /// unavailable.
        /// </summary>
        private static async Task<bool> IsWebsiteAvailableAsync(string url)
        {
            // Use HttpClient in an async manner instead of blocking the thread with .Result
            try
            {
                // Disposing the response frees the pooled connection for the shared client.
                using (HttpResponseMessage response = await _httpClient.GetAsync(url))
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch
            {
                // Connection error, timeout, or domain not found -> unavailable
                return false;
            }
        }

        /// <summary>
        /// Writes both the counter and the suppression flag, so it must run after either changes.
        /// </summary>
        private static void SaveUsageData()
        {
            try
            {
                var data = new UsageData
                {
                    DoNotShowAgain = _doNotShowAgain,
                    CountLanvoRo = _countLanvoRo
                };

                string json = JsonConvert.SerializeObject(data, Formatting.Indented);
                
                // Ensure parent folder exists
                string dir = Path.GetDirectoryName(AppConfig.Instance.Paths.RateUsFilePath);
                // GetDirectoryName returns null or empty for a bare file name; creating a folder
                // is skipped then.
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // Overwrites the whole file; failures are only logged, so the count may not
                // advance on disk.
                File.WriteAllText(AppConfig.Instance.Paths.RateUsFilePath, json);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }

        private static void LoadUsageData()
        {
            try
            {
                // First run has no file; the static values stay as they are, which is 0 and false
                // at process start.
                if (!File.Exists(AppConfig.Instance.Paths.RateUsFilePath)) return;

                string json = File.ReadAllText(AppConfig.Instance.Paths.RateUsFilePath);
                // A file containing "null" deserializes to null, leaving the current values
                // unchanged.
                var data = JsonConvert.DeserializeObject<UsageData>(json);

                if (data != null)
                {
                    _doNotShowAgain = data.DoNotShowAgain;
                    _countLanvoRo = data.CountLanvoRo;
                }
            }
            catch
            {
                // Ignore errors (file corrupted or locked) and use default value
                _doNotShowAgain = false;
                // A corrupt file resets the count, restarting the rating and analytics thresholds.
                _countLanvoRo = 0;
            }
        }

        /// <summary>
        /// Property names are the JSON keys on disk; renaming them drops saved values.
        /// </summary>
        private class UsageData
        {
            public bool DoNotShowAgain { get; set; }
            public int CountLanvoRo { get; set; }
        }

        #endregion
    }
}
