/*
 * Holds a bindable provider row and a settings page bound to an UpdateSettingsViewModel. In
 * ProviderInfo, the four descriptive strings are plain storage that raise no change notification,
 * while setting UseProxy or IsEnabled to a different value notifies bindings and sets ValueChanged
 * to true. Nothing in this file sets ValueChanged back to false.
 */
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Presentation;
using Torlatro.Injection.ModernUI;
using UpdateSettings;

namespace PeldeRen.Client.Pages.Settings {
    public class ProviderInfo : InjectedNotifyPropertyChanged {
        private string _providerName;

        public string ProviderName {
            get => _providerName;
            set => _providerName = value;
        }

        private string _internalName;

        public string InternalName {
            get => _internalName;
            set => _internalName = value;
        }

        private string _version;

        public string Version {
            get => _version;
            set => _version = value;
        }

        private string _description;

        public string Description {
            get => _description;
            set => _description = value;
        }

        private bool _useProxy;

        public bool UseProxy {
            get => _useProxy;
            set {
                // Assigning the current value does nothing, so re-applying the same state raises
                // no notification and does not mark the row as changed.
                if (_useProxy != value) {
                    _useProxy = value;
                    OnPropertyChanged();
                    ValueChanged = true;
                }
            }
        }

        private bool _isEnabled;

        public bool IsEnabled {
            get => _isEnabled;
            set {
                if (_isEnabled != value) {
                    _isEnabled = value;
                    OnPropertyChanged();
                    ValueChanged = true;
                }
            }
        }

        private bool _valueChanged;

        /// <summary>
        /// Unlike the two toggles, this setter notifies on every assignment, even when the value is
        /// the same.
        /// </summary>
        public bool ValueChanged {
            get => _valueChanged;
            set {
                _valueChanged = value;
                OnPropertyChanged();
            }
        }
    }

    public partial class ServiceSettingsPage : UserControl {
        public ServiceSettingsPage() {
            InitializeComponent();
            // Each page instance creates its own UpdateSettingsViewModel as its binding source.
            DataContext = new UpdateSettingsViewModel();
        }
    }
}
