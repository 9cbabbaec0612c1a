// Stand-in for FirstFloor.ModernUI.Presentation.NotifyPropertyChanged.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FirstFloor.ModernUI.Presentation
{
    public abstract class NotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
