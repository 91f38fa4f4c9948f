/*
 * Hides the license footer while a local license passes or the demo grace period lasts. Its
 * upgrade button opens the license options dialog, and the footer is hidden once a license then
 * checks out.
 */
using System.Windows;
using System.Windows.Controls;
using LanvoRo.LemonSqueezy;

namespace LanvoRo.Banner
{
    public partial class LicenseFooterView : UserControl
    {
        public LicenseFooterView()
        {
            InitializeComponent();
            // With ||, the grace check runs only when no license passes, and its first call
            // records the first-use date.
            if (CheckLocalLicense.CheckLicenseAndLogin() == true || !BannerGracePeriod.IsGracePeriodExpired())
                Visibility = Visibility.Collapsed;
            else
                Visibility = Visibility.Visible;
        }

        private void BtnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            // Open our existing custom license window
            var window = new LicenseOptionsWindow
            {
                Owner = Window.GetWindow(this)
            };

            window.ShowDialog();

            // Re-check
            if (CheckLocalLicense.CheckLicenseAndLogin() == true)
                Visibility = Visibility.Collapsed;
        }
    }
}
