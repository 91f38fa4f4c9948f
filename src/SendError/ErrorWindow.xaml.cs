using System;
using System.IO;
using System.Windows;

namespace LanvoRo.SendError
{
    /// <summary>
    /// Shows the last error with its detail and keeps the detail in a dated file in the log
    /// folder.
    /// </summary>
    public partial class ErrorWindow : Window
    {
        public static string ErrorMessage { get; set; }
        public static string ErrorMessageDetail { get; set; }

        public ErrorWindow(string appName, string version, string dllFolder, string logPath)
        {
            InitializeComponent();
            Icon = AppConfig.Instance.IconWindow;
            Title = $"{appName} {version} - Error";
            TxtMessage.Text = ErrorMessage;
            TxtDetail.Text = ErrorMessageDetail;

            try
            {
                string logFile = Path.Combine(logPath, $"Error_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.txt");
                File.WriteAllText(logFile,
                    $"{appName} {version}{Environment.NewLine}{dllFolder}{Environment.NewLine}{ErrorMessageDetail}");
                TxtLogFile.Text = logFile;
            }
            catch (Exception)
            {
                // A log that can't be written must not hide the error itself.
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
