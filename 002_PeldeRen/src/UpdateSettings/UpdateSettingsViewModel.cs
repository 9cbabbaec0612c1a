/*
 * Backs a settings page for update and connection options by keeping each choice in the shared
 * GlobalConfig.Connection.Config. The constructor copies the stored values into private fields.
 * After that, every setter updates its field, raises a change notification and writes only its own
 * setting through SaveConfig. UpdateStatus follows the injected UpdateManager through its
 * StatusChanged event. CheckUpdateCommand reads that status to decide whether it may run, and when
 * it runs it either shows a message box or refreshes and then runs the update.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Torlatro.Injection.ModernUI;
using FirstFloor.ModernUI.Presentation;
using Torlatro.Injection;
using Zensatec.ClientModel;
using System.Windows;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Zensatec.Configuration;
using System.Windows.Input;
using PeldeRen.ClientLibrary;
using PeldeRen.Client;

namespace UpdateSettings
{
    /// <summary>
    /// View model whose properties mirror settings in the shared connection config. It also exposes
    /// the state of the update manager to the page.
    /// </summary>
    class UpdateSettingsViewModel : InjectedNotifyPropertyChanged
    {
        /// <summary>
        /// The constructor reads this property, so it must already be assigned when the constructor
        /// body runs, or the status lines will throw.
        /// </summary>
        [Inject]
        public IUpdateManager UpdateManager { get; set; }
        public UpdateSettingsViewModel()
        {
            // Fields are filled directly rather than through the properties, so loading does not
            // trigger one save per setting. Each setter saves only its own setting, so the pages
            // built over this class never write back one another's values.
            enableMatchService = GlobalConfig.Connection.Config.EnableMatchService;
            commentThreshold = GlobalConfig.Connection.Config.AcplayCommentThresholdCount;
            preferCache = GlobalConfig.Connection.Config.PreferCache;
            addToFavorite = GlobalConfig.Connection.Config.AutoAddToFavorite;
            cacheExpireDays = GlobalConfig.Connection.Config.CacheExpireDays;

            useProxy = GlobalConfig.Connection.Config.UseProxy;
            proxyServer = GlobalConfig.Connection.Config.ProxyServer;
            proxyPort = GlobalConfig.Connection.Config.ProxyPort;
            enableAutoUpdate = GlobalConfig.Connection.Config.EnableAutoUpdate;
            notifyOnUpdateDownloaded = GlobalConfig.Connection.Config.NotifyOnUpdateDownloaded;

            // Only channel 0 counts as stable on load, so a stored 2 shows as unchecked just as 1
            // does.
            useStableChannel = GlobalConfig.Connection.Config.UpdateChannel == 0;
            endPoint = GlobalConfig.Connection.Config.EndPoint;

            // The status is copied once and then kept current by the event handler. Without the
            // copy, UpdateStatus would keep its default until the first status change.
            updateStatus = UpdateManager.Status;
            UpdateManager.StatusChanged += UpdateManager_StatusChanged;
            // The command can run while no check or update is under way: Idle, NoUpdate,
            // UpdateFailed or WaitForDownloading. In any other status the button stays disabled.
            this.CheckUpdateCommand = new RelayCommand(async a =>
            {
                // The async lambda is awaited inside the command, so an exception from the update
                // calls surfaces there and not to the caller of Execute.
                await CheckAndInstallUpdate();
            }, a => UpdateStatus == ProductUpdateStatus.Idle || UpdateStatus == ProductUpdateStatus.NoUpdate
                    || UpdateStatus == ProductUpdateStatus.UpdateFailed || UpdateStatus == ProductUpdateStatus.WaitForDownloading);
        }

        /// <summary>
        /// In a packaged build this only shows a message. Otherwise it asks the manager to refresh
        /// its status and then to run the update, in that order.
        /// </summary>
        private async Task CheckAndInstallUpdate()
        {
            // Packaged installs take the message box branch and never reach UpdateManager.
            if (PeldeRen.Client.PackageIdentity.IsUwp)
            {
                await new MessageBoxEvent(Application.ResourceAssembly.GetLocalizedString("NoUpdateAvailable+"), Application.ResourceAssembly.GetLocalizedString("NotifyUpdate+"), MessageBoxButton.OK).Invoke(null);
            }
            else
            {
                // The status is refreshed before ExecuteUpdate runs. Each awaited step can raise
                // StatusChanged, which moves UpdateStatus and so the command's enabled state.
                await UpdateManager.RefreshProductUpdateStatus();
                await UpdateManager.ExecuteUpdate();
            }
        }
        #region 配置
        private bool enableMatchService;
        public bool EnableMatchService
        {
            get => enableMatchService;
            set
            {
                enableMatchService = value;
                OnPropertyChanged(nameof(EnableMatchService));
                // The field and the notification change before the save, so if writing or saving
                // throws, the bound control already shows the new value.
                SaveConfig(c => c.EnableMatchService = value);
            }
        }

        private int commentThreshold;
        public int CommentThreshold
        {
            get => commentThreshold; set
            {
                commentThreshold = value;
                OnPropertyChanged(nameof(CommentThreshold));
                SaveConfig(c => c.AcplayCommentThresholdCount = value);
            }
        }
        private bool preferCache;

        public bool PreferCache
        {
            get => preferCache;
            set
            {
                preferCache = value;
                OnPropertyChanged(nameof(PreferCache));
                SaveConfig(c => c.PreferCache = value);
            }
        }
        private bool addToFavorite;

        public bool AddToFavorite
        {
            get => addToFavorite;
            set
            {
                addToFavorite = value;
                OnPropertyChanged(nameof(AddToFavorite));
                SaveConfig(c => c.AutoAddToFavorite = value);
            }
        }
        private int cacheExpireDays;
        /// <summary>
        /// 缓存过期天数
        /// </summary>
        public int CacheExpireDays
        {
            get => cacheExpireDays;
            set
            {
                cacheExpireDays = value;
                OnPropertyChanged(nameof(CacheExpireDays));
                SaveConfig(c => c.CacheExpireDays = value);
            }
        }
        private bool useProxy;
        public bool UseProxy
        {
            get => useProxy; set
            {
                useProxy = value;
                OnPropertyChanged(nameof(UseProxy));
                SaveConfig(c => c.UseProxy = value);
            }
        }
        private string proxyServer;
        public string ProxyServer
        {
            get => proxyServer; set
            {
                proxyServer = value;
                OnPropertyChanged(nameof(ProxyServer));
                SaveConfig(c => c.ProxyServer = value);
            }
        }

        private string proxyPort;
        public string ProxyPort
        {
            get => proxyPort; set
            {
                // The input is normalized before it is stored. For example, "08080" becomes "8080"
                // and "abc" becomes the "Port" application resource.
                proxyPort = AdjustPortString(value);
                OnPropertyChanged(nameof(ProxyPort));
                // The adjusted field is saved, not the raw value, so the config and the displayed
                // text agree.
                SaveConfig(c => c.ProxyPort = proxyPort);
            }
        }
        private bool enableAutoUpdate;
        public bool EnableAutoDownloadUpdate
        {
            get => enableAutoUpdate;
            set
            {
                enableAutoUpdate = value;
                OnPropertyChanged(nameof(EnableAutoDownloadUpdate));
                SaveConfig(c => c.EnableAutoUpdate = value);
            }
        }
        private bool notifyOnUpdateDownloaded;
        public bool NotifyOnUpdateDownloaded
        {
            get => notifyOnUpdateDownloaded;
            set
            {
                notifyOnUpdateDownloaded = value;
                OnPropertyChanged(nameof(NotifyOnUpdateDownloaded));
                SaveConfig(c => c.NotifyOnUpdateDownloaded = value);
            }
        }
        private bool useStableChannel;
        public bool UseStableChannel
        {
            get => useStableChannel;
            set
            {
                useStableChannel = value;
                OnPropertyChanged(nameof(UseStableChannel));
                // Unchecking always stores 1, whatever non-stable channel was stored before.
                SaveConfig(c => c.UpdateChannel = value ? 0 : 1);
            }
        }

        #endregion
        private ProductUpdateStatus updateStatus;

        public ProductUpdateStatus UpdateStatus
        {
            get { return updateStatus; }
            set
            {
                // Besides the handler, any code that assigns this property changes what the
                // command predicate sees. The setter itself performs no check.
                updateStatus = value;
                OnPropertyChanged(nameof(UpdateStatus));
            }
        }

        private ICommand checkUpdateCommand;
        /// <summary>
        /// Forwards each new status from the manager into UpdateStatus, so bindings and the
        /// command's enablement predicate see it.
        /// </summary>
        private void UpdateManager_StatusChanged(object sender, ProductUpdateStatusChangedEventArgs e)
        {
            UpdateStatus = e.NewStatus;
        }

        public ICommand CheckUpdateCommand
        {
            get => checkUpdateCommand;
            set
            {
                checkUpdateCommand = value;
            }
        }
        #region 客户端配置
        private string endPoint;

        public string EndPoint
        {
            get { return endPoint; }
            set
            {
                endPoint = value;
                OnPropertyChanged(nameof(EndPoint));
                // The value is applied to the current client configuration as well as persisted,
                // so the running client and the saved file hold the same endpoint.
                ClientConfiguration.Current.EndPoint = endPoint;
                SaveConfig(c => c.EndPoint = endPoint);
            }
        }

        /// <summary>
        /// 调整输入的端口，无法解析为数字时返回默认端口
        /// </summary>
        /// <param name="port">端口</param>
        /// <returns>端口字符串</returns>
        private string AdjustPortString(string port)
        {
            // The value of p matters only when TryParse succeeds.
            int p= 0;
            // TryParse accepts surrounding whitespace and a sign, so " 80 " yields "80" and "-1"
            // yields "-1". Null, empty or out-of-range text goes to the resource fallback.
            if (int.TryParse(port, out p))
                return p.ToString();
            else
                return (string)Application.Current.Resources["Port"];
        }

        /// <summary>
        /// Writes the one setting that changed into the shared config and saves it, so values
        /// altered on another page since this one was built are kept. Stable is stored as 0 and
        /// any other choice as 1.
        /// </summary>
        private void SaveConfig(Action<ConnectionSettings> write)
        {
            // The action mutates the live shared config object, and Save then persists the whole
            // object, including changes made elsewhere.
            write(GlobalConfig.Connection.Config);
            GlobalConfig.Connection.Save();            
        }
        #endregion
    }
}
