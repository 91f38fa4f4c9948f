using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace LicenseManagerForRvt.Helpers;

public class LicenseApiService
{
    private readonly HttpClient _client = BaseInfo.CreateAuthorizedClient();

    /// <summary>
    /// Checks that the license server answers, by asking it to validate the key. Any HTTP answer,
    /// an error status included, counts as connected; only a network failure does not.
    /// </summary>
    public async Task<(bool connected, string message, string raw)> PingAsync(string key)
    {
        try
        {
            var response = await _client.GetAsync($"{BaseInfo.ApiBaseUrl}/licenses/validate/{Uri.EscapeDataString(key)}");
            var content = await response.Content.ReadAsStringAsync();
            return (true, "✅ Connected to the license server.", content);
        }
        catch (Exception ex)
        {
            return (false, $"❌ Cannot connect to the license server: {ex.GetBaseException().Message}", string.Empty);
        }
    }

    /// <summary>
    /// Activates the key for this instance (sent as the activation's label). On success the
    /// license comes back with the indented JSON; otherwise the license is null and the raw body
    /// (or the error message) comes back for the caller to read the server's error from.
    /// </summary>
    public async Task<(LicenseInfo License, string Json)> ActivateLicenseAsync(string key, string instance)
    {
        try
        {
            var response = await _client.GetAsync(
                $"{BaseInfo.ApiBaseUrl}/licenses/activate/{Uri.EscapeDataString(key)}?label={Uri.EscapeDataString(instance)}");
            var content = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode) return (null, content);

            var json = JObject.Parse(content);
            if ((bool?)json["success"] == true && json["data"] is JObject data)
            {
                return (data.ToObject<LicenseInfo>(), BaseInfo.FormatJson(content));
            }
            return (null, content);
        }
        catch (Exception ex)
        {
            return (null, ex.Message);
        }
    }
}
