using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LicenseManagerForRvt.Helpers;

public static class BaseInfo
{
    /// <summary>
    /// REST base of the license server, without a trailing slash; callers append
    /// "/licenses/...". Settable so that a run or a test can point it at another server.
    /// </summary>
    public static string ApiBaseUrl { get; set; } = "https://vendor.example/wp-json/lmfwc/v2";

    private const string ConsumerKey = "YOUR_CONSUMER_KEY";
    private const string ConsumerSecret = "YOUR_CONSUMER_SECRET";

    /// <summary>
    /// The server takes the REST consumer key and secret as basic authentication.
    /// </summary>
    public static HttpClient CreateAuthorizedClient()
    {
        var client = new HttpClient();
        var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{ConsumerKey}:{ConsumerSecret}"));
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);
        return client;
    }

    /// <summary>
    /// Indents JSON for the log box; text that is not JSON comes back unchanged.
    /// </summary>
    public static string FormatJson(string json)
    {
        try
        {
            return JToken.Parse(json).ToString(Formatting.Indented);
        }
        catch
        {
            return json;
        }
    }
}
