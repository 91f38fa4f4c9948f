/*
 * Counts down from the saved number of seconds, in a box styled by the same settings file that
 * Timer Settings writes. The constructor applies the file, shows the first value and starts a
 * one-second DispatcherTimer; its ticks run on the window's thread and stop at zero.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using LanvoRo.ThisApp;
using Newtonsoft.Json;

namespace LanvoRo.WPF
{
    /// <summary>
    /// The box shown while the timed save waits: counts down the saved seconds.
    /// </summary>
    public partial class StopWatchWd : Window
    {
        /// <summary>
        /// The text colours SettingBox.SeColorIndex picks from (Timer Settings offers this list).
        /// </summary>
        public static readonly Brush[] TextColors =
            { Brushes.Black, Brushes.Red, Brushes.Blue, Brushes.Green, Brushes.DarkOrange, Brushes.Purple };

        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private int _leftTime = 30;

        public StopWatchWd()
        {
            InitializeComponent();
            try
            {
                // With no saved file the box keeps the plain defaults of its XAML.
                var box = JsonConvert.DeserializeObject<SettingBox>(File.ReadAllText(AppConfig.Instance.Paths.BoxSetup));
                // The seconds are cut to a whole number, so a saved 30.9 counts from 30; it is set
                // first so that a later failure still keeps it.
                _leftTime = (int)box.LeftTime;
                CustomTextBlock.Text = box.CustomText;
                // An index outside TextColors throws and ends the styling here, after the count
                // has already been taken.
                CustomTextBlock.Foreground = CountDownText.Foreground = TextColors[box.SeColorIndex];
                CustomTextBlock.FontSize = CountDownText.FontSize = box.FontSizeWd;
                CustomTextBlock.FontFamily = CountDownText.FontFamily = box.CtFontFamily;
                CustomTextBlock.FontWeight = CountDownText.FontWeight = box.CtFontWeight;
                CustomTextBlock.FontStyle = CountDownText.FontStyle = box.CtFontStyle;
                CustomTextBlock.FontStretch = CountDownText.FontStretch = box.CtFontStretch;
                // Manual start-up is needed for the saved Left and Top to take effect.
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = box.LeftWindow;
                Top = box.TopWindow;
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("Error reading JSON settings: " + e.Message);
            }

            CountDownText.Text = _leftTime + "s";
            _timer.Tick += Timer_Tick;
            // At zero or less the box shows that value and the timer never starts. From 3 the box
            // shows 3s, then 2s, 1s and 0s over three ticks, then stops.
            if (_leftTime > 0) _timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            _leftTime--;
            CountDownText.Text = _leftTime + "s";
            if (_leftTime <= 0) _timer.Stop();
        }
    }
}
