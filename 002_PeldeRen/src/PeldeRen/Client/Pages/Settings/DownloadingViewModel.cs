/*
 * Backs the downloading settings page. The constructor copies each stored value from
 * GlobalConfig.Connection.Config into a backing field, and each setter then writes its value back
 * to the config and saves at once. The aria2 and Transmission fields are not stored one by one:
 * any change rebuilds a whole integration object through UpdateAria2Url or UpdateTransmissionUrl,
 * which replaces the config entry, saves, and refreshes a preview string. The test commands use
 * that preview string as the endpoint and report the outcome through a MessageBoxEvent. Changes to
 * the speed limits also enqueue a ChangeDownloadSettingsEvent on EventHub.
 */
using AriaNet;
using AriaNet.Attributes;
using Zensatec.Configuration;
using FirstFloor.ModernUI.Presentation;
using PeldeRen.ClientLibrary.Tool;
using Torlatro.DownloadCenter;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Zensatec.Provider;
using Transmission.API.RPC;

namespace PeldeRen.Client.Pages.Settings
{
    public class DownloadingViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// The constructor fills backing fields directly rather than through the setters, so the
        /// clamps, saves and change notifications in those setters do not run for the loaded
        /// values. The exceptions are the two Selected…Integration properties and the two
        /// Update…Url calls, which do save.
        /// </summary>
        public DownloadingViewModel()
        {
            _enableStreamMode = GlobalConfig.Connection.Config.EnableStreamMode;
            _downloadSaveDirectory = GlobalConfig.Connection.Config.DownloadSaveDirectory;
            // The config holds the limit 1024 times larger than the view shows, and integer
            // division truncates it. For example, 2048 becomes 2, and 1500 becomes 1.
            _downloadSpeedLimit = (uint)(GlobalConfig.Connection.Config.DownloadSpeedLimit) / 1024;
            _uploadSpeedLimit = (uint)(GlobalConfig.Connection.Config.UploadSpeedLimit) / 1024;
            _maxDownloadTaskCount = (uint)GlobalConfig.Connection.Config.MaxDownloadTaskCount;
            _autoDownloadNewResourceNotification = GlobalConfig.Connection.Config.AutoDownloadNewResourceNotification;
            _autoEnterAcceleration = GlobalConfig.Connection.Config.AutoEnterAcceleration;
            _btEnginePort = GlobalConfig.Connection.Config.BtEnginePort;
            _enableCustomTracker = GlobalConfig.Connection.Config.EnableCustomTracker;
            _enableTrackerUpdate = GlobalConfig.Connection.Config.EnableTrackerUpdate;
            _enableUpnp = GlobalConfig.Connection.Config.EnableUpnp;
            _enableDht = GlobalConfig.Connection.Config.EnableDht;
            _enableHoleServer = GlobalConfig.Connection.Config.EnableHoleServer;
            _enableLocalDiscovery = GlobalConfig.Connection.Config.EnableLocalDiscovery;
            _copyTorrentToFolder = GlobalConfig.Connection.Config.CopyTorrentToFolder;
            _stopSeedingMinutes = GlobalConfig.Connection.Config.StopSeedingMinutes;
            // Replaces a missing Aria2 entry with a new object before reading its members, so the
            // reads below cannot dereference null.
            GlobalConfig.Connection.Config.Aria2 = GlobalConfig.Connection.Config.Aria2 ?? new Aria2Integration();
            _ariaHost = GlobalConfig.Connection.Config.Aria2.Host;
            _ariaPort = GlobalConfig.Connection.Config.Aria2.Port;
            _ariaPath = GlobalConfig.Connection.Config.Aria2.Path;
            _ariaEnableSsl = GlobalConfig.Connection.Config.Aria2.EnableSsl;
            _ariaToken = GlobalConfig.Connection.Config.Aria2.Token;
            // Must run after all five aria2 fields are assigned, because it reads them through the
            // public properties. It also writes and saves a rebuilt Aria2 object, so opening the
            // page already rewrites that config entry.
            UpdateAria2Url();
            // Guarded the same way as Aria2 so that the Transmission reads below have an object to
            // read from.
            GlobalConfig.Connection.Config.Transmission = GlobalConfig.Connection.Config.Transmission ?? new TransmissionIntegration();
            _transmissionHost = GlobalConfig.Connection.Config.Transmission.Host;
            _transmissionPort = GlobalConfig.Connection.Config.Transmission.Port;
            _transmissionPath = GlobalConfig.Connection.Config.Transmission.Path;
            _transmissionEnableSsl = GlobalConfig.Connection.Config.Transmission.EnableSsl;
            _transmissionUsername = GlobalConfig.Connection.Config.Transmission.Username;
            _transmissionPassword = GlobalConfig.Connection.Config.Transmission.Password;
            UpdateTransmissionUrl();
            // Runs after UpdateAria2Url, so when the stored value is -1 the setter resolves it
            // from the freshly rebuilt Aria2 object. Both assignments go through their setters and
            // therefore save.
            SelectedAutoDownloadIntegration = GlobalConfig.Connection.Config.DefaultAutoDownloadIntegration;
            SelectedRemoteDownloadIntegration = GlobalConfig.Connection.Config.DefaultRemoteDownloadIntegration;
            // Each command wraps a private handler that takes RelayCommand's object parameter and
            // ignores it.
            ChangeDirectoryCommand = new RelayCommand(ChangeDirectory);
            TestAria2UrlCommand = new RelayCommand(TestAria2);
            TestTransmissionUrlCommand=new RelayCommand(TestTransmission);
        }

        private bool _enableStreamMode;

        public bool EnableStreamMode
        {
            get { return this._enableStreamMode; }
            // Has no equality check, so every assignment raises PropertyChanged and saves the
            // config, even when the value is unchanged.
            set
            {
                this._enableStreamMode = value;
                base.OnPropertyChanged("EnableStreamMode");
                GlobalConfig.Connection.Config.EnableStreamMode = _enableStreamMode;
                GlobalConfig.Connection.Save();
            }
        }

        private string _downloadSaveDirectory;

        public string DownloadSaveDirectory
        {
            get { return this._downloadSaveDirectory; }
            // Also reached from ChangeDirectory after a folder is picked, so that path both saves
            // and notifies the view.
            set
            {
                this._downloadSaveDirectory = value;
                base.OnPropertyChanged("DownloadSaveDirectory");
                GlobalConfig.Connection.Config.DownloadSaveDirectory = _downloadSaveDirectory;
                GlobalConfig.Connection.Save();
            }
        }

        private uint _downloadSpeedLimit;
        public uint DownloadSpeedLimit
        {
            get { return this._downloadSpeedLimit; }
            set
            {
                // The equality check means an unchanged value causes no save and no event to be
                // queued.
                if (this._downloadSpeedLimit != value)
                {
                    this._downloadSpeedLimit = value;
                    base.OnPropertyChanged("DownloadSpeedLimit");
                    // Converts back to the stored scale by multiplying by 1024, so an entry of 5
                    // is stored as 5120.
                    GlobalConfig.Connection.Config.DownloadSpeedLimit = (int)_downloadSpeedLimit * 1024;
                    GlobalConfig.Connection.Save();
                    // The event carries both limits, read back from the config after the save, so
                    // a listener always receives the current pair even though only one limit
                    // changed.
                    var ddd = new ChangeDownloadSettingsEvent();
                    ddd.UploadSpeedLimit = GlobalConfig.Connection.Config.UploadSpeedLimit;
                    ddd.DownloadSpeedLimit = GlobalConfig.Connection.Config.DownloadSpeedLimit;
                    EventHub.Enqueue(ddd.Identify, ddd);
                }
            }
        }

        private uint _uploadSpeedLimit;

        public uint UploadSpeedLimit
        {
            get { return this._uploadSpeedLimit; }
            set
            {
                // Mirrors DownloadSpeedLimit: the value is scaled by 1024 when stored, and both
                // limits are sent in the queued event.
                if (this._uploadSpeedLimit != value)
                {
                    this._uploadSpeedLimit = value;
                    base.OnPropertyChanged("UploadSpeedLimit");
                    GlobalConfig.Connection.Config.UploadSpeedLimit = (int)_uploadSpeedLimit * 1024;
                    GlobalConfig.Connection.Save();
                    var ddd = new ChangeDownloadSettingsEvent();
                    ddd.UploadSpeedLimit = GlobalConfig.Connection.Config.UploadSpeedLimit;
                    ddd.DownloadSpeedLimit = GlobalConfig.Connection.Config.DownloadSpeedLimit;
                    EventHub.Enqueue(ddd.Identify, ddd);
                }
            }
        }

        public uint MaxDownloadTaskCount
        {
            get { return this._maxDownloadTaskCount; }
            set
            {
                // Clamps the value to 1..99. Because the type is uint, 0 is the only value below 1
                // and becomes 1, and 150 becomes 99. The clamped value is what gets stored and
                // shown.
                if (value < 1)
                {
                    value = 1;
                }
                if (value > 99)
                {
                    value = 99;
                }
                _maxDownloadTaskCount = value;
                // This notification and the property name are raised before the config is saved,
                // the same order as in most setters here.
                this.OnPropertyChanged("MaxDownloadTaskCount");
                GlobalConfig.Connection.Config.MaxDownloadTaskCount = (int)_maxDownloadTaskCount;
                GlobalConfig.Connection.Save();
            }
        }

        private uint _maxDownloadTaskCount;

        public bool AutoDownloadNewResourceNotification
        {
            get { return this._autoDownloadNewResourceNotification; }
            set
            {
                this._autoDownloadNewResourceNotification = value;
                base.OnPropertyChanged("AutoDownloadNewResourceNotification");
                GlobalConfig.Connection.Config.AutoDownloadNewResourceNotification = _autoDownloadNewResourceNotification;
                GlobalConfig.Connection.Save();
            }
        }

        private bool _autoDownloadNewResourceNotification;

        public bool AutoEnterAcceleration
        {
            get { return this._autoEnterAcceleration; }
            set
            {
                this._autoEnterAcceleration = value;
                base.OnPropertyChanged("AutoEnterAcceleration");
                GlobalConfig.Connection.Config.AutoEnterAcceleration = _autoEnterAcceleration;
                GlobalConfig.Connection.Save();
            }
        }

        private bool _autoEnterAcceleration;

        public int BtEnginePort
        {
            get { return this._btEnginePort; }
            set
            {
                // Clamps the value to 10000..65535, so 8080 is stored as 10000 and 70000 as 65535.
                // Here the config is saved before PropertyChanged is raised, the reverse of the
                // order in the speed-limit setters.
                if (value < 10000)
                {
                    value = 10000;
                }
                if (value > 65535)
                {
                    value = 65535;
                }
                _btEnginePort = value;
                GlobalConfig.Connection.Config.BtEnginePort = _btEnginePort;
                GlobalConfig.Connection.Save();
                base.OnPropertyChanged("BtEnginePort");
            }
        }

        private int _btEnginePort;

        public bool EnableCustomTracker
        {
            get { return this._enableCustomTracker; }
            set
            {
                // This and the following boolean settings all follow the same sequence: store the
                // value, write it to the config, save, then notify. None of them compares against
                // the old value first.
                this._enableCustomTracker = value;
                GlobalConfig.Connection.Config.EnableCustomTracker = _enableCustomTracker;
                GlobalConfig.Connection.Save();
                base.OnPropertyChanged("EnableCustomTracker");
            }
        }

        private bool _enableCustomTracker;

        public bool EnableTrackerUpdate
        {
            get { return this._enableTrackerUpdate; }
            set
            {
                this._enableTrackerUpdate = value;
                GlobalConfig.Connection.Config.EnableTrackerUpdate = _enableTrackerUpdate;
                GlobalConfig.Connection.Save();
                base.OnPropertyChanged("EnableTrackerUpdate");
            }
        }

        private bool _enableTrackerUpdate;

        public bool EnableUpnp
        {
            get { return this._enableUpnp; }
            set
            {
                this._enableUpnp = value;
                GlobalConfig.Connection.Config.EnableUpnp = _enableUpnp;
                GlobalConfig.Connection.Save();
                base.OnPropertyChanged("EnableUpnp");
            }
        }

        private bool _enableUpnp;

        public bool EnableDht
        {
            get { return this._enableDht; }
            set
            {
                this._enableDht = value;
                GlobalConfig.Connection.Config.EnableDht = _enableDht;
                GlobalConfig.Connection.Save();
                base.OnPropertyChanged("EnableDht");
            }
        }

        private bool _enableDht;

        public bool EnableHoleServer
        {
            get { return this._enableHoleServer; }
            set
            {
                this._enableHoleServer = value;
                GlobalConfig.Connection.Config.EnableHoleServer = _enableHoleServer;
                GlobalConfig.Connection.Save();
                base.OnPropertyChanged("EnableHoleServer");
            }
        }

        private bool _enableHoleServer;

        public bool EnableLocalDiscovery
        {
            get { return this._enableLocalDiscovery; }
            set
            {
                this._enableLocalDiscovery = value;
                GlobalConfig.Connection.Config.EnableLocalDiscovery = _enableLocalDiscovery;
                GlobalConfig.Connection.Save();
                base.OnPropertyChanged("EnableLocalDiscovery");
            }
        }

        private bool _enableLocalDiscovery;

        public bool CopyTorrentToFolder
        {
            get { return this._copyTorrentToFolder; }
            set
            {
                this._copyTorrentToFolder = value;
                GlobalConfig.Connection.Config.CopyTorrentToFolder = _copyTorrentToFolder;
                GlobalConfig.Connection.Save();
                base.OnPropertyChanged("CopyTorrentToFolder");
            }
        }

        private bool _copyTorrentToFolder;

        public int StopSeedingMinutes
        {
            get { return this._stopSeedingMinutes; }
            set
            {
                // Clamps the value to 10..525600, so 5 becomes 10. Because the clamped value is
                // written to the field, a bound view that rereads the property after the
                // notification shows the adjusted number.
                if (value < 10)
                {
                    value = 10;
                }
                if (value > 525600)
                {
                    value = 525600;
                }
                _stopSeedingMinutes = value;
                base.OnPropertyChanged("StopSeedingMinutes");
                GlobalConfig.Connection.Config.StopSeedingMinutes = _stopSeedingMinutes;
                GlobalConfig.Connection.Save();
            }
        }

        private int _stopSeedingMinutes;

        public string AriaHost
        {
            get { return this._ariaHost; }
            set
            {
                // Trimming uses the null-conditional operator, so a null host stays null rather
                // than throwing. The value is persisted only through UpdateAria2Url, not by a
                // direct config write.
                this._ariaHost = value?.Trim();
                base.OnPropertyChanged("AriaHost");
                UpdateAria2Url();
            }
        }

        private string _ariaHost;

        public int AriaPort
        {
            get { return this._ariaPort; }
            set
            {
                // Out-of-range values are reset to 6800 rather than clamped to the nearest bound.
                // For example, 0, -5 and 70000 all become 6800.
                if (value <= 0)
                {
                    value = 6800;
                }
                if (value > 65535)
                {
                    value = 6800;
                }
                this._ariaPort = value;
                base.OnPropertyChanged("AriaPort");
                // Every aria2 field change rebuilds and saves the whole Aria2 entry, so typing
                // into a bound text box saves once per update.
                UpdateAria2Url();
            }
        }

        private int _ariaPort;

        public string AriaPath
        {
            get { return this._ariaPath; }
            set
            {
                this._ariaPath = value?.Trim();
                base.OnPropertyChanged("AriaPath");
                UpdateAria2Url();
            }
        }

        private string _ariaPath;

        public bool AriaEnableSsl
        {
            get { return this._ariaEnableSsl; }
            set
            {
                this._ariaEnableSsl = value;
                base.OnPropertyChanged("AriaEnableSsl");
                UpdateAria2Url();
            }
        }

        private bool _ariaEnableSsl;

        public string AriaToken
        {
            get { return this._ariaToken; }
            set
            {
                // The trimmed token is both stored in the config and passed separately to
                // AriaManager when the connection is tested.
                this._ariaToken = value?.Trim();
                base.OnPropertyChanged("AriaToken");
                UpdateAria2Url();
            }
        }

        private string _ariaToken;

        /// <summary>
        /// Normally written only by UpdateAria2Url. TestAria2Url reads it as the endpoint, so it
        /// must reflect the current fields before a test runs.
        /// </summary>
        public string AriaUrlPreview
        {
            get { return this._ariaUrlPreview; }
            set
            {
                this._ariaUrlPreview = value;
                base.OnPropertyChanged("AriaUrlPreview");
            }
        }

        private string _ariaUrlPreview;

        public string TransmissionHost
        {
            get { return this._transmissionHost; }
            set
            {
                // Same pattern as the aria2 fields: trim with null kept as null, notify, then
                // rebuild and save the Transmission entry.
                this._transmissionHost = value?.Trim();
                base.OnPropertyChanged("TransmissionHost");
                UpdateTransmissionUrl();
            }
        }

        private string _transmissionHost;

        public int TransmissionPort
        {
            get { return this._transmissionPort; }
            set
            {
                // Invalid ports fall back to 9091 in the same reset-not-clamp way as AriaPort, so
                // 0 or 65536 becomes 9091.
                if (value <= 0)
                {
                    value = 9091;
                }
                if (value > 65535)
                {
                    value = 9091;
                }
                this._transmissionPort = value;
                base.OnPropertyChanged("TransmissionPort");
                UpdateTransmissionUrl();
            }
        }

        private int _transmissionPort;

        public string TransmissionPath
        {
            get { return this._transmissionPath; }
            set
            {
                this._transmissionPath = value?.Trim();
                base.OnPropertyChanged("TransmissionPath");
                UpdateTransmissionUrl();
            }
        }

        private string _transmissionPath;

        public bool TransmissionEnableSsl
        {
            get { return this._transmissionEnableSsl; }
            set
            {
                this._transmissionEnableSsl = value;
                base.OnPropertyChanged("TransmissionEnableSsl");
                UpdateTransmissionUrl();
            }
        }

        private bool _transmissionEnableSsl;

        public string TransmissionUsername
        {
            get { return this._transmissionUsername; }
            set
            {
                this._transmissionUsername = value?.Trim();
                base.OnPropertyChanged("TransmissionUsername");
                UpdateTransmissionUrl();
            }
        }

        private string _transmissionUsername;

        public string TransmissionPassword
        {
            get { return this._transmissionPassword; }
            set
            {
                // The password is trimmed like the other text fields, so leading and trailing
                // spaces in a password are not kept.
                this._transmissionPassword = value?.Trim();
                base.OnPropertyChanged("TransmissionPassword");
                UpdateTransmissionUrl();
            }
        }

        private string _transmissionPassword;

        /// <summary>
        /// Filled by UpdateTransmissionUrl and used as the address for TestTransmissionUrl.
        /// </summary>
        public string TransmissionUrlPreview
        {
            get { return this._transmissionUrlPreview; }
            set
            {
                this._transmissionUrlPreview = value;
                base.OnPropertyChanged("TransmissionUrlPreview");
            }
        }

        private string _transmissionUrlPreview;

        private void UpdateAria2Url()
        {
            // Builds a new object from the current property values instead of editing the stored
            // one. Only these five members are set here, so any other member is not copied from
            // the previous Aria2 object.
            var integration = new Aria2Integration()
            {
                Host = AriaHost,
                Port = AriaPort,
                Path = AriaPath,
                EnableSsl = AriaEnableSsl,
                Token = AriaToken,
            };
            GlobalConfig.Connection.Config.Aria2 = integration;
            GlobalConfig.Connection.Save();
            // The preview is whatever ToString of the integration produces. It is assigned through
            // the property so that the view is notified.
            AriaUrlPreview = integration.ToString();
        }

        private void UpdateTransmissionUrl()
        {
            // Same rebuild-then-replace approach as UpdateAria2Url, covering the six Transmission
            // fields.
            var integration = new TransmissionIntegration()
            {
                Host = TransmissionHost,
                Port = TransmissionPort,
                Path = TransmissionPath,
                EnableSsl = TransmissionEnableSsl,
                Username = TransmissionUsername,
                Password = TransmissionPassword
            };
            GlobalConfig.Connection.Config.Transmission = integration;
            GlobalConfig.Connection.Save();
            TransmissionUrlPreview = integration.ToString();
        }

        /// <summary>
        /// Declared async void so that the synchronous command handler can start it without
        /// awaiting. Failures inside the try are turned into a message box rather than being
        /// propagated.
        /// </summary>
        private async void TestAria2Url()
        {
            AriaManager aria2Manager = new AriaManager(AriaUrlPreview, AriaToken, HttpClientFactory.Default.GetHttpClient());
            try
            {
                // A successful GetVersion call is what counts as a passed test. The message box
                // lists the address, the reported version, and each enabled feature on its own
                // line.
                var ariaVersionInfo = await aria2Manager.GetVersion();
                await EventBaseExtension.Invoke(new MessageBoxEvent($"连接aria2成功。\n地址：{AriaUrlPreview}\n版本：{ariaVersionInfo.Version}\n支持的功能：\n{string.Join("\n", ariaVersionInfo.EnabledFeatures)}", "aria2测试工具", MessageBoxButton.OK));
            }
            catch (Exception ex)
            {
                // The failure message shows the tested address and the exception's Message text.
                await EventBaseExtension.Invoke(new MessageBoxEvent($"{AriaUrlPreview}\n原因：{ex.Message}", "aria2测试工具", MessageBoxButton.OK));
            }
        }

        private async void TestTransmissionUrl()
        {
            // Connects using the preview URL and the current credentials. A new GUID in "N" format
            // (32 hex digits with no hyphens) is passed as the second argument on every test.
            var client = new global::Transmission.API.RPC.Client(TransmissionUrlPreview, Guid.NewGuid().ToString("N"), TransmissionUsername, TransmissionPassword);
            try
            {
                // The test succeeds if the session information can be fetched. The message box
                // then shows the reported version and RPC version.
                var result = await client.GetSessionInformationAsync();
                await EventBaseExtension.Invoke(new MessageBoxEvent($"连接Transmission成功。\n地址：{TransmissionUrlPreview}\n版本：{result.Version}\nRPC版本：{result.RpcVersion}", "Transmission测试工具", MessageBoxButton.OK));
            }
            catch (Exception ex)
            {
                await EventBaseExtension.Invoke(new MessageBoxEvent($"{TransmissionUrlPreview}\n原因：{ex.Message}", "Transmission测试工具", MessageBoxButton.OK));
            }
        }

        public int SelectedAutoDownloadIntegration
        {
            get { return this._selectedAutoDownloadIntegration; }
            set
            {
                this._selectedAutoDownloadIntegration = value;
                // -1 is a sentinel meaning "derive from aria2": it becomes 1 when
                // Aria2.EnableAutoDownloadIntegration is true, and 0 when it is false or Aria2 is
                // null. The ?? binds before ?:, so the condition is the whole coalesced value.
                if (this._selectedAutoDownloadIntegration == -1)
                {
                    this._selectedAutoDownloadIntegration = GlobalConfig.Connection.Config.Aria2?.EnableAutoDownloadIntegration ?? false ? 1 : 0;
                }
                else if (this._selectedAutoDownloadIntegration == 0 && GlobalConfig.Connection.Config.Aria2 != null)
                {
                    // Choosing 0 also clears the aria2 flag, so a later -1 resolves to 0. Any
                    // other value is stored unchanged, without touching the flag.
                    GlobalConfig.Connection.Config.Aria2.EnableAutoDownloadIntegration = false;
                }
                // Stores the resolved value, so this setter never writes -1 back to the config.
                GlobalConfig.Connection.Config.DefaultAutoDownloadIntegration = _selectedAutoDownloadIntegration;
                GlobalConfig.Connection.Save();
                base.OnPropertyChanged("SelectedAutoDownloadIntegration");
            }
        }

        private int _selectedAutoDownloadIntegration;

        public int SelectedRemoteDownloadIntegration
        {
            get { return this._selectedRemoteDownloadIntegration; }
            set
            {
                // Unlike the auto-download selection, any integer is stored as given, with no
                // sentinel handling.
                this._selectedRemoteDownloadIntegration = value;
                GlobalConfig.Connection.Config.DefaultRemoteDownloadIntegration = _selectedRemoteDownloadIntegration;
                GlobalConfig.Connection.Save();
                base.OnPropertyChanged("SelectedRemoteDownloadIntegration");
            }
        }

        private int _selectedRemoteDownloadIntegration;

        public ICommand ChangeDirectoryCommand { get; set; }

        public ICommand TestAria2UrlCommand { get; set; }

        public ICommand TestTransmissionUrlCommand { get; set; }

        private void ChangeDirectory(object parameter)
        {
            var dialog = new FolderBrowserDialog()
            {
                ShowNewFolderButton = true
            };
            // Any dialog result other than Cancel is accepted. The path goes through the
            // DownloadSaveDirectory setter, which saves it and notifies the view.
            if (dialog.ShowDialog() != DialogResult.Cancel)
            {
                this.DownloadSaveDirectory = dialog.SelectedPath;
            }
        }

        private void TestAria2(object parameter)
        {
            // Starts the async test and returns at once. The command itself completes before the
            // message box appears.
            TestAria2Url();
        }

        private void TestTransmission(object parameter)
        {
            TestTransmissionUrl();
        }
    }
}
