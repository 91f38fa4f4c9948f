using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LanvoRo.Others
{
    /// <summary>
    /// Base for rows and view models whose bound controls follow changes made from code.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
