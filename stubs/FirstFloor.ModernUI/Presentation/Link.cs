// Stand-in for FirstFloor.ModernUI.Presentation.Link (modified ModernUI, with Command): a named link to a page or a command.
using System;
using System.Windows.Input;

namespace FirstFloor.ModernUI.Presentation
{
    public class Link : NotifyPropertyChanged
    {
        string displayName;
        Uri source;
        ICommand command;

        public string DisplayName
        {
            get => displayName;
            set { displayName = value; OnPropertyChanged(); }
        }

        public Uri Source
        {
            get => source;
            set { source = value; OnPropertyChanged(); }
        }

        public ICommand Command
        {
            get => command;
            set { command = value; OnPropertyChanged(); }
        }
    }
}
