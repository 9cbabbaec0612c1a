/*
 * Backs a settings panel for an embedded web host. Its fields mirror GlobalConfig.WebHost.Config:
 * the constructor loads them once, and SaveSettings writes them all back whenever most bound
 * properties change. Commands start, stop or restart the host through HostController, while a
 * status-changed handler and RefreshStatus keep IsWebHostStarted and LastAccessTime in step with
 * it. Web users are edited through EditingUsername and EditingPassword and copied to config as
 * WebHostUser records on every save. UpdatePreview turns the local addresses into preview URL text
 * and a QR code image carrying a JSON description of the host, and it reruns when Port or ApiToken
 * changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FirstFloor.ModernUI.Presentation;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using Newtonsoft.Json;
using QRCoder;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using FileStorage;
using NetworkQueries;
using Resources2;
using UserAccounts;

namespace WebHostControl
{
    /// <summary>
    /// View model whose bound properties mostly persist themselves: each setter that calls
    /// SaveSettings rewrites the whole web host configuration, not just its own value.
    /// </summary>
    class WebHostViewModel : InjectedNotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the bound properties. The constructor writes these directly, so
        /// loading neither triggers SaveSettings nor raises change notifications.
        /// </summary>
        private bool enableWebHostAutoStart;
        private int port;
        private string previewUrl;
        private ImageSource qrCodeImage;
        private IUserManager userManager;
        private bool enableDebugTool;
        private string debugToolPassword;
        private bool isWebHostStarted;
        private DateTime lastAccessTime;
        private string apiToken;
        private bool enableWebAuthentication;
        private ObservableCollection<UserAccount> users;
        private UserAccount selectedUser;
        private string editingUsername;
        private string editingPassword;
        private string webSiteName;
        private string aboutLink;
        private bool showHomepageVideoList;
        /// <summary>
        /// Command fields are assigned once in the constructor and never replaced afterwards.
        /// </summary>
        private ICommand viewAppsCommand;
        private ICommand viewApiCommand;
        private ICommand stopServerCommand;
        private ICommand restartServerCommand;
        private ICommand startServerCommand;
        private ICommand addNewUserCommand;
        private ICommand removeUserCommand;
        private ICommand generateRandomApiTokenCommand;
        /// <summary>
        /// Filled through the Inject attribute; the accessors only store and return the field.
        /// </summary>
        [InjectAttribute]
        public IUserManager UserManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return userManager;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                userManager = value;
            }
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WebHostViewModel()
        {
            // Values are read straight into fields rather than through setters; the setters would
            // call SaveSettings and write back a half-loaded state.
            enableWebHostAutoStart = GlobalConfig.WebHost.Config.AutoStart;
            isWebHostStarted = HostController.IsRunning();
            // port must be set before UpdatePreview, which reads Port for the URL suffix and the
            // QR payload.
            port = GlobalConfig.WebHost.Config.Port;
            UpdatePreview();
            enableDebugTool = GlobalConfig.WebHost.Config.EnableDebugTool;
            debugToolPassword = GlobalConfig.WebHost.Config.DebugToolPassword;
            apiToken = GlobalConfig.WebHost.Config.ApiToken;
            enableWebAuthentication = GlobalConfig.WebHost.Config.EnableWebAuthentication;
            // A null WebUsers array yields an empty list. Each entry is copied into a new
            // UserAccount, so edits stay local until SaveSettings rebuilds the config array.
            users = new ObservableCollection<UserAccount>(GlobalConfig.WebHost.Config.WebUsers?.Select(u =>
            {
                var user = new UserAccount();
                user.Id = u.Id;
                user.Username = u.Username;
                user.Password = u.Password;
                return user;
            }) ?? new UserAccount[0]);
            webSiteName = GlobalConfig.WebHost.Config.WebSiteName;
            aboutLink = GlobalConfig.WebHost.Config.AboutLink;
            showHomepageVideoList = GlobalConfig.WebHost.Config.ShowHomepageVideoList;
            // Appends the port from the saved config, not the field; the Port setter saves before
            // this can run, so the two normally agree.
            ViewAppsCommand = new RelayCommand(_ =>
            {
                Process.Start(StringResources.GetString(82300) + GlobalConfig.WebHost.Config.Port.ToString());
            });
            ViewApiCommand = new RelayCommand(_ =>
            {
                Process.Start(StringResources.GetString(82338));
            });
            AddNewUserCommand = new RelayCommand(OnAddNewUser);
            RemoveUserCommand = new RelayCommand(OnRemoveUser);
            StartServerCommand = new RelayCommand(OnStartServer);
            StopServerCommand = new RelayCommand(OnStopServer);
            RestartServerCommand = new RelayCommand(OnRestartServer);
            GenerateRandomApiTokenCommand = new RelayCommand(OnGenerateRandomApiToken);
            // Keeps the status current when the host starts or stops outside this view model; the
            // RefreshStatus call below also fills LastAccessTime, which the constructor does not
            // read directly.
            HostController.AddStatusChangedHandler(new EventHandler(OnStatusChanged));
            RefreshStatus();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStatusChanged(object sender, EventArgs e)
        {
            RefreshStatus();
        }

        /// <summary>
        /// Async void, so command callers return before the confirmation is answered. Only a Yes
        /// answer goes on to build a 12-character token.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void GenerateRandomApiToken()
        {
            MessageBoxEvent confirm = new MessageBoxEvent(StringResources.GetString(82486), StringResources.GetString(42660), MessageBoxButton.YesNo);
            await confirm.Invoke(null);
            if (confirm.MessageBoxResult != MessageBoxResult.Yes)
            {
                return;
            }
            StringBuilder builder = new StringBuilder(12);
            string characters = StringResources.GetString(82510);
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < 12; i++)
                {
                    random.GetBytes(buffer);
                    // Each character draws 4 fresh random bytes, reads them as a uint and reduces
                    // it modulo the character-set length; for example, 1000 with a 62-character
                    // set gives index 8.
                    int index = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)characters.Length);
                    builder.Append(characters[index]);
                }
            }
            // Going through the setter saves the token and then rebuilds the QR code, whose
            // hashtoken flag reads the token from config.
            ApiToken = builder.ToString();
        }

        /// <summary>
        /// Pulls live state from HostController; both setters raise change notifications so bound
        /// controls update.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshStatus()
        {
            IsWebHostStarted = HostController.IsRunning();
            LastAccessTime = HostController.LastAccessTime;
        }

        /// <summary>
        /// Guarded by the cached IsWebHostStarted flag, so a second start is ignored until
        /// RefreshStatus reports the host stopped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartServer()
        {
            if (IsWebHostStarted)
            {
                return;
            }
            try
            {
                // Auto-start is switched on and persisted before StartHost is attempted.
                EnableWebHostAutoStart = true;
                SaveSettings();
                HostController.StartHost();
                RegisterUrlAccess();
                // The message box is shown without awaiting it, so RefreshStatus below runs right
                // away.
                new MessageBoxEvent(StringResources.GetString(42638), StringResources.GetString(42660), MessageBoxButton.OK).Invoke(null);
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, StringResources.GetString(42672), StringResources.GetString(42698), 118);
                new MessageBoxEvent(StringResources.GetString(42882) + ex.Message + StringResources.GetString(42912), StringResources.GetString(42978), MessageBoxButton.OK).Invoke(null);
                // After any failure during start or URL registration, the host is stopped so it is
                // not left partly running.
                HostController.StopHost();
            }
            RefreshStatus();
        }

        /// <summary>
        /// Clears and persists auto-start before stopping, the reverse of StartServer, then
        /// refreshes the cached status.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StopServer()
        {
            EnableWebHostAutoStart = false;
            SaveSettings();
            HostController.StopHost();
            RefreshStatus();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RestartServer()
        {
            try
            {
                // Current settings are saved before the stop and start cycle.
                SaveSettings();
                HostController.StopHost();
                HostController.StartHost();
                RegisterUrlAccess();
                new MessageBoxEvent(StringResources.GetString(42998), StringResources.GetString(42660), MessageBoxButton.OK).Invoke(null);
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, StringResources.GetString(43024), StringResources.GetString(42698), 145);
                new MessageBoxEvent(StringResources.GetString(43054) + ex.Message + StringResources.GetString(42912), StringResources.GetString(42978), MessageBoxButton.OK).Invoke(null);
            }
            RefreshStatus();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RegisterUrlAccess()
        {
            Logger.Info(StringResources.GetString(43088));
            try
            {
                // Uses the running host's port rather than the view model's Port.
                int hostPort = HostController.Port;
                string command = string.Format(StringResources.GetString(43140), hostPort);
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = StringResources.GetString(43482);
                startInfo.Arguments = StringResources.GetString(43500) + command;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.Verb = StringResources.GetString(43510);
                Process process = Process.Start(startInfo);
                process.WaitForExit();
            }
            catch (Exception ex)
            {
                // Failures are only logged, so they never reach the catch blocks in StartServer or
                // RestartServer, which still report success.
                Logger.Warning(ex, StringResources.GetString(43524), StringResources.GetString(42698), 170);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void AddNewUser(object parameter)
        {
            if (string.IsNullOrWhiteSpace(EditingUsername))
            {
                await new MessageBoxEvent(StringResources.GetString(82638), StringResources.GetString(82660), MessageBoxButton.OK).Invoke(null);
                return;
            }
            if (string.IsNullOrWhiteSpace(EditingPassword))
            {
                await new MessageBoxEvent(StringResources.GetString(82638), StringResources.GetString(82660), MessageBoxButton.OK).Invoke(null);
                return;
            }
            // Duplicate check compares trimmed input, ignoring case under the current culture;
            // with "Admin" stored, entering " admin " is rejected.
            if (Users.FirstOrDefault(IsSameUsername) != null)
            {
                await new MessageBoxEvent(StringResources.GetString(82674) + EditingUsername + StringResources.GetString(82686), StringResources.GetString(82660), MessageBoxButton.OK).Invoke(null);
                return;
            }
            UserAccount user = new UserAccount();
            user.Id = Guid.NewGuid();
            // Name and password are stored trimmed, matching the form used by the duplicate check.
            user.Username = EditingUsername.Trim();
            user.Password = EditingPassword.Trim();
            Users.Add(user);
            // Clearing the inputs after adding lets the next entry start empty; the new list is
            // then persisted at once.
            EditingUsername = string.Empty;
            EditingPassword = string.Empty;
            SaveSettings();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRemoveUser(object parameter)
        {
            if (SelectedUser == null)
            {
                return;
            }
            Users.Remove(SelectedUser);
            SaveSettings();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveSettings()
        {
            // Any port outside 2 to 65534 becomes 80. For example, Port 0 sets 80 through the
            // setter, which reruns UpdatePreview and a nested SaveSettings with the valid 80, and
            // then this call finishes saving.
            if (Port <= 1 || Port >= 65535)
            {
                Port = 80;
            }
            GlobalConfig.WebHost.Config.AutoStart = EnableWebHostAutoStart;
            GlobalConfig.WebHost.Config.EnableDebugTool = EnableDebugTool;
            // The whole user array is replaced with fresh WebHostUser copies, so removals and
            // additions both take effect.
            GlobalConfig.WebHost.Config.WebUsers = Users.Select(u =>
            {
                var user = new WebHostUser();
                user.Id = u.Id;
                user.Username = u.Username;
                user.Password = u.Password;
                return user;
            }).ToArray();
            // Strings are trimmed only in config, while the fields keep what was typed; null stays
            // null.
            GlobalConfig.WebHost.Config.DebugToolPassword = DebugToolPassword?.Trim();
            GlobalConfig.WebHost.Config.ApiToken = ApiToken?.Trim();
            GlobalConfig.WebHost.Config.EnableWebAuthentication = EnableWebAuthentication;
            GlobalConfig.WebHost.Config.Port = Port;
            GlobalConfig.WebHost.Config.WebSiteName = WebSiteName?.Trim();
            GlobalConfig.WebHost.Config.AboutLink = AboutLink?.Trim();
            GlobalConfig.WebHost.Config.ShowHomepageVideoList = ShowHomepageVideoList;
            GlobalConfig.WebHost.Save();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdatePreview()
        {
            // No suffix for port 80; for 8080, each address gets a resource separator followed by
            // "8080".
            string portSuffix = Port != 80 ? StringResources.GetString(3586) + Port.ToString() : string.Empty;
            IPAddress[] addresses = AddressLookup.GetLocalAddresses();
            // One address per line, with duplicate strings removed.
            PreviewUrl = string.Join(Environment.NewLine, addresses.Select(ip => ip?.ToString() + portSuffix).Distinct());
            // The QR payload holds the address list, port, machine name, assembly version, and a
            // flag for whether the config has a non-blank API token.
            string content = JsonConvert.SerializeObject(new
            {
                type = StringResources.GetString(43550),
                ips = addresses.Select(ip => ip.ToString()).ToArray(),
                port = Port,
                name = Environment.MachineName,
                version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                hashtoken = !string.IsNullOrWhiteSpace(GlobalConfig.WebHost.Config.ApiToken)
            });
            QRCodeGenerator generator = new QRCodeGenerator();
            // Error correction level Q, drawn at 20 pixels per module.
            System.Drawing.Bitmap bitmap = new QRCode(generator.CreateQrCode(content, QRCodeGenerator.ECCLevel.Q)).GetGraphic(20);
            MemoryStream stream = new MemoryStream();
            try
            {
                // The bitmap is encoded to JPEG in memory, and a BitmapImage is built from the
                // rewound stream.
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                stream.Position = 0;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.StreamSource = stream;
                // OnLoad decodes the whole image during EndInit, so disposing the stream in
                // finally does not break the image.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                QrCodeImage = image;
            }
            finally
            {
                stream?.Dispose();
            }
        }

        public bool EnableWebHostAutoStart
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => enableWebHostAutoStart;
            // Raises a notification only; StartServer and StopServer save after setting this.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                enableWebHostAutoStart = value;
                OnPropertyChanged(StringResources.GetString(43608));
            }
        }

        public int Port
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => port;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Preview is rebuilt before saving, so an out-of-range value briefly shows in the
                // preview until SaveSettings replaces it with 80 through this same setter.
                port = value;
                UpdatePreview();
                SaveSettings();
                OnPropertyChanged(StringResources.GetString(43656));
            }
        }

        public string PreviewUrl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => previewUrl;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                previewUrl = value;
                OnPropertyChanged(StringResources.GetString(43668));
            }
        }

        public bool EnableDebugTool
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => enableDebugTool;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                enableDebugTool = value;
                SaveSettings();
                OnPropertyChanged(StringResources.GetString(43692));
            }
        }

        public string DebugToolPassword
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => debugToolPassword;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                debugToolPassword = value;
                SaveSettings();
                OnPropertyChanged(StringResources.GetString(43726));
            }
        }

        public bool IsWebHostStarted
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => isWebHostStarted;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                isWebHostStarted = value;
                OnPropertyChanged(StringResources.GetString(43764));
            }
        }

        public DateTime LastAccessTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => lastAccessTime;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                lastAccessTime = value;
                OnPropertyChanged(StringResources.GetString(43800));
            }
        }

        public ImageSource QrCodeImage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => qrCodeImage;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                qrCodeImage = value;
                OnPropertyChanged(StringResources.GetString(43832));
            }
        }

        public string ApiToken
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => apiToken;
            // Order matters: SaveSettings must write the token to config before UpdatePreview
            // reads it for the QR flag.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                apiToken = value;
                SaveSettings();
                UpdatePreview();
                OnPropertyChanged(StringResources.GetString(43858));
            }
        }

        public bool EnableWebAuthentication
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => enableWebAuthentication;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                enableWebAuthentication = value;
                SaveSettings();
                OnPropertyChanged(StringResources.GetString(43878));
            }
        }

        public ObservableCollection<UserAccount> Users
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => users;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                users = value;
                OnPropertyChanged(StringResources.GetString(43928));
            }
        }

        public UserAccount SelectedUser
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => selectedUser;
            // Selecting a user copies its name and password into the edit fields; a null selection
            // sets both to null.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                selectedUser = value;
                OnPropertyChanged(StringResources.GetString(43942));
                EditingUsername = selectedUser?.Username;
                EditingPassword = selectedUser?.Password;
            }
        }

        public string EditingUsername
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => editingUsername;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                editingUsername = value;
                OnPropertyChanged(StringResources.GetString(43970));
            }
        }

        public string EditingPassword
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => editingPassword;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                editingPassword = value;
                OnPropertyChanged(StringResources.GetString(44004));
            }
        }

        public string WebSiteName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => webSiteName;
            // A blank name is replaced with a resource default before being saved and announced.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                webSiteName = value;
                if (string.IsNullOrWhiteSpace(webSiteName))
                {
                    webSiteName = StringResources.GetString(44038);
                }
                SaveSettings();
                OnPropertyChanged(StringResources.GetString(44060));
            }
        }

        public string AboutLink
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => aboutLink;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                aboutLink = value;
                SaveSettings();
                OnPropertyChanged(StringResources.GetString(44086));
            }
        }

        public bool ShowHomepageVideoList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => showHomepageVideoList;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                showHomepageVideoList = value;
                SaveSettings();
                OnPropertyChanged(StringResources.GetString(44108));
            }
        }

        /// <summary>
        /// Command properties are set once and raise no change notification, so bindings must read
        /// them after construction.
        /// </summary>
        public ICommand ViewAppsCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => viewAppsCommand;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                viewAppsCommand = value;
            }
        }

        public ICommand ViewApiCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => viewApiCommand;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                viewApiCommand = value;
            }
        }

        public ICommand StopServerCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => stopServerCommand;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                stopServerCommand = value;
            }
        }

        public ICommand RestartServerCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => restartServerCommand;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                restartServerCommand = value;
            }
        }

        public ICommand StartServerCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => startServerCommand;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                startServerCommand = value;
            }
        }

        public ICommand AddNewUserCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => addNewUserCommand;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                addNewUserCommand = value;
            }
        }

        public ICommand RemoveUserCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => removeUserCommand;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                removeUserCommand = value;
            }
        }

        public ICommand GenerateRandomApiTokenCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => generateRandomApiTokenCommand;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                generateRandomApiTokenCommand = value;
            }
        }

        /// <summary>
        /// These handlers adapt RelayCommand's object parameter to the parameterless server and
        /// token methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStartServer(object parameter)
        {
            StartServer();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnStopServer(object parameter)
        {
            StopServer();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRestartServer(object parameter)
        {
            RestartServer();
        }

        /// <summary>
        /// Returns as soon as the async token method awaits its confirmation dialog.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnGenerateRandomApiToken(object parameter)
        {
            GenerateRandomApiToken();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAddNewUser(object parameter)
        {
            AddNewUser(parameter);
        }

        /// <summary>
        /// Comparison target for AddNewUser's duplicate check; it trims only the typed name, not
        /// the stored one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsSameUsername(UserAccount user)
        {
            return user.Username.Equals(EditingUsername.Trim(), StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
