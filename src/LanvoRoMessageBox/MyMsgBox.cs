using System.Windows;

namespace LanvoRo.LanvoRoMessageBox
{
    /// <summary>
    /// The add-in's message box; callers act on the answer it returns.
    /// </summary>
    public static class MyMsgBox
    {
        public static MessageBoxResult Show(string message, string caption,
            MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None)
        {
            return MessageBox.Show(message, caption, button, image);
        }
    }
}
