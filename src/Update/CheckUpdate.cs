using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Windows;
using LanvoRo.LanvoRoMessageBox;
using Newtonsoft.Json;

namespace LanvoRo.Update
{
    /// <summary>
    /// Compares the running version with the latest one published at the version address and
    /// offers to open the app's page when a newer one is out.
    /// </summary>
    public class CheckUpdate
    {
        /// <summary>
        /// Blocks the calling thread while the version list downloads; callers run it off the UI
        /// thread. A failed download or an unreadable list throws to the caller.
        /// </summary>
        public void CheckUpdateMt(string appId, string versionWeb, string currentVersion, string appWeb)
        {
            string newVersion = GetNewVersion(appId, versionWeb, currentVersion);
            if (newVersion == null) return;

            OfferUpdate(newVersion, currentVersion, appWeb);
        }

        /// <summary>
        /// The version list is one JSON object that maps each app id to its latest version, e.g.
        /// { "1234567890": "1.2.0.0" }. Returns that version when it is newer than currentVersion
        /// (System.Version order, so "1.10" is newer than "1.9"); null when it is not or when the
        /// list has no entry for appId.
        /// </summary>
        public string GetNewVersion(string appId, string versionWeb, string currentVersion)
        {
            string json;
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                json = client.DownloadString(versionWeb);
            }

            var versions = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
            if (versions == null || !versions.TryGetValue(appId, out string latest)) return null;

            return new Version(latest) > new Version(currentVersion) ? latest : null;
        }

        private static void OfferUpdate(string newVersion, string currentVersion, string appWeb)
        {
            var result = MyMsgBox.Show(
                $"A new version {newVersion} is available (installed: {currentVersion}).\n\nOpen the download page?",
                "LanvoRo Update", MessageBoxButton.YesNo, MessageBoxImage.Information);
            if (result == MessageBoxResult.Yes)
            {
                Process.Start(new ProcessStartInfo { FileName = appWeb, UseShellExecute = true });
            }
        }
    }
}
