/*
 * Starts license retrieval for a license file path, and decrypts and checks a stored license file.
 * ReadLanvoRoLic returns a success flag, the parsed license and a status message; it succeeds when
 * the file exists, decrypts to JSON with a non-empty license key and no deactivation time, and its
 * expiry is in the future or can't be parsed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using LicenseManagerForRvt.Helpers;
using Newtonsoft.Json;

namespace LanvoRo.LicenseManager;

public static class ReadLicHelper
{
    public static async Task CheckDonateLicAsync()
    {
        await CheckLanvoRoLicense(AppConfig.Instance.Paths.DonateFilePath);
    }

    public static async Task CheckLanvoRoLicense(string licPath)
    {
        var licenseInitializer = new LicenseInitializer(licPath);
        await licenseInitializer.InitializeLicenseAsync();
    }

    public static (bool, LicenseInfo?) ReadLanvoRoLic(string licenseFilePath, out string message)
    {
        try
        {
            if (!File.Exists(licenseFilePath))
            {
                message = "License has expired!";
                return (false, null);
            }

            var licInfoJson = EncryptHelper.DecryptFileToString(licenseFilePath);
            var licInfo = JsonConvert.DeserializeObject<LicenseInfo>(licInfoJson);
            if (licInfo != null && !string.IsNullOrEmpty(licInfo.licenseKey))
            {
                if (!string.IsNullOrEmpty(licInfo.activationData.deactivated_at))
                {
                    message = "License is deactivated!";
                    return (false, licInfo);
                }

                // An expiry text DateTime.TryParse can't read skips this block and is treated as
                // active.
                if (DateTime.TryParse(licInfo.expiresAt, out var expiredDate))
                {
                    if (expiredDate > DateTime.Now)
                    {
                        message = "License is active!";
                        return (true, licInfo);
                    }

                    message = "License has expired!";
                    return (false, licInfo);
                }
                message = "License is active!";
                return (true, licInfo);
            }
        }
        catch (Exception e)
        {
            // Decryption or JSON errors are written to debug output and fall through to the
            // failure result below.
            Debug.WriteLine(e);
        }

        // Reached after an exception or when the license is null or has an empty key; these cases
        // report expired with no license.
        message = "License has expired!";
        return (false, null);
    }
}
