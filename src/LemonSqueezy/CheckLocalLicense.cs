/*
 * Decides offline whether a usable license exists by reading the cached activation response from
 * the configured path. The file passes when it parses and carries a key and its expiry, if
 * present, is still in the future, so a missing expiry counts as no limit. A missing file or any
 * exception yields false.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using System.Net.Http;
using System.Windows.Media;
using LanvoRo.LemonSqueezy;
using WpfColor = System.Windows.Media.Color;

namespace LanvoRo.LemonSqueezy
{
    public class CheckLocalLicense
    {
        /// <summary>
        /// Returns exactly the local file check, and nothing here contacts the server.
        /// </summary>
        public static bool CheckLicenseAndLogin()
        {
            if (IsLanvoRoLicenseValid())
            {
                return true;
            }
            return false;
        }

        private static bool IsLanvoRoLicenseValid()
        {
            return ReadLanvoRoLic(AppConfig.Instance.Paths.AccessLicenseLsFilePath);
        }

        private static bool ReadLanvoRoLic(string licenseFilePath)
        {
            try
            {
                if (!File.Exists(licenseFilePath)) return false;

                var json = File.ReadAllText(licenseFilePath);
                var licenseData = JsonConvert.DeserializeObject<LsActivateResponse>(json);

                if (licenseData != null && licenseData.LicenseKey.Key != null)
                {
                    if (licenseData.LicenseKey != null && licenseData.LicenseKey.ExpiresAt != null)
                    {
                        if (licenseData.LicenseKey.ExpiresAt < DateTime.UtcNow)
                        {
                            return false;
                        }
                    }
                    // Reached only with a key present and either no expiry or a future one.
                    return true;
                }
            }
            catch (Exception er)
            {
            }
            return false;
        }
    }
}
