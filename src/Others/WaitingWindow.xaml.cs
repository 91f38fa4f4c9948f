using System.Windows;

namespace LanvoRo.Others
{
    /// <summary>
    /// The small "please wait" window shown around long family work.
    /// </summary>
    public partial class WaitingWindow : Window
    {
        public WaitingWindow()
        {
            InitializeComponent();
            Icon = AppConfig.Instance.IconWindow;
        }
    }
}
