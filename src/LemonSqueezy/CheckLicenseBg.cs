/*
 * Reads the cached license activation response from disk. If its expiry time has passed, it
 * deletes the file; otherwise it starts a remote validation that either rewrites or deletes that
 * file. BackgroundLicenseCheckAsync does only local checks before handing the key and instance id
 * to SilentValidateLemonSqueezyAsync without awaiting it, so it returns before the HTTP round trip
 * finishes. Both methods swallow every exception and report nothing to the caller.
 */
using LanvoRo.LemonSqueezy;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace LanvoRo.LemonSqueezy
{
    public class CheckLicenseBg
    {
        public static async Task BackgroundLicenseCheckAsync()
        {
            try
            {
                string licensePath = AppConfig.Instance.Paths.AccessLicenseLsFilePath;
                if (!File.Exists(licensePath)) return;

                var json = File.ReadAllText(licensePath);
                var licenseData = JsonConvert.DeserializeObject<LsActivateResponse>(json);

                // A license with no expiry date returns here, so it is never revalidated remotely.
                if (licenseData?.LicenseKey?.ExpiresAt == null) return;

                // An expired license file is deleted outright, with no server call.
                if (licenseData.LicenseKey.ExpiresAt < DateTime.UtcNow)
                {
                    File.Delete(licensePath);
                    return;
                }

                string key = licenseData.LicenseKey?.Key;
                string instanceId = licenseData.Instance?.Id;

                if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(instanceId))
                {
                    // The task is discarded rather than awaited, so this method completes once the
                    // request has started, and any error inside it is swallowed there.
                    _ = SilentValidateLemonSqueezyAsync(key, instanceId, licensePath);
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Posts the key and instance id as form fields to the validate endpoint and keeps or
        /// removes the local file depending on the reply.
        /// </summary>
        private static async Task SilentValidateLemonSqueezyAsync(string licenseKey, string instanceId, string licensePath)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var values = new Dictionary<string, string>
                    {
                        { "license_key", licenseKey },
                        { "instance_id", instanceId }
                    };
                    var content = new FormUrlEncodedContent(values);
                    var response = await client.PostAsync("https://api.lemonsqueezy.com/v1/licenses/validate", content);

                    var resultString = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<LsActivateResponse>(resultString);

                    // A null result or a parsed reply with Valid false deletes the file, whereas a
                    // network failure throws before this point and leaves the file in place.
                    if (result != null && result.Valid)
                    {
                        // Storing the raw reply keeps the LsActivateResponse shape that both
                        // license readers parse back.
                        File.WriteAllText(licensePath, resultString);
                    }
                    else
                    {
                        File.Delete(licensePath);
                    }
                }
            }
            catch {  }
        }
    }
}
