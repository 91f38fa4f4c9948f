/*
 * Provides a WPF dialog for viewing and activating a license. On opening, it reads the encrypted
 * license file at DonateFilePath into two grids and a status line, and it also starts a background
 * license check. Activation first pings the service with the key. It then activates with the
 * machine name as the instance. On success, it serializes the returned license, encrypts it and
 * writes it to the file. On failure, it pulls a message out of the error JSON. A
 * maximum-activation reply offers the management window, after which the check runs again.
 * AboutWindowCmd is the Revit command that opens the dialog modally over Revit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using LicenseManagerForRvt.Helpers;
using LanvoRo.LanvoRoMessageBox;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Application = Autodesk.Revit.ApplicationServices.Application;


namespace LanvoRo.LicenseManager
{
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// Static, so the key outlives this window. ShowLicenseInfo sets it, and BtnManage_Click
        /// prefers it over the text box.
        /// </summary>
        private static string _licenseKey;
        private readonly LicenseApiService _apiService = new LicenseApiService();

        public AboutWindow()
        {
            InitializeComponent();
            // The returned task is not awaited, so the constructor goes on to set the icon and
            // read the file while the check runs.
            CheckLicBg();
            Icon = AppConfig.Instance.IconWindow;

            // On failure, ReadDonateLic has already shown the panels itself or written its error
            // message.
            if (ReadDonateLic())
            {
                borderStatus.Visibility = LicenseIfo.Visibility = Visibility.Visible;
            }
        }

        private async Task CheckLicBg()
        {
            await ReadLicHelper.CheckDonateLicAsync();
            txtStatus.Foreground = new SolidColorBrush(System.Windows.Media.Colors.ForestGreen);
            // The file is read again after the online check so the grids and status reflect it.
            // The green set just before stays only if that read succeeds or still yields a
            // license; otherwise the status turns red.
            if (ReadDonateLic()) return;
        }

        private async void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            borderStatus.Visibility = Visibility.Visible;

            // Lấy button và license key
            var button = sender as Button;
            // Trimming turns a key of only spaces into an empty string, so the empty check below
            // rejects it.
            string licenseKey = txtLicenseKey.Text.Trim();

            if (string.IsNullOrEmpty(licenseKey))
            {
                txtStatus.Text = "⚠️ Please enter a license key.";
                return;
            }
            txtStatus.Text = "Connecting...";

            bool isConnected;
            string version;
            string message;
            (isConnected, message, version) = await _apiService.PingAsync(licenseKey);
            if (!isConnected)
            {
                txtStatus.Text = message;
                txtStatus.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                return;
            }
            // The status turns blue once the ping succeeds; HandleLicenseActionAsync turns it red
            // again on failure.
            txtStatus.Foreground = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#007ACC"));
            // Gọi hàm chung với các đối số tương ứng
            await HandleLicenseActionAsync(
                button,
                licenseKey,
                "activate",
                _apiService.ActivateLicenseAsync,
                "✅ License activated successfully!",
                "❌ Activation failed or license invalid."
            );

            // The limit is detected only by searching the status text, which comes from the
            // server's error message through ExtractErrorMessage. If the server's wording changes,
            // this prompt stops appearing.
            if (txtStatus.Text.Contains("reached maximum activation count"))
            {
                MessageBoxResult question = MyMsgBox.Show(
                    txtStatus.Text + "\n-----\n" +
                    "Do you want to deactivate your license on another machine so you can activate it on this PC?",
                    "Reached maximum activation count",
                    MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (question == MessageBoxResult.Yes)
                {
                    // This reuses the Manage handler, which opens the validation window prefilled
                    // with the key and rechecks the license once that window closes.
                    BtnManage_Click(sender, e);
                }
            }

            // The info panel is made visible whatever the outcome of the activation.
            LicenseIfo.Visibility = Visibility.Visible;
        }
        private async Task HandleLicenseActionAsync(
            Button button, string key, string action,
            Func<string, string, Task<(LicenseInfo License, string Json)>> apiCall,
            string successMessage, string failureMessage)
        {
            // The machine name is sent as the instance, so activations are counted per computer
            // name.
            string instance = Environment.MachineName;

            try
            {
                // Cập nhật trạng thái UI
                txtStatus.Text = $"Processing {action}...";

                // Gọi API
                var (license, json) = await apiCall(key, instance);

                // A null license means failure, and json then holds the error body used for the
                // message.
                if (license != null)
                {

                    ShowLicenseInfo(license);
                    txtStatus.Text = successMessage;
                    string licPath = AppConfig.Instance.Paths.DonateFilePath;

                    string plainText = JsonConvert.SerializeObject(license, Formatting.Indented);

                    // The file on disk holds encrypted text rather than plain JSON; ReadDonateLic
                    // reads the same path back.
                    string contentToWrite = EncryptHelper.EncryptString(plainText);

                    // Passing false overwrites any earlier license file instead of appending to
                    // it.
                    using (StreamWriter writer = new StreamWriter(licPath, false, Encoding.UTF8))
                    {
                        await writer.WriteAsync(contentToWrite);
                    }
                }
                else
                {
                    // Parse lỗi
                    txtStatus.Text = ExtractErrorMessage(json, failureMessage);
                    txtStatus.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                }
            }
            catch (Exception ex)
            {
                // The catch also covers a failed file write after a successful API call. In that
                // case the success message is replaced by this error.
                txtStatus.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                txtStatus.Text = $"⚠️ Error: {ex.Message}";
            }
        }
        private bool ReadDonateLic()
        {
            // There are three outcomes. Success shows green status and the license. Failure with a
            // license still fills the grids but leaves the status text untouched. Failure without
            // a license shows the message in red.
            var (success, license) = ReadLicHelper.ReadLanvoRoLic(AppConfig.Instance.Paths.DonateFilePath, out string statusMsg);

            if (!success)
            {
                if (license != null)
                {
                    // The chained assignment shows both the status border and the info panel.
                    borderStatus.Visibility = LicenseIfo.Visibility = Visibility.Visible;
                    ShowLicenseInfo(license);
                    return false;
                }
                else
                {
                    txtStatus.Text = statusMsg;
                    txtStatus.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                    return false;
                }
            }

            txtStatus.Foreground = new SolidColorBrush(System.Windows.Media.Colors.ForestGreen);
            ShowLicenseInfo(license);
            txtStatus.Text = statusMsg;

            return true;
        }


        /// <summary>
        /// Phân tích thông báo lỗi từ nội dung JSON phản hồi.
        /// </summary>
        private static string ExtractErrorMessage(string json, string defaultMessage)
        {
            try
            {
                // For example, {"data":{"errors":{"lmfwc_rest_data_error":["Key not found"]}}}
                // returns "Key not found". The data error is checked before the expiry error.
                // Non-JSON text, missing keys or empty arrays fall through to the default.
                var root = JObject.Parse(json);
                var errors = (root["data"] as JObject)?["errors"] as JObject;
                if (errors != null)
                {
                    string[] checks = { "lmfwc_rest_data_error", "lmfwc_rest_license_expired" };
                    foreach (string key in checks)
                    {
                        if (errors[key] is JArray arr && arr.HasValues)
                        {
                            return (string)arr[0] ?? defaultMessage;
                        }
                    }
                }
            }
            catch
            {
                // Ignored: Return default message if parsing fails
            }
            return defaultMessage;
        }

        private void ShowLicenseInfo(LicenseInfo license)
        {
            // 1. Calculating Day Data
            DateTime createdAt = DateTime.Parse(license.createdAt);
            // updatedAt is overwritten with the creation date, so the "Update At" row shows when
            // the license was created. DateTime.Parse throws if createdAt is null or not a date.
            license.updatedAt = createdAt.ToString("yyyy-MM-dd");
            if (string.IsNullOrEmpty(license.expiresAt))
            {
                var stringValidFor = license.validFor?.ToString();
                // With no expiry date, validFor 30 gives creation plus 30 days, and validFor 0 or
                // blank gives "♾". A non-numeric validFor throws a FormatException from int.Parse.
                if (!string.IsNullOrWhiteSpace(stringValidFor) && int.Parse(stringValidFor) != 0)
                {
                    license.expiresAt = createdAt
                        .AddDays(double.Parse(stringValidFor))
                        .ToString("yyyy-MM-dd");
                }
                else
                {
                    license.expiresAt = "♾";
                }
            }

            // 2. Create Data for License Status
            var listInfo = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("ID", license.id.ToString()),
                new KeyValuePair<string, string>("Order ID", license.orderId?.ToString() ?? ""),
                new KeyValuePair<string, string>("Product ID", license.productId.ToString() ?? ""),
                new KeyValuePair<string, string>("User ID", license.userId?.ToString() ?? ""),
                new KeyValuePair<string, string>("License Key", license.licenseKey),

                new KeyValuePair<string, string>("Update At (UTC)", license.updatedAt),
                new KeyValuePair<string, string>("Expires At (UTC)", license.expiresAt)
            };

            // Each grid row is one key/value pair, so the grid shows a two-column label/value
            // list.
            dgLicenseInfo.ItemsSource = listInfo;

            // 3. Create Data for Activation Data
            var listActivation = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("ID", license.activationData.id.ToString())
            };
            
            // The key is kept for BtnManage_Click so the management window opens with the key of
            // the license shown.
            _licenseKey = license.licenseKey;

            dgActivationData.ItemsSource = listActivation;
        }

        private void BtnBuy_Click(object sender, RoutedEventArgs e)
        {
            OpenUrl(AppConfig.Instance.DonateWeb);
        }
        
        private void BtnManage_Click(object sender, RoutedEventArgs e)
        {
            ValidationWd wd = new ValidationWd();
            wd.Owner = this;
            // If no license has been shown yet, whatever the user typed is passed on instead.
            if (string.IsNullOrEmpty(_licenseKey))
            {
                wd.txtLicenseKey.Text = txtLicenseKey.Text;
            }
            else
            {
                wd.txtLicenseKey.Text = _licenseKey;
            }
            wd.ShowDialog();
            // The check is not awaited. It reruns after the modal window closes so the dialog
            // picks up any deactivation made there.
            CheckLicBg();
        }

        private void CopyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // This copies the selected cells of the license grid to the clipboard.
            ApplicationCommands.Copy.Execute(null, dgLicenseInfo);
        }

        private void DataGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject d = (DependencyObject)e.OriginalSource;
            // The loop walks up the visual tree from the clicked element to its cell, so a
            // right-click selects that cell before the Copy menu item acts on the selection.
            while (d != null && !(d is DataGridCell))
            {
                d = VisualTreeHelper.GetParent(d);
            }

            if (d is DataGridCell cell)
            {
                cell.Focus();
                cell.IsSelected = true;
            }
        }

        // Sự kiện Click cho nút Contact Us (riêng biệt)
        private void BtnContact_OnClick(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = "https://vendor.example/contact/",
                UseShellExecute = true
            };
            System.Diagnostics.Process.Start(psi);
        }

        // --- PHẦN 2: XỬ LÝ CLICK HYPERLINK (Trong tab Notes) ---

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            OpenUrl(e.Uri.AbsoluteUri);
            // Marking the event handled stops the Hyperlink's own navigation, so the link opens
            // only once.
            e.Handled = true; // Đánh dấu là đã xử lý để tránh xung đột
        }

        /// <summary>
        /// UseShellExecute lets the OS open the address in the default browser. A failure is
        /// reported in a message box instead of being thrown.
        /// </summary>
        private void OpenUrl(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                MyMsgBox.Show("Could not open browser: " + ex.Message, "LanvoRo Notification!", MessageBoxButton.OK, MessageBoxImage.None);
            }
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class AboutWindowCmd : Autodesk.Revit.UI.IExternalCommand
    {
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            #region GetDocument

            Autodesk.Revit.UI.UIApplication uiapp = commandData.Application;
            // The handle of Revit's main window is used below as the owner of the WPF dialog.
            nint revitWindowHandle = uiapp.MainWindowHandle;
            #endregion

            AboutWindow wd = new AboutWindow();
            // Đặt chủ sở hữu cho window WPF là cửa sổ Revit
            new System.Windows.Interop.WindowInteropHelper(wd).Owner = revitWindowHandle;
            // ShowDialog blocks the command until the dialog closes, and the command always
            // reports success.
            wd.ShowDialog();
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
