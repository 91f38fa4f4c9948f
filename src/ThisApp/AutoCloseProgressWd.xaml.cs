/*
 * A WPF window that shows a running-status text across the full screen width. It closes itself on
 * a timer tick and can open Explorer at a given path.
 */
using System;
using System.Windows;
using LanvoRo.Others;
using System.Diagnostics;
using System.Windows.Threading;

namespace LanvoRo.ThisApp
{
    /// <summary>
    /// Interaction logic for AutoCloseProgressWd.xaml
    /// </summary>
    public partial class AutoCloseProgressWd : Window
    {
        private DispatcherTimer _timer;

        public AutoCloseProgressWd()
        {
            InitializeComponent();
            // Sizes the text to the primary monitor's width.
            TextRunning.Width = SystemParameters.PrimaryScreenWidth;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Stopping the timer first makes the close fire only once.
            _timer.Stop();
            this.Close();
        }

        public string FilePath { get; set; }
        private void OpenFileFolder_Btn(object sender, RoutedEventArgs e)
        {
            // FilePath is passed as Explorer's argument, so it must be set before the button is
            // clicked.
            Process.Start(ProcessStartWindows.GetExplorerExe(), FilePath);
        }
    }
}
