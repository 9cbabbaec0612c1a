/*
 * Holds one bindable file-extension entry: a checked flag that starts true, a description and the
 * extension text. Each setter raises a property-changed notification on every assignment, even
 * when the value is unchanged.
 */
using FirstFloor.ModernUI.Presentation;
using Torlatro.Injection.ModernUI;

namespace PeldeRen.Client.Pages.Settings
{
    public class ExtensionInfo : InjectedNotifyPropertyChanged
    {
        private bool _isChecked = true;
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                // Using nameof keeps the notified name matched to the property if it is renamed.
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        private string _typeIntro;
        public string TypeIntro
        {
            get => _typeIntro;
            set
            {
                _typeIntro = value;
                OnPropertyChanged(nameof(TypeIntro));
            }
        }

        private string _extension;
        public string Extension
        {
            get => _extension;
            set
            {
                _extension = value;
                OnPropertyChanged(nameof(Extension));
            }
        }
    }
}
