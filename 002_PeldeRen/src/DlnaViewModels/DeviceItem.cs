/*
 * Holds one DLNA device entry for data binding. Url, Name, Description and IsFromHistory raise
 * change notification through the NotifyPropertyChanged base on every set, even when the value is
 * unchanged. The two commands are plain properties that the caller fills in.
 */
using FirstFloor.ModernUI.Presentation;
using PeldeRen.Client.AppWindow.Dlna;
using System.Windows.Input;

namespace DlnaViewModels
{
    class DeviceItem : NotifyPropertyChanged
    {

        /// <summary>
        /// Stored as object, but this field is only assigned from the string setter, so the cast in
        /// the getter holds; the same applies to _name and _description.
        /// </summary>
        private object _url;
        public string Url
        {
            get => (string)_url;
            set
            {
                _url = value;
                OnPropertyChanged(nameof(Url));
            }
        }

        private object _name;
        public string Name
        {
            get => (string)_name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }


        private object _description;
        public string Description
        {
            get => (string)_description;
            set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        public ICommand TryPlayCommand { get; set; }

        public ICommand RemoveFromHistoryCommand { get; set; }


        /// <summary>
        /// The source device sits behind get/set methods, so replacing it raises no change
        /// notification.
        /// </summary>
        private DLNADevice _origDevice;

        public DLNADevice GetDevice()
        {
            return _origDevice;
        }

        public void SetDevice(DLNADevice device)
        {
            _origDevice = device;
        }


        private bool _isFromHistory;

        public bool IsFromHistory
        {
            get { return _isFromHistory; }
            set
            {
                _isFromHistory = value;
                OnPropertyChanged(nameof(IsFromHistory));
            }
        }

    }
}
