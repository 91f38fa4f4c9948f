using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LicenseManagerForRvt.Helpers;

/// <summary>
/// Start-up check of the stored license against the server.
/// </summary>
public static class RetrieveLic
{
    /// <summary>
    /// Validates the stored license with the server and writes back what the server says of this
    /// machine's activation: its deactivation time, or that the license has expired. The file is
    /// left untouched when it is missing or unreadable, when the server cannot be reached and when
    /// the server says nothing about this machine.
    /// </summary>
    /// <param name="licPath">The encrypted license file.</param>
    /// <param name="licenseKey">The key to validate; empty means the key in the file.</param>
    public static async Task InitializeAsync(string licPath, string licenseKey)
    {
        try
        {
            if (!File.Exists(licPath)) return;
            var licInfo = JsonConvert.DeserializeObject<LicenseInfo>(EncryptHelper.DecryptFileToString(licPath));
            if (licInfo?.activationData == null) return;
            if (string.IsNullOrEmpty(licenseKey)) licenseKey = licInfo.licenseKey;
            if (string.IsNullOrEmpty(licenseKey)) return;

            // The ping is the server's validate answer for the key.
            var (connected, _, content) = await new LicenseApiService().PingAsync(licenseKey);
            if (!connected) return;

            var json = JObject.Parse(content);
            if ((bool?)json["success"] == true)
            {
                var activation = (json["data"]?["activationData"] as JArray)?
                    .FirstOrDefault(a => (string)a["token"] == licInfo.activationData.token);
                if (activation == null) return;
                licInfo.activationData.deactivated_at = (string)activation["deactivated_at"];
            }
            else if (json["data"]?["errors"]?["lmfwc_rest_license_expired"] is JArray { Count: > 0 })
            {
                // The server gives no date in a structured form: the license counts as expired
                // from this check on.
                licInfo.expiresAt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            else
            {
                return;
            }

            File.WriteAllText(licPath, EncryptHelper.EncryptString(JsonConvert.SerializeObject(licInfo, Formatting.Indented)));
        }
        catch (Exception e)
        {
            Debug.WriteLine(e);
        }
    }
}
