/*
 * Shows a WPF About dialog whose texts come from the translation manager and whose buttons open
 * web pages through the shell or switch to the license manager. AboutWindowCmd is the Revit
 * command that builds this window, parents it to Revit's main window through its native handle and
 * shows it modally. Errors from launching a browser in OpenUrl are shown in a message box rather
 * than thrown.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using LanvoRo.Localization;
using LanvoRo.LanvoRoMessageBox;
using LanvoRo.LemonSqueezy;

namespace LanvoRo.About
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            Icon = AppConfig.Instance.IconWindow;
            // SetupLanguage writes into named XAML elements, so it must run after
            // InitializeComponent has created them.
            SetupLanguage();
        }

        private void SetupLanguage()
        {
            // Each call passes a resource key and the English text for it, and the result replaces
            // whatever the XAML had set.
            Title = TranslationManager.Translate("About_Title", "LanvoRo ♥ U");
            TxtDevelopedBy.Text = TranslationManager.Translate("About_DevelopedBy", "Developed by LANVORO");
            
            TxtDescription.Text = TranslationManager.Translate("About_Description", "Simplify basic Revit workflows");
            
            BtnContactSupport.Content = TranslationManager.Translate("About_ContactSupport", "Contact Support");
            
            TxtLicenseDesc.Text = TranslationManager.Translate("About_LicenseDesc", "This software is provided free of charge for personal and commercial use");
        }

        private void BtnBuy_Click(object sender, RoutedEventArgs e)
        {
            // Use DonateWeb from config
            OpenUrl(AppConfig.Instance.DonateWeb);
        }

        private void BtnContact_OnClick(object sender, RoutedEventArgs e)
        {
            // Navigate to Contact Page
            Process.Start(new ProcessStartInfo
            {
                FileName = "https://vendor.example/contact/",
                UseShellExecute = true
            });
        }

        // Universal Hyperlink Handler
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // AbsoluteUri gives the full address string, and marking the event handled stops any
            // further handling of this routed event.
            OpenUrl(e.Uri.AbsoluteUri);
            e.Handled = true;
        }

        private void OpenUrl(string url)
        {
            // Any launch failure, such as no program registered for the address, is caught here
            // and shown to the user instead of escaping the click handler.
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
        
        private void BtnActivate_Click(object sender, RoutedEventArgs e)
        {
            // This window is closed first and the license manager is then shown modally, so this
            // handler returns only after that manager is closed.
            Close();
            // Open LemonSqueezy Manager regardless of current state
            LicenseManagerLs manager = new LicenseManagerLs();
            manager.ShowDialog();
        }
    }

    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class AboutWindowCmd : BaseCommand
    {
        protected override bool CheckUpdate => false; // No auto-update on About

        protected override Autodesk.Revit.UI.Result ExecuteCommand(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            // In Revit Add-in with WPF, we contain the Window inside the parent to keep it on top
            var mainWindowHandle = uiapp.MainWindowHandle;
            var window = new AboutWindow();
            
            // WindowInteropHelper to set Owner
            var helper = new System.Windows.Interop.WindowInteropHelper(window);
            // Window.Owner accepts only WPF windows, so Revit's native main window handle is
            // assigned through the interop helper instead.
            helper.Owner = mainWindowHandle;
            
            window.ShowDialog();
            // Reported as succeeded whichever way the dialog was closed.
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
