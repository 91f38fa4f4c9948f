/*
 * Drives a WPF window that checks a license key against a remote license API and manages its
 * machine activations. On load it pings the server and, if the key box is not empty, validates.
 * Validation, deactivating one or all activations, and reactivation send GET requests through an
 * authorized HttpClient and put the raw response in the log. Each successful action then fills two
 * grids from a validation result: activation counts, and activation records sorted newest first.
 * The static remaining count from that result gates reactivation, and the local license read at
 * construction blocks deactivating this PC's own token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using LicenseManagerForRvt.Helpers;
using LanvoRo.LanvoRoMessageBox;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanvoRo.LicenseManager;

public partial class ValidationWd
{
    /// <summary>
    /// Static, so every instance of the window shares it; it is null until a validation returns
    /// license data, and stays null when either count is missing because int? subtraction with a
    /// null gives null.
    /// </summary>
    private static int? _remainingCount = null;
    private readonly LicenseApiService _apiService = new();
    private readonly HttpClient _client;
    /// <summary>
    /// Decrypted local license file, or null when it can't be read; only its activation token is
    /// used, to recognise this machine's activation.
    /// </summary>
    private readonly LicenseInfo _licInfo;

    public ValidationWd()
    {
        InitializeComponent();
        Icon = AppConfig.Instance.IconWindow;
        _client = BaseInfo.CreateAuthorizedClient();
        _licInfo = ReadLic();
    }

    /// <summary>
    /// Pings with the trimmed key and writes the server's message to the status label; the flag it
    /// returns decides whether the load handler goes on to validate.
    /// </summary>
    private async Task<bool> CheckPing()
    {
        txtStatus.Text = "Connecting...";
        var (success, message, rawJson) = await _apiService.PingAsync(txtLicenseKey.Text.Trim());
        txtStatus.Text = message;
        return success;
    }

    private async void ValidationWd_OnLoaded(object sender, RoutedEventArgs e)
    {
        // Auto-validation happens only when the ping succeeds and the key box holds non-blank
        // text.
        if (!(await CheckPing())) return;
        if (!string.IsNullOrEmpty(txtLicenseKey.Text.Trim()))
        {
            // Calling the click handler directly gives the same panel disabling and result display
            // as a manual click.
            btnValidate_Click(sender, e);
        }
    }

    private async void btnValidate_Click(object sender, RoutedEventArgs e)
    {
        // The lambda ignores the machine name passed as its second argument; validation needs only
        // the key.
        await HandleLicenseActionAsync("validate", async (key, instance) => await ValidateLicenseAsync(key),
            "✅ License validation successful!", "❌ License invalid or server error.");
    }

    /// <summary>
    /// Rejects a blank key, then disables ControlPanel for the duration of the call so no second
    /// action can start, runs apiCall with the key and machine name, and shows either the license
    /// data or an error text pulled from the returned JSON. The finally block re-enables the panel
    /// even when the call throws.
    /// </summary>
    private async Task HandleLicenseActionAsync(string action,
        Func<string, string, Task<(ValidateLicenseInfo?, List<ActivationData>, string)>> apiCall,
        string successMessage, string failureMessage)
    {
        var key = txtLicenseKey.Text.Trim();
        if (string.IsNullOrEmpty(key))
        {
            txtStatus.Text = "⚠️ Please enter a license key.";
            return;
        }

        var instance = Environment.MachineName;
        try
        {
            ControlPanel.IsEnabled = false;
            txtStatus.Text = $"Processing {action}...";

            var (license, activationList, json) = await apiCall(key, instance);
            txtLog.Text = json;
            if (license != null)
            {
                ShowLicenseInfo(license);
                // For example, a maximum of 5 with 2 used leaves 3; a maximum of 3 with 3 used
                // leaves 0, which blocks reactivation.
                _remainingCount = license.TimesActivatedMax - license.TimesActivated;
                // A created_at that doesn't parse leaves dt at DateTime.MinValue, so such records
                // sort last.
                dgActivationData.ItemsSource = activationList.OrderByDescending(a =>
                {
                    DateTime.TryParse(a.created_at, out var dt);
                    return dt;
                }).ToList();
                txtStatus.Text = successMessage;
            }
            else
            {
                // Without a license, json holds the raw error body, an exception message or a
                // parse-error note, so non-JSON text falls back to failureMessage.
                txtStatus.Text = ExtractErrorMessage(json, failureMessage);
            }
        }
        catch (Exception ex)
        {
            txtStatus.Text = $"⚠️ Error: {ex.Message}";
        }
        finally
        {
            ControlPanel.IsEnabled = true;
        }
    }

    private void ShowLicenseInfo(ValidateLicenseInfo license)
    {
        var infoList = new List<KeyValuePair<string, string>>();
        // Missing counts are shown as "0" rather than left blank.
        infoList.Add(new KeyValuePair<string, string>("Times Activated", license.TimesActivated?.ToString()?? "0"));
        infoList.Add(new KeyValuePair<string, string>("Max Activations", license.TimesActivatedMax?.ToString()?? "0"));
        
        dgLicenseInfo.ItemsSource = infoList;
    }

    /// <summary>
    /// Returns the first message under data.errors, trying the data-error key before the expired
    /// key. For example {"data":{"errors":{"lmfwc_rest_license_expired":["Expired"]}}} returns
    /// "Expired". Non-JSON input, a missing errors node or empty arrays all return defaultMessage.
    /// </summary>
    private static string ExtractErrorMessage(string json, string defaultMessage)
    {
        try
        {
            var data = JObject.Parse(json);
            var errors = data["data"]?["errors"];
            if (errors == null) return defaultMessage;

            string[] errorKeys = ["lmfwc_rest_data_error", "lmfwc_rest_license_expired"];
            foreach (var key in errorKeys)
            {
                if (errors[key] is JArray { Count: > 0 } arr)
                {
                    return arr[0]?.ToString() ?? defaultMessage;
                }
            }
        }
        catch
        {
        }

        return defaultMessage;
    }

    /// <summary>
    /// Transport exceptions don't escape; they come back as a null license, an empty list and the
    /// exception message.
    /// </summary>
    private async Task<(ValidateLicenseInfo?, List<ActivationData>, string)> ValidateLicenseAsync(
        string licenseKey)
    {
        try
        {
            var response = await _client.GetAsync($"{BaseInfo.ApiBaseUrl}/licenses/validate/{licenseKey}");
            return await ParseResponseAsync(response);
        }
        catch (Exception ex)
        {
            return (null, new List<ActivationData>(), ex.Message);
        }
    }

    /// <summary>
    /// Yields license data only for a success status whose JSON has success true and a data node;
    /// its third value is then the body reformatted by BaseInfo.FormatJson. Other cases return the
    /// raw body, and malformed JSON returns a parse-error note.
    /// </summary>
    private static async Task<(ValidateLicenseInfo?, List<ActivationData>, string)> ParseResponseAsync(
        HttpResponseMessage response)
    {
        var content = await response.Content.ReadAsStringAsync();
        if (!response.IsSuccessStatusCode) return (null, new List<ActivationData>(), content);
        try
        {
            var json = JObject.Parse(content);
            // A missing or null success value is not true and falls through to the raw-body return
            // at the end.
            if ((bool?)json["success"] == true)
            {
                var jsonData = json["data"];
                if (jsonData == null) return (null, new List<ActivationData>(), content);

                var license = new ValidateLicenseInfo
                {
                    TimesActivated = GetInt("timesActivated"),
                    TimesActivatedMax = GetInt("timesActivatedMax")
                };
                // Missing id, license_id or source become 0 and missing token, ip_address or
                // created_at become empty strings, while label, user_agent, meta_data, updated_at
                // and deactivated_at may stay null.
                List<ActivationData> activationList = [];
                if (jsonData["activationData"] is JArray activationDataArray)
                    foreach (var activation in activationDataArray)
                        activationList.Add(new ActivationData
                        {
                            id = (int?)activation["id"] ?? 0,
                            token = (string?)activation["token"] ?? "",
                            license_id = (int?)activation["license_id"] ?? 0,
                            label = (string?)activation["label"],
                            source = (int?)activation["source"] ?? 0,
                            ip_address = (string?)activation["ip_address"] ?? "",
                            user_agent = (string?)activation["user_agent"],
                            meta_data = (string?)activation["meta_data"],
                            created_at = (string?)activation["created_at"] ?? "",
                            updated_at = (string?)activation["updated_at"],
                            deactivated_at = (string?)activation["deactivated_at"]
                        });

                return (license, activationList, BaseInfo.FormatJson(content));

                // A count whose token type isn't Integer, such as the string "3", becomes null
                // instead of being converted.
                int? GetInt(string name)
                {
                    var token = jsonData[name];
                    return token is { Type: JTokenType.Integer } ? (int?)token : null;
                }
            }
        }
        catch (Exception ex)
        {
            return (null, new List<ActivationData>(), "JSON parse error: " + ex.Message);
        }

        return (null, new List<ActivationData>(), content);
    }

    private async void DeactivateButton_Click(object sender, RoutedEventArgs e)
    {
        // Only a Button whose Tag holds a string is handled; that string is the activation token.
        if (sender is Button { Tag: string token })
        {
            // Refuses when the token equals the one in the local license file, so this PC's own
            // activation can't be dropped here; with no local license read, the check is skipped.
            if (_licInfo != null && token.Equals(_licInfo.activationData.token))
            {
                MyMsgBox.Show("You can’t deactivate the license directly on this PC. Deactivation is only possible on the other PC when you are transferring the license.", "NO SAME PC...", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            var result = MyMsgBox.Show("Do you want to deactivate the license on the selected machine?", "DEACTIVATING...", MessageBoxButton.OKCancel,
                    MessageBoxImage.Warning);
            if (result == MessageBoxResult.Cancel) return;
            var licenseKey = txtLicenseKey.Text.Trim();
            // Key and token are URI-escaped because they go into the path and the query string.
            var url =
                $"{BaseInfo.ApiBaseUrl}/licenses/deactivate/{Uri.EscapeDataString(licenseKey)}?token={Uri.EscapeDataString(token)}";
            try
            {
                txtStatus.Text = "🔄 Deactivating...";
                var response = await _client.GetAsync(url);
                var result1 = await response.Content.ReadAsStringAsync();
                txtLog.Text = result1;
                if (response.IsSuccessStatusCode)
                {
                    // A successful deactivation is followed by a fresh validation so the grids and
                    // remaining count match the server, and that JSON replaces the deactivate
                    // response in the log.
                    var (license, activationList, json) = await ValidateLicenseAsync(licenseKey);
                    txtStatus.Text = "✅ Deactivated!";
                    txtLog.Text = json;
                    
                    if (license != null)
                    {
                        _remainingCount = license.TimesActivatedMax - license.TimesActivated;
                        ShowLicenseInfo(license);
                        dgActivationData.ItemsSource = activationList.OrderByDescending(a =>
                        {
                            DateTime.TryParse(a.created_at, out var dt);
                            return dt;
                        }).ToList();
                    }
                    else
                    {
                        txtStatus.Text = ExtractErrorMessage(json, $"❌ Failed to refresh license info.");
                    }
                }
                else
                {
                    txtStatus.Text = ExtractErrorMessage(result1, $"❌ Failed to deactivate token {token}.");
                }
            }
            catch (Exception ex)
            {
                txtStatus.Text = $"⚠️ Error: {ex.Message}";
            }
        }
    }

    private async void btnDeactivateAll_Click(object sender, RoutedEventArgs e)
    {
        var licenseKey = txtLicenseKey.Text.Trim();
        var instance = Environment.MachineName;

        if (string.IsNullOrEmpty(licenseKey))
        {
            txtStatus.Text = "⚠️ Please enter a license key.";
            return;
        }
        var result = MyMsgBox.Show("Do you want to deactivate all licenses? Please note that this action cannot be undone.", "DEACTIVATING...", MessageBoxButton.OKCancel,
            MessageBoxImage.Warning);
        if (result == MessageBoxResult.Cancel) return;

        // Same endpoint as a single deactivation but with no token in the query.
        var url = $"{BaseInfo.ApiBaseUrl}/licenses/deactivate/{Uri.EscapeDataString(licenseKey)}";
        try
        {
            txtStatus.Text = "🔄 Deactivating all activations...";
            var response = await _client.GetAsync(url);
            var result1 = await response.Content.ReadAsStringAsync();
            txtLog.Text = result1;
            if (response.IsSuccessStatusCode)
            {
                // The success status is written before the refresh; a failed refresh overwrites it
                // with the extracted error.
                txtStatus.Text = "✅ All activations deactivated.";
                var (license, activationList, json) = await ValidateLicenseAsync(licenseKey);
                txtLog.Text = json;
                if (license != null)
                {
                    _remainingCount = license.TimesActivatedMax - license.TimesActivated;
                    ShowLicenseInfo(license);
                    dgActivationData.ItemsSource = activationList.OrderByDescending(a =>
                    {
                        DateTime.TryParse(a.created_at, out var dt);
                        return dt;
                    }).ToList();
                }
                else
                {
                    txtStatus.Text = ExtractErrorMessage(json, $"❌ Failed to refresh license info.");
                }
            }
            else
            {
                txtStatus.Text = ExtractErrorMessage(result1, "❌ Failed to deactivate all activations.");
            }
        }
        catch (Exception ex)
        {
            txtStatus.Text = $"⚠️ Error: {ex.Message}";
        }
    }

    private async void ReactivateButton_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button { Tag: string token })
        {
            // Only an exact zero blocks; a null count, from no validation yet or missing counts,
            // lets the request go to the server.
            if (_remainingCount == 0)
            {
                MyMsgBox.Show("Your license has reach maximum number of activations, please deactivate another license first.", "NO MORE...", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            var result = MyMsgBox.Show("Do you want to reactivate the license on the selected machine?", "REACTIVATING...", MessageBoxButton.OKCancel,
                    MessageBoxImage.Warning);
            if (result == MessageBoxResult.Cancel) return;
            var licenseKey = txtLicenseKey.Text.Trim();
            // The key is checked only after the user confirms the dialog.
            if (string.IsNullOrEmpty(licenseKey))
            {
                txtStatus.Text = "⚠️ Please enter a license key.";
                return;
            }

            // Reactivation calls the activate endpoint with the existing token.
            var url =
                $"{BaseInfo.ApiBaseUrl}/licenses/activate/{Uri.EscapeDataString(licenseKey)}?token={Uri.EscapeDataString(token)}";
            try
            {
                txtStatus.Text = "🔄 Reactivating...";
                var response = await _client.GetAsync(url);
                var result1 = await response.Content.ReadAsStringAsync();
                txtLog.Text = result1;
                if (response.IsSuccessStatusCode)
                {
                    var (license, activationList, json) = await ValidateLicenseAsync(licenseKey);
                    txtStatus.Text = "✅Reactivated!";
                    txtLog.Text = json;
                    
                    if (license != null)
                    {
                        _remainingCount = license.TimesActivatedMax - license.TimesActivated;
                        ShowLicenseInfo(license);
                        dgActivationData.ItemsSource = activationList.OrderByDescending(a =>
                        {
                            DateTime.TryParse(a.created_at, out var dt);
                            return dt;
                        }).ToList();
                    }
                    else
                    {
                        txtStatus.Text = ExtractErrorMessage(json, $"❌ Failed to refresh license info.");
                    }
                }
                else
                {
                    txtStatus.Text = ExtractErrorMessage(result1, $"❌ Failed to reactivate token {token}.");
                }
            }
            catch (Exception ex)
            {
                txtStatus.Text = $"⚠️ Error: {ex.Message}";
            }
        }
    }

    /// <summary>
    /// Any failure while decrypting or deserializing gives null, which turns off the same-PC
    /// deactivation guard.
    /// </summary>
    private LicenseInfo? ReadLic()
    {
        try
        {
            var licInfoJson = EncryptHelper.DecryptFileToString(AppConfig.Instance.Paths.DonateFilePath);
            var licInfo = JsonConvert.DeserializeObject<LicenseInfo>(licInfoJson);
            return licInfo;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
