using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace LanvoRo.WPF
{
    /// <summary>
    /// Asks the user to rate the app. Vote opens the app's page, Never stops the asking; closing
    /// the window leaves both false, so the caller asks again at its next turn.
    /// </summary>
    public partial class RatingBox : Window
    {
        private readonly string _appWeb;

        public bool Vote { get; private set; }
        public bool Never { get; private set; }

        public RatingBox(string imageFolder, string appWeb)
        {
            InitializeComponent();
            _appWeb = appWeb;

            // The icon is taken from the caller's image folder; the box opens without one when it
            // is missing there.
            string iconPath = Path.Combine(imageFolder, AppConfig.Instance.IconFileName);
            if (File.Exists(iconPath)) Icon = new BitmapImage(new Uri(iconPath));
        }

        private void BtnVote_Click(object sender, RoutedEventArgs e)
        {
            Vote = true;
            Process.Start(new ProcessStartInfo { FileName = _appWeb, UseShellExecute = true });
            Close();
        }

        private void BtnNever_Click(object sender, RoutedEventArgs e)
        {
            Never = true;
            Close();
        }
    }
}
