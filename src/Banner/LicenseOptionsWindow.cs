using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using LanvoRo.LemonSqueezy;

namespace LanvoRo.Banner
{
    /// <summary>
    /// Interaction logic for LicenseOptionsWindow.xaml
    /// A dialog to guide users in obtaining and using a license key.
    /// </summary>
    public partial class LicenseOptionsWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of LicenseOptionsWindow.
        /// </summary>
        public LicenseOptionsWindow()
        {
            InitializeComponent();
            // Set WPF Icon from the app configuration
            Icon = AppConfig.Instance.IconWindow;
        }

        /// <summary>
        /// Handles the click event for "Buy License".
        /// Opens the browser to the payment page.
        /// </summary>
        private void BtnGetKey_Click(object sender, RoutedEventArgs e)
        {
            // Setting UseShellExecute to true makes the shell open the URL in the default browser
            // instead of running it as a program.
            try
            {
                // Open the Lemon Squeezy checkout page (Direct Sales)
                Process.Start(new ProcessStartInfo
                {
                    FileName = "https://store.example/checkout/buy/YOUR_PRODUCT_ID?media=0",
                    UseShellExecute = true
                });

                // Close this window after opening the browser
                Owner?.Close(); // Close parent LoginWindow if any
                // The owner is closed before this window, so both dialogs disappear once the
                // browser has been launched.
                Close();
            }
            catch (Exception)
            {
                // Only the Process.Start call can fail here, so on failure both windows stay open
                // and the user can retry.
                MessageBox.Show("Unable to open the web browser. Please visit our website manually to get a key.", 
                        "Connection Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Handles the click event for "I have a License Key".
        /// Opens the License Manager to allow status check or key change (if this PC is already activated).
        /// </summary>
        private void BtnHaveKey_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Open the License Manager window (LemonSqueezy) to allow key reset or check status
                LicenseManagerLs manager = new LemonSqueezy.LicenseManagerLs();
                // Show is modeless, so the manager stays open after this dialog and its owner
                // close below.
                manager.Show();
                // Close this options window and parent window (if any)
                Owner?.Close(); // Close parent LoginWindow if any
                // The manager was created without an owner, so closing this window or its parent
                // does not close it.
                Close();
            }
            catch (Exception)
            {
                MessageBox.Show("An unexpected error occurred. Please try again.", 
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
