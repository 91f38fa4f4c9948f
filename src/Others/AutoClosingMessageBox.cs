using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace LanvoRo.Others
{
    /// <summary>
    /// Shows a message that closes itself after the given time; the constructor returns once it
    /// has closed.
    /// </summary>
    public class AutoClosingMessageBox
    {
        public AutoClosingMessageBox(string text, string caption, int timeout)
        {
            var window = new Window
            {
                Title = caption,
                Content = new TextBlock { Text = text, Margin = new Thickness(20) },
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Topmost = true
            };
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(timeout) };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                window.Close();
            };
            timer.Start();
            window.ShowDialog();
        }
    }
}
