/*
 * Drives the license manager window. On load it reads the cached Lemon Squeezy reply from the
 * single license file and shows it as formatted JSON and as grid rows. It rejects an expired
 * record offline; otherwise it starts a background validate call whose reply rewrites the file.
 * The activate button posts a key and the machine name to the activate endpoint and saves a
 * successful reply to the same file, which is the state kept between sessions. Status output goes
 * through txtStatus, txtLog and dgLicense, and the network calls share one static HttpClient.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LanvoRo.LanvoRoMessageBox;
using LanvoRo.Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanvoRo.LemonSqueezy
{
    // Kelas untuk menangani binding data di DataGrid
    public class LicenseRow : INotifyPropertyChanged
    {
        /// <summary>
        /// Localized label for the first column, set once when UpdateDataGrid builds the row.
        /// </summary>
        public string PropertyName { get; set; }

        private string _displayValue;
        /// <summary>
        /// Only DisplayValue raises PropertyChanged, so it is the only column that refreshes live,
        /// which the copy feedback in Value_MouseDown relies on.
        /// </summary>
        public string DisplayValue
        {
            get => _displayValue;
            set
            {
                _displayValue = value;
                OnPropertyChanged(nameof(DisplayValue));
            }
        }

        /// <summary>
        /// Unmasked value copied to the clipboard; UpdateDataGrid sets it only on the license key
        /// row.
        /// </summary>
        public string FullValue { get; set; }
        /// <summary>
        /// Marks the single row, the license key, that Value_MouseDown reacts to.
        /// </summary>
        public bool IsKey { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no argument is given; the
        /// DisplayValue setter passes the name explicitly.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Interaction logic for LicenseManagerLs.xaml
    /// </summary>
    public partial class LicenseManagerLs : Window
    {
        // 2. Buat HttpClient menjadi static readonly agar di-reuse
        private static readonly HttpClient HttpClient = new HttpClient();

        /// <summary>
        /// Translations are applied at construction, while license loading waits for Loaded so the
        /// controls it writes to are in place.
        /// </summary>
        public LicenseManagerLs()
        {
            InitializeComponent();
            Icon = AppConfig.Instance.IconWindow;

            // 1. Terapkan Terjemahan
            SetupLanguage();

            // The async lambda is an event handler that nothing awaits; ProcessLicenseFileAsync
            // catches its own exceptions and reports them in the status line.
            Loaded += async (s, e) => await LoadAndValidateLicenseAsync();
        }

        // Method khusus untuk menerapkan bahasa
        private void SetupLanguage()
        {
            Title = TranslationManager.Translate("Title_LicenseManagerLs", "License Manager");
            gbActivation.Header = TranslationManager.Translate("Gb_Activation", "Activation");
            txtLicenseKey.Tag = TranslationManager.Translate("Tag_PutLicenseKey", "Put your license key here...");
            btnActivate.Content = TranslationManager.Translate("Btn_ActivateLicense", "Activate");

            // Set Teks Awal Status
            txtStatus.Text = TranslationManager.Translate("Status_NoLicense", "No license available!");

            // Bottom Buttons
            btnManage.Content = TranslationManager.Translate("Btn_ManageLicenses", "🔧 Management");
            btnContact.Content = TranslationManager.Translate("Btn_ContactSupport", "📧 Contact Support");
            btnTrial.Content = TranslationManager.Translate("Btn_HelpFaq", "❔ Help & FAQ");
            btnBuy.Content = TranslationManager.Translate("Btn_BuyLicense", "🛒 Get a Key");

            // Log
            gbLog.Header = TranslationManager.Translate("Gb_ServerLog", "Server Response Log (JSON)");
        }

        /// <summary>
        /// A missing file means no key has been activated, so the window keeps its initial
        /// no-license status until the user activates one.
        /// </summary>
        private async Task LoadAndValidateLicenseAsync()
        {
            // Define the single license file path
            string filePath = AppConfig.Instance.Paths.AccessLicenseLsFilePath;

            if (File.Exists(filePath))
            {
                // A file exists, process it
                await ProcessLicenseFileAsync(filePath, isTrial: false);
            }
            // If the file doesn't exist, do nothing. Wait for user input.
        }

        /// <summary>
        /// Returns true when the cached reply is usable. Order matters: an expired ExpiresAt fails
        /// offline before any network call, trial records then pass extra offline checks, and only
        /// a record flagged activated or valid reaches background validation. The load path in this
        /// class passes isTrial false.
        /// </summary>
        private async Task<bool> ProcessLicenseFileAsync(string filePath, bool isTrial)
        {
            try
            {
                // A read failure or malformed JSON throws into the catch below, which reports the
                // error and returns false.
                var jsonString = File.ReadAllText(filePath);
                txtLog.Text = FormatJson(jsonString);

                var serverResponse = JsonConvert.DeserializeObject<LsActivateResponse>(jsonString);

                // 1. Check local file for revoked/expired status FIRST
                // If expired, update UI and return immediately (DO NOT CONTACT SERVER)
                if (serverResponse?.LicenseKey != null && serverResponse.LicenseKey.ExpiresAt.HasValue)
                {
                    // The grid is filled before the expiry test so an expired license still shows
                    // its details.
                    UpdateDataGrid(serverResponse);  // show details in table

                    // Example: an ExpiresAt one day in the past makes this true, so the status
                    // turns red and the method returns false without contacting the server.
                    if (serverResponse.LicenseKey.ExpiresAt.Value < DateTime.UtcNow)
                    {
                        string msg = TranslationManager.Translate("Msg_LicenseExpired", "Your license has expired.");
                        if (isTrial)
                        {
                            // Check if this is a fake record (only contains null values)
                            var props = JObject.Parse(jsonString).Properties();
                            // True only if every top-level property in the file is JSON null.
                            bool isInvalidRecord = props.All(p => p.Value.Type == JTokenType.Null);

                            if (isInvalidRecord)
                            {
                                // This was just a previously rejected attempt, not a real expired trial
                                return false;
                            }

                            // Don't finalize. Wipe the trial file so they can request a fresh 7-day trial again.
                            msg = TranslationManager.Translate("Msg_TrialEnded", "Your trial has ended.");

                            // Write a deterministic empty trial record so that ExpiresAt is null
                            // This prevents the expired log tied to the old trial from being shown
                            // when they eventually click the 7-Day Trial button again.
                            var emptyTrialRecord = new LsActivateResponse();
                            // The empty record has no license_key, so the next trial load skips
                            // the expiry block and is rejected by the trial check below without
                            // showing an expired key.
                            File.WriteAllText(filePath, JsonConvert.SerializeObject(emptyTrialRecord));
                        }

                        UpdateStatus(msg, Colors.Red);
                        return false; // FAIL
                    }
                }

                // 2. Immovable 7-Day Trial Enforcement
                if (isTrial)
                {
                    // Check local file completely first! This prevents asking the server if the file is
                    // obviously just a rejected fake string or a past-expired record returned from the server.
                    if (serverResponse?.LicenseKey == null || !serverResponse.LicenseKey.ExpiresAt.HasValue)
                    {
                        // A trial record without a license key or expiry date is reset to an empty
                        // record and rejected.
                        var newEmptyRecord = new LsActivateResponse();
                        File.WriteAllText(filePath, JsonConvert.SerializeObject(newEmptyRecord));
                        return false;
                    }

                    // Block if the cached date is somehow artificially set far in the future (e.g., user holds System Time)
                    if ((serverResponse.LicenseKey.ExpiresAt.Value - DateTime.UtcNow).TotalDays > 7)
                    {
                        var newEmptyRecord = new LsActivateResponse();
                        File.WriteAllText(filePath, JsonConvert.SerializeObject(newEmptyRecord));
                        return false;
                    }
                }

                // For records with an expiry date this rebuilds the rows already shown above; for
                // records without one it is the first fill.
                UpdateDataGrid(serverResponse);

                // Check if validation is true OR activated is true
                if (serverResponse?.Activated == true || serverResponse?.Valid == true)
                {
                    string? key = serverResponse.LicenseKey?.Key;
                    string? instanceId = serverResponse.Instance?.Id;

                    // If loading a trial and we passed the offline checks above, just accept it and stop here.
                    if (isTrial)
                    {
                        // An accepted trial is never sent to the server; the offline checks above
                        // are its only validation.
                        UpdateStatus(TranslationManager.Translate("Status_TrialActive", "Your trial is active."), Colors.Green);
                        return true;
                    }

                    // Otherwise (Standard Key), do a background silent check to ensure server state is synced
                    UpdateStatus($"Loaded: {serverResponse.Meta?.CustomerName} (Validating background...)", Colors.Gray);

                    // The validate call needs both the key and the instance id saved from
                    // activation; if either is missing, the cached record is accepted as it is and
                    // the gray status stays.
                    if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(instanceId))
                    {
#pragma warning disable 4014
                        CheckLemonSqueezyAsync(key, instanceId);
#pragma warning restore 4014
                    }
                    return true;
                }
                else
                {
                    // Failed check
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any read, parse or UI error lands here, and the exception message replaces the
                // cached JSON in the log.
                UpdateStatus($"Error: {(isTrial ? "Trial" : "License")}.", Colors.Red);
                txtLog.Text = ex.Message;
                return false;
            }
        }

        // CHECK ONLINE IN BACKGROUND
        private async Task<bool> CheckLemonSqueezyAsync(string licenseKey, string instanceId)
        {
            // Posts the key and instance id as form fields to the validate endpoint and decides
            // from the body alone. The HTTP status code is not checked, so an error reply with
            // valid false takes the failure branch.
            UpdateStatus(TranslationManager.Translate("Status_ValidatingServer", "Validating license with server..."), Colors.DarkOrange);

            try
            {
                var content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "license_key", licenseKey },
                    { "instance_id", instanceId }
                });

                var response = await HttpClient.PostAsync("https://api.lemonsqueezy.com/v1/licenses/validate", content);
                var jsonString = await response.Content.ReadAsStringAsync();

                // Update Log with Server Response
                txtLog.Text = FormatJson(jsonString);

                var serverResponse = JsonConvert.DeserializeObject<LsActivateResponse>(jsonString);

                // Both outcomes rewrite the license file with the server's reply, so the next
                // offline load reflects the latest server answer.
                if (serverResponse != null && serverResponse.Valid)
                {
                    // Sukses
                    SaveLicenseToFile(jsonString);
                    UpdateDataGrid(serverResponse);
                    UpdateStatus($"Validated: {serverResponse.Meta?.CustomerEmail} ({serverResponse.Meta?.VariantName})", Colors.ForestGreen);
                    return true;
                }
                else
                {
                    // Gagal
                    string reason = !string.IsNullOrEmpty(serverResponse?.Error)
                        ? serverResponse.Error
                        : TranslationManager.Translate("Msg_ValidationFailed", "Validation failed. Your license might be expired, suspended, or deactivated.");

                    SaveLicenseToFile(jsonString); // Cache the failure state so offline mode knows it's revoked
                    // The saved reply has valid false, so the next load fails the flag check
                    // unless that reply carries activated true.
                    UpdateStatus(reason, Colors.Red);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Log and Fallback to Offline Mode
                UpdateStatus(TranslationManager.Translate("Status_OfflineVerified", "Offline Mode - Local license verified."), Colors.ForestGreen);
                // On a network error the file and grid keep the cached data, and the error is
                // appended to the log rather than replacing it. The call in
                // ProcessLicenseFileAsync does not read the false result.
                txtLog.Text += $"\n\n[Network Error - Offline mode active]:\n{ex.Message}";
                return false;
            }
        }

        /// <summary>
        /// async void click handler that awaits the activate request on the UI thread. The button
        /// is disabled while the request runs and is re-enabled in finally, whatever the outcome.
        /// </summary>
        private async void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            string licenseKey = txtLicenseKey.Text.Trim();
            // The machine name is sent as the instance name for this activation.
            string instanceName = Environment.MachineName;

            // A blank or whitespace-only key returns without any status change.
            if (string.IsNullOrEmpty(licenseKey))
            {
                return;
            }

            UpdateStatus(TranslationManager.Translate("Status_ConnectingServer", "Connecting to server..."), Colors.DarkOrange);
            btnActivate.IsEnabled = false;

            try
            {
                var content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "license_key", licenseKey },
                    { "instance_name", instanceName }
                });

                var response = await HttpClient.PostAsync("https://api.lemonsqueezy.com/v1/licenses/activate", content);
                var jsonString = await response.Content.ReadAsStringAsync();

                // Update Log
                txtLog.Text = FormatJson(jsonString);

                var serverResponse = JsonConvert.DeserializeObject<LsActivateResponse>(jsonString);

                // Only a reply with activated true is saved; a failed attempt leaves any earlier
                // license file untouched.
                if (serverResponse != null && serverResponse.Activated)
                {
                    // SUKSES
                    SaveLicenseToFile(jsonString);

                    UpdateDataGrid(serverResponse);
                    UpdateStatus($"Activated: {serverResponse.Meta?.CustomerEmail} ({serverResponse.Meta?.VariantName})", Colors.ForestGreen);
                }
                else
                {
                    // GAGAL
                    string reason = !string.IsNullOrEmpty(serverResponse?.Error)
                        ? serverResponse.Error
                        : TranslationManager.Translate("Msg_ActivationFailed", "Activation failed. Please check your license key.");

                    UpdateStatus(reason, Colors.Red);
                }
            }
            catch (Exception ex)
            {
                // Network or parse exceptions end here, and the exception message replaces the
                // log.
                UpdateStatus(TranslationManager.Translate("Status_ConnectionFailed", "Connection failed."), Colors.Red);
                txtLog.Text = ex.Message;
            }
            finally
            {
                btnActivate.IsEnabled = true;
            }
        }

        /// <summary>
        /// Overwrites the single license file. Write errors are shown in a message box and
        /// swallowed, so callers go on updating the UI.
        /// </summary>
        private void SaveLicenseToFile(string json)
        {
            try
            {
                // Save to the single unified license file
                File.WriteAllText(AppConfig.Instance.Paths.AccessLicenseLsFilePath, json);
            }
            catch (Exception ex)
            {
                MyMsgBox.Show($"{ex.Message}", "LanvoRo Notification!",
                        MessageBoxButton.OK, MessageBoxImage.None);
            }
        }

        /// <summary>
        /// Returns indented JSON, or the input unchanged when it does not parse, such as a non-JSON
        /// error body.
        /// </summary>
        private string FormatJson(string unformattedJson)
        {
            try
            {
                var parsed = JToken.Parse(unformattedJson);
                return parsed.ToString(Formatting.Indented);
            }
            catch
            {
                return unformattedJson;
            }
        }

        /// <summary>
        /// A new SolidColorBrush is built from the given color on each call.
        /// </summary>
        private void UpdateStatus(string message, Color color)
        {
            txtStatus.Text = message;
            // Convert 'color' ke Brush Object
            txtStatus.Foreground = new SolidColorBrush(color);
        }

        /// <summary>
        /// Closes the window, then opens the help address from AppConfig in the default browser
        /// through the shell.
        /// </summary>
        private void BtnHelp_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            System.Diagnostics.Process.Start(new ProcessStartInfo { FileName = AppConfig.Instance.LsHelp, UseShellExecute = true });
        }

        /// <summary>
        /// The window closes only when the browser launch succeeds; otherwise it stays open behind
        /// the error box.
        /// </summary>
        private void BtnBuy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string productUrl = "https://vendor.example/checkout/buy/YOUR_PRODUCT_ID?media=0";
                Process.Start(new ProcessStartInfo { FileName = productUrl, UseShellExecute = true });
                this.Close();
            }
            catch (Exception)
            {
                MessageBox.Show("Unable to open the web browser. Please visit our website manually to get a key.", "Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BtnContact_OnClick(object sender, RoutedEventArgs e)
        {
            // Opens the support contact page in the default browser through the shell.
            Process.Start(new ProcessStartInfo { FileName = "https://vendor.example/contact-license-issue/", UseShellExecute = true });
        }

        /// <summary>
        /// The target is chosen from the current status text: a status containing Autodesk opens
        /// the Autodesk downloads page, otherwise the Lemon Squeezy order login opens. The window
        /// closes first, and its status text is read afterwards.
        /// </summary>
        private void BtnManage_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

            // Check if this is an Autodesk license
            if (txtStatus.Text.Contains("Autodesk"))
            {
                String autodeskUrl = "https://apps.autodesk.com/en/MyDownloads";
                Process.Start(new ProcessStartInfo { FileName = autodeskUrl, UseShellExecute = true });
                return;
            }

            // LemonSqueezy customer portal login
            try
            {
                string portalUrl = "https://app.lemonsqueezy.com/my-orders/login";
                Process.Start(new ProcessStartInfo { FileName = portalUrl, UseShellExecute = true });
            }
            catch (Exception)
            {
                MyMsgBox.Show("Could not open browser. Please visit: https://app.lemonsqueezy.com/my-orders", "Error", MessageBoxButton.OK, MessageBoxImage.None);
            }
        }

        // Memperbaiki skenario penerapan Binding agar data grid di .xaml nanti akan otomatis terefleksi
        private void UpdateDataGrid(LsActivateResponse res)
        {
            // With no reply or no license_key the method returns, and the grid keeps its previous
            // rows.
            if (res == null || res.LicenseKey == null) return;

            var gridRows = new List<LicenseRow>();
            var key = res.LicenseKey;
            var meta = res.Meta;
            var inst = res.Instance;

            gridRows.Add(new LicenseRow { PropertyName = TranslationManager.Translate("Prop_User", "User"), DisplayValue = meta?.CustomerName });
            gridRows.Add(new LicenseRow { PropertyName = TranslationManager.Translate("Prop_Machine", "Machine"), DisplayValue = inst?.Name });

            // Masking keeps everything after the first four characters, so a key ABCD-1234 shows
            // as XXXX-1234 with a copy mark; keys of four characters or fewer show only XXXX.
            string masked = key.Key ?? "";
            gridRows.Add(new LicenseRow
            {
                PropertyName = TranslationManager.Translate("Prop_License", "License"),
                FullValue = masked,
                DisplayValue = masked.Length > 4 ? "XXXX" + masked.Substring(4) + " ⧉" : "XXXX",
                IsKey = true
            });

            // A null activation limit is shown as ∞.
            gridRows.Add(new LicenseRow { PropertyName = TranslationManager.Translate("Prop_ActivationLimit", "Activation Limit"), DisplayValue = key.ActivationLimit?.ToString() ?? "∞" });
            gridRows.Add(new LicenseRow { PropertyName = TranslationManager.Translate("Prop_Usage", "Usage"), DisplayValue = key.ActivationUsage.ToString() });
            gridRows.Add(new LicenseRow { PropertyName = TranslationManager.Translate("Prop_CreatedAt", "Created At"), DisplayValue = key.CreatedAt.ToLocalTime().ToShortDateString() });
            // Without an expiry date this row shows the variant name instead.
            gridRows.Add(new LicenseRow { PropertyName = TranslationManager.Translate("Prop_ExpiresAt", "Expires At"), DisplayValue = key.ExpiresAt?.ToLocalTime().ToShortDateString() ?? meta?.VariantName });

            // The remaining-days row is added only for keys that expire.
            if (key.ExpiresAt.HasValue)
            {
                string remainDays = meta?.VariantName;
                if (key.ExpiresAt.HasValue)
                {
                    var remain = key.ExpiresAt.Value - DateTime.UtcNow;
                    // The cast truncates toward zero and Math.Max clamps negatives: 2.9 days left
                    // shows 2, and an expired key shows 0.
                    int days = (int)remain.TotalDays;
                    // Cegah nilai minus
                    remainDays = Math.Max(0, days).ToString();
                }

                gridRows.Add(new LicenseRow { PropertyName = TranslationManager.Translate("Prop_RemainingDays", "Remaining Days"), DisplayValue = remainDays });
            }

            // Each call assigns a new list to ItemsSource, so the grid is rebuilt rather than
            // updated row by row.
            dgLicense.ItemsSource = gridRows;
        }

        /// <summary>
        /// async void mouse handler that acts only on the key row. It copies FullValue and shows
        /// the localized copied text for 500 ms. It then sets DisplayValue to FullValue, so the row
        /// shows the unmasked key until the grid is rebuilt.
        /// </summary>
        private async void Value_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBlock tb && tb.DataContext is LicenseRow row && row.IsKey)
            {
                // Salin teks: FullValue (teks mentah tanpa karakter copy icon)
                Clipboard.SetText(row.FullValue);

                row.DisplayValue = TranslationManager.Translate("Val_Copied", "COPIED!");

                // Awaiting the delay frees the UI thread, and the continuation resumes on the
                // dispatcher, so the binding update below runs there.
                await Task.Delay(500);
                row.DisplayValue = row.FullValue; // Kembali ke teks asli tanpa persegi copy
            }
        }
    }
}
