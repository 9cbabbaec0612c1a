/*
 * Backs the main window: the constructor builds the title-bar link sets, wires the commands,
 * subscribes to login and event-hub events, applies proxy, endpoint and appearance settings, and
 * installs the file-type predicates on the frame helper manager. Dropped files enter through
 * FileDropped, which handles a single category in a fixed priority and hands off to the load
 * managers, the play list or the event hub. Screenshot requests arrive as TakeScreenshot events
 * and go to OnTakeScreenShot, which tries the player kernel first and falls back to a GDI copy of
 * a window. The constructor dereferences the injected managers, so they must already be set when
 * it runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using App.UiDispatch;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Player;
using FirstFloor.ModernUI;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;
using Hardcodet.Wpf.TaskbarNotification;
using InjectedWindows;
using PeldeRen.Client.AppWindow;
using PeldeRen.Client.Properties;
using PeldeRen.ClientLibrary;
using PeldeRen.ClientLibrary.Tool;
using Torlatro.DmEngine;
using Torlatro.DownloadCenter;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;

namespace PeldeRen.Client
{
    public class MainWindowViewModel : InjectedNotifyPropertyChanged
    {
        [Inject]
        public IFrameHelperManager FrameHelperManager { get; set; }
        [Inject]
        public IUserManager UserManager { get; set; }
        [Inject]
        public IThirdPartyManager ThirdPartyManager { get; set; }
        [Inject]
        public ILoadManager LoadManager { get; set; }
        [Inject]
        public IPlayListManager PlayListManager { get; set; }
        [Inject]
        public IContext Context { get; set; }
        public ICommand LoginCommand { get; set; }
        public ICommand SwitchTopMostCommand { get; set; }
        public ICommand SwitchMainMenuVisibleCommand { get; set; }
        public ICommand ShareScreenCommand { get; set; }

        /// <summary>
        /// Extensions are split from a '|'-separated resource and upper-cased without a dot, and
        /// the predicates below normalise a path's extension the same way before comparing. Select
        /// is lazy, so the split and upper-casing run again on every enumeration.
        /// </summary>
        readonly IEnumerable<string> _fileSupportedExtensions = Resources.SupportedExtensions.Split('|').Select(s => s.ToUpper());
        readonly IEnumerable<string> _subtitleFileSupportedExtensions = Resources.SupportedSubtitleExtensions.Split('|').Select(s => s.ToUpper());
        readonly Link _titleLinksLogin = new Link {DisplayName = Resources.TitleBarLoginButton, Source = new Uri(@"/Settings/UserSettings.xaml", UriKind.Relative)};
        /// <summary>
        /// The download link opens a modal platform picker, and only the non-UWP link set includes
        /// it.
        /// </summary>
        readonly Link _titleLinksDownload = new Link
        {
            DisplayName = Resources.TitleBarDownloadButton,
            Command = new RelayCommand(_ =>
            {
                new PlatformSelectWindow().ShowDialogEx();
            })
        };
        readonly Link _titleLinksSettings = new Link {DisplayName = Resources.TitleBarSettingsButton, Source = new Uri(@"/Settings/GeneralSettings.xaml", UriKind.Relative)};
        /// <summary>
        /// The share link starts a process on the formatted resource string, with the executing
        /// assembly's version filled into its placeholder.
        /// </summary>
        readonly Link _titleLinksShare = new Link
        {
            DisplayName = Resources.TitleBarShareButton,
            Command = new RelayCommand(_ =>
            {
                Process.Start(string.Format(Resources.UwpShareRequest, Assembly.GetExecutingAssembly().GetName().Version));
            })
        };

        /// <summary>
        /// _titleLinksFull and _titleLinksLight are fixed sets built in the constructor, and
        /// _titleLinks is whichever one is currently bound.
        /// </summary>
        LinkCollection _titleLinksFull;
        LinkCollection _titleLinksLight;
        LinkCollection _titleLinks;
        BitmapImage _logoIcon = new BitmapImage(new Uri("pack://application:,,,/Resources/Logo.png", UriKind.RelativeOrAbsolute));
        bool _isTopMost;
        /// <summary>
        /// Starts true to match TitleLinks, which the constructor first sets to the full set.
        /// </summary>
        bool _isMainMenuVisible = true;
        string _userName;

        public MainWindowViewModel()
        {
            if (App.IsUwp)
            {
                _titleLinksFull = new LinkCollection
                {
                    _titleLinksLogin,
                    _titleLinksSettings,
                    _titleLinksShare
                };
            }
            else
            {
                _titleLinksFull = new LinkCollection
                {
                    _titleLinksLogin,
                    _titleLinksDownload,
                    _titleLinksSettings,
                    _titleLinksShare
                };
            }
            _titleLinksLight = new LinkCollection
            {
                _titleLinksLogin,
                _titleLinksSettings
            };

            // Assigned through the property rather than the field so the binding receives a change
            // notification.
            TitleLinks = _titleLinksFull;

            // The command ignores its parameter and navigates the home frame to the same user
            // settings page that the login link points to.
            LoginCommand = new RelayCommand(buttonClicked);
            SwitchTopMostCommand = new RelayCommand(p => IsTopMost = !IsTopMost);

            // User names are not set here directly: this handler enqueues UserNameChanged, and the
            // event-hub handler registered below writes UserName.
            UserManager.Status.LoginStatusChanged += _UserManager_LoginStatusChanged;

            SwitchMainMenuVisibleCommand = new RelayCommand(p => IsMainMenuVisible = !IsMainMenuVisible);
            // The button always asks for a window shot (Item1 false) and takes Item2 from the
            // PreferNative setting, while other publishers of the same event can request a
            // whole-screen shot.
            ShareScreenCommand = new RelayCommand(async _ =>
            {
                await EventHub.Enqueue(EventHubEvents.TakeScreenshot, new Tuple<bool, bool>(false, GlobalConfig.SaveScreen.Config.PreferNative));
            });

            EventHub.RegisterEventHandler<Tuple<bool, bool>>(EventHubEvents.TakeScreenshot, OnTakeScreenShot);
            EventHub.RegisterEventHandler<string[]>(EventHubEvents.CommentFileToLoad, LoadCommentFile);
            EventHub.RegisterEventHandler<string>(EventHubEvents.UserNameChanged, name => { UserName = name; return Task.FromResult(0); });

            ReadProxyConfiguration();

            CachedImage.HttpClientBuilder = () => HttpClientFactory.Default.GetHttpClient();
            AppearanceManager.Current.AccentColor = System.Windows.Media.Color.FromRgb(
                GlobalConfig.Appearance.Config.ColorR,
                GlobalConfig.Appearance.Config.ColorG,
                GlobalConfig.Appearance.Config.ColorB);
            // The configured integer is cast straight to the FontSize enum, and C# performs the
            // cast even for values that are not defined members.
            AppearanceManager.Current.FontSize = (FontSize)GlobalConfig.Appearance.Config.FontSize;

            // The predicate is combined with any existing delegate rather than replacing it, and
            // invoking a multicast Func returns only the last delegate's result. For example,
            // "clip.mp4" is normalised to "MP4" before the lookup.
            FrameHelperManager.IsMediaFileSupported = FrameHelperManager.IsMediaFileSupported +
                                                      new Func<string, bool>(s => File.Exists(s) && _fileSupportedExtensions.Contains(Path.GetExtension(s).TrimStart('.').ToUpper()));

            // A comment file counts as supported when it exists and the third-party manager
            // returns a provider for it, with true passed as the second argument.
            FrameHelperManager.IsCommentFileSupported = (file) => File.Exists(file) && ThirdPartyManager.GetProvider(file, true) != null;

            // Same normalisation as for media files: "movie.ass" is checked as "ASS".
            FrameHelperManager.IsSubtitleFileSupported = s => File.Exists(s) && _subtitleFileSupportedExtensions.Contains(Path.GetExtension(s).TrimStart('.').ToUpper());
        }

        /// <summary>
        /// An async void event handler: only LoggedOut and LoggedIn produce an event, and any other
        /// status is ignored. Logging out publishes an empty string, which clears UserName.
        /// </summary>
        async void _UserManager_LoginStatusChanged(object sender, LoginStatusChangedEventArgs e)
        {
            LoginStatus newLoginStatus = e.NewLoginStatus;
            if (newLoginStatus == LoginStatus.LoggedOut)
            {
                await EventHub.Enqueue(EventHubEvents.UserNameChanged, string.Empty);
            }
            else if (newLoginStatus == LoginStatus.LoggedIn)
            {
                await EventHub.Enqueue(EventHubEvents.UserNameChanged, UserManager.Status.ScreenName);
            }
        }

        public LinkCollection TitleLinks
        {
            get => _titleLinks;
            set
            {
                _titleLinks = value;
                OnPropertyChanged(nameof(TitleLinks));
            }
        }

        public BitmapImage LogoIcon
        {
            get => _logoIcon;
            set
            {
                _logoIcon = value;
                OnPropertyChanged(nameof(LogoIcon));
            }
        }

        public bool IsTopMost
        {
            get => _isTopMost;
            set
            {
                _isTopMost = value;
                OnPropertyChanged(nameof(IsTopMost));
            }
        }

        public bool IsMainMenuVisible
        {
            get => _isMainMenuVisible;
            set
            {
                _isMainMenuVisible = value;
                OnPropertyChanged(nameof(IsMainMenuVisible));
                // Hiding the main menu binds the light set, which keeps only the login and
                // settings links.
                TitleLinks = _isMainMenuVisible ? _titleLinksFull : _titleLinksLight;
            }
        }

        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                OnPropertyChanged(nameof(UserName));
            }
        }

        /// <summary>
        /// All of the work runs synchronously on the caller's thread, and a completed task is
        /// returned. A relative directory is resolved against the current directory and created if
        /// it is missing.
        /// </summary>
        Task OnTakeScreenShot(Tuple<bool, bool> arg)
        {
            var wholeScreen = arg.Item1;
            var preferNative = arg.Item2;
            var shotPath = GlobalConfig.SaveScreen.Config.DirectoryPath;
            if (!Path.IsPathRooted(shotPath))
            {
                shotPath = Path.Combine(Environment.CurrentDirectory, GlobalConfig.SaveScreen.Config.DirectoryPath);
            }
            if (!Directory.Exists(shotPath))
            {
                Directory.CreateDirectory(shotPath);
            }

            // The base name has one-second resolution and no extension yet, so two shots taken
            // within the same second produce the same path.
            shotPath = Path.Combine(shotPath, $"{DateTime.Now:yyyyMMdd_HHmmss}");

            var funcResult = false;
            // The native capture is tried only when it is preferred and the player kernel
            // implements ITakeScreenshot. It always writes a ".jpeg" name, whatever Format is
            // configured.
            if (preferNative && Context.PlayerKernel is ITakeScreenshot takeScreenshot)
            {
                shotPath += ".jpeg";
                funcResult = takeScreenshot.TakeScreenShot(shotPath);
            }

            // The fallback runs when the native capture was skipped or returned false, and it
            // appends the configured Format as the extension.
            if (!funcResult)
            {
                shotPath += "." + GlobalConfig.SaveScreen.Config.Format;
                TakeScrenShotWindow(shotPath, wholeScreen);
            }
            // The clipboard image is loaded back from the file at shotPath, so it depends on a
            // file having been written there.
            if (GlobalConfig.SaveScreen.Config.SaveToClipboard)
                System.Windows.Clipboard.SetImage(new BitmapImage(new Uri(shotPath)));
            // Shows either the modal preview or a balloon tip whose detail text ends with the
            // saved path.
            if (GlobalConfig.SaveScreen.Config.ShowShareWindow)
            {
                new ScreenshotPreviewWindow(shotPath).ShowDialogEx();
            }
            else
            {
                new ShowBalloonTipEvent(Resources.ScreenshotTitle, Resources.ScreenshotDetail + shotPath, (int)BalloonIcon.Info).Invoke();
            }

            return Task.FromResult(0);
        }

        /// <summary>
        /// Reloads the connection settings and applies the same proxy and user agent to both
        /// ClientConfiguration and the Swagger default configuration. If the port fails int.Parse,
        /// the exception is only logged and neither proxy is set.
        /// </summary>
        void ReadProxyConfiguration()
        {
            GlobalConfig.Connection.Load();
            if (GlobalConfig.Connection.Config.UseProxy)
            {
                try
                {
                    WebProxy proxy = new WebProxy(GlobalConfig.Connection.Config.ProxyServer, int.Parse(GlobalConfig.Connection.Config.ProxyPort));
                    ClientConfiguration.Current.Proxy = proxy;
                    ((IO.Swagger.Client.GlobalConfiguration)IO.Swagger.Client.Configuration.Default).Proxy = proxy;
                }
                catch (Exception ex)
                {
                    Torlatro.Log.Logger.Warning(ex);
                }
            }

            // The endpoint is copied to ClientConfiguration even when blank, but the Swagger base
            // path is overwritten only when the endpoint is non-blank, so its default otherwise
            // stays.
            ClientConfiguration.Current.EndPoint = GlobalConfig.Connection.Config.EndPoint;
            if (!string.IsNullOrWhiteSpace(GlobalConfig.Connection.Config.EndPoint))
            {
                IO.Swagger.Client.Configuration.Default.BasePath = GlobalConfig.Connection.Config.EndPoint;
            }
            // The user agent carries "UWP" or "WPF" plus the entry assembly's version, and the
            // same string goes to both configurations.
            string userAgent = string.Format("Acplay-4/{0}/{1}", App.IsUwp ? "UWP" : "WPF", Assembly.GetEntryAssembly().GetName().Version);
            IO.Swagger.Client.Configuration.Default.UserAgent = userAgent;
            ClientConfiguration.Current.UserAgent = userAgent;
        }

        /// <summary>
        /// Files load one after another, and each await finishes before the next file starts. Once
        /// the dialog returns FollowResult, its accept or reject decision is reused for every
        /// remaining file, so no further dialogs appear.
        /// </summary>
        async Task LoadCommentFile(string[] filenames)
        {
            var allLoadedCount = 0;
            // null means ask the user about each file, true means accept the rest with
            // defaultShift, and false means reject the rest.
            bool? processNext = null;
            float defaultShift = 0;

            int index = 0;
            while (index < filenames.Length)
            {
                Torlatro.Log.Logger.Info("Loading comment file:" + filenames[index]);
                await LoadManager.LoadLocalCommentFileAsync(filenames[index], (file, dmItems, dmGroup) =>
                {
                    // After a remembered decision the dialog is skipped: true counts the items and
                    // applies the remembered shift, and false declines the file.
                    if (processNext is bool value)
                    {
                        if (value)
                        {
                            allLoadedCount += dmItems.Count;
                            dmGroup.Shift = defaultShift;
                        }
                        return value;
                    }
                    // NextCount is the number of files left after this one: with three files, the
                    // first dialog shows 2 and the last shows 0.
                    LoadLocalCommentParams v = new LoadLocalCommentParams
                    {
                        DmItems = dmItems,
                        FilePath = file,
                        DmGroup = dmGroup,
                        NextCount = filenames.Length - index -1
                    };
                    new LoadLocalCommentWindow(v).ShowDialogEx();
                    if (v.Result)
                    {
                        allLoadedCount += dmItems.Count;
                        if (v.FollowResult)
                        {
                            // Only an accepting follow decision stores a shift, which is then
                            // applied to every later group.
                            defaultShift = v.Shift;
                            processNext = true;
                        }
                        return true;
                    }

                    // Rejecting with FollowResult set makes every later file be declined without a
                    // dialog.
                    if (v.FollowResult)
                    {
                        processNext = false;
                    }

                    return false;
                });
                ++index;
            }

            // The popup appears only when at least one item was loaded, and its message includes
            // the total count.
            if (allLoadedCount > 0)
                await EventHub.Enqueue(EventHubEvents.PopupMessage, $"成功加载了{allLoadedCount}条弹幕");
        }

        void buttonClicked(object obj)
        {
            NavigationCommands.GoToPage.Execute(@"/Settings/UserSettings.xaml", FrameHelperManager.HomeFrame);
        }

        /// <summary>
        /// Only the first matching category is handled, in this order: media, comment, subtitle,
        /// torrent. Media, subtitle and torrent use only the first matching file, while every
        /// supported comment file is loaded.
        /// </summary>
        public async Task FileDropped(IEnumerable<string> fileList)
        {
            string[] filenames = fileList.ToArray();
            string mediaFile = filenames.FirstOrDefault(file => FrameHelperManager.IsMediaFileSupported(file));
            if (!string.IsNullOrWhiteSpace(mediaFile))
            {
                // On the UI thread, LoadFile runs before ResetPlayList, and the play list receives
                // every dropped name, not only the media files.
                await Task.Run(() =>
                {
                    DispatcherInvoker.BeginInvokeOnUiThread(new Action(async () =>
                    {
                        await FrameHelperManager.LoadFile(mediaFile);
                        await PlayListManager.ResetPlayList(filenames);
                    }), DispatcherPriority.Normal);
                });
                return;
            }

            string[] commentFiles = filenames.Where(file => FrameHelperManager.IsCommentFileSupported(file)).ToArray();
            if (commentFiles.Any())
            {
                await LoadCommentFile(commentFiles);
                return;
            }

            string subtitleFile = filenames.FirstOrDefault(file => FrameHelperManager.IsSubtitleFileSupported(file));
            if (!string.IsNullOrWhiteSpace(subtitleFile))
            {
                await LoadManager.LoadSubtitleFile(subtitleFile);
                await EventHub.Enqueue(EventHubEvents.PopupMessage, "成功加载字幕");
                return;
            }

            string downloadFile = filenames.FirstOrDefault(file =>
                File.Exists(file) && string.Equals(Path.GetExtension(file), ".torrent", StringComparison.CurrentCultureIgnoreCase));
            if (!string.IsNullOrWhiteSpace(downloadFile))
            {
                // The resolved view model is discarded; only its resolution from the injection
                // context happens here, before the torrent event is enqueued.
                InjectionContext.Default.GetObject<DownloadCenterViewModel>();
                // The event name is a string literal here rather than an EventHubEvents member.
                await EventHub.Enqueue("TorrentFileToLoad", downloadFile);
            }
        }

        /// <summary>
        /// For a whole screen, the primary screen uses its full Bounds and any other screen uses
        /// its WorkingArea. Otherwise the main window's device-independent size is scaled by
        /// DPI/96: for example, a width of 800 at 144 DPI gives 1200 pixels.
        /// </summary>
        private void TakeScrenShotWindow(string FilePath, bool wholeScreen)
        {
            int width;
            int height;

            if (wholeScreen)
            {
                System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(App.Current.MainWindow).Handle);
                Rectangle area = screen.Primary ? screen.Bounds : screen.WorkingArea;
                width = area.Width;
                height = area.Height;
            }
            else
            {
                using (Graphics gDC = Graphics.FromHwnd(IntPtr.Zero))
                {
                    width = Convert.ToInt32(App.Current.MainWindow.Width * gDC.DpiX / 96);
                    height = Convert.ToInt32(App.Current.MainWindow.Height * gDC.DpiX / 96);
                }
            }

            try
            {
                using Bitmap image = new Bitmap(width, height);

                using Graphics graphics = Graphics.FromImage(image);
                // Copies from the origin of the current foreground window's DC into the bitmap,
                // for whatever width and height were computed above.
                IntPtr hdc = graphics.GetHdc();
                IntPtr foregroundWindow = NativeMethods.GetForegroundWindow();
                IntPtr sourceDC = NativeMethods.GetWindowDC(foregroundWindow);

                NativeMethods.BitBlt(hdc, 0, 0, width, height, sourceDC, 0, 0, 0x00CC0020);

                NativeMethods.ReleaseDC(foregroundWindow, sourceDC);
                // Both DCs are released before Save, so GDI drawing is finished and the Graphics
                // object can be used normally again.
                graphics.ReleaseHdc(hdc);

                // The format is matched case-insensitively, and anything other than PNG or BMP is
                // saved as JPEG. The file name's extension, however, comes from the configured
                // string as written.
                string format = GlobalConfig.SaveScreen.Config.Format;
                format = format.ToUpper();
                if (format == "PNG")
                    image.Save(FilePath, System.Drawing.Imaging.ImageFormat.Png);
                else if (format == "BMP")
                    image.Save(FilePath, System.Drawing.Imaging.ImageFormat.Bmp);
                else
                    image.Save(FilePath, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so the caller carries on with shotPath
                // whether or not a file was written.
                Torlatro.Log.Logger.Warning(ex);
            }
        }

        /// <summary>
        /// Windows API
        /// </summary>
        private static class NativeMethods
        {
            [DllImport("user32.dll")]
            public static extern IntPtr GetDesktopWindow();

            [DllImport("user32.dll")]
            public static extern IntPtr GetWindowDC(IntPtr hWnd);

            [DllImport("user32.dll")]
            public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

            [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
            public static extern IntPtr GetForegroundWindow();

            /// <summary>
            /// The caller ignores BitBlt's return value.
            /// </summary>
            [DllImport("gdi32.dll")]
            public static extern UInt64 BitBlt(
                IntPtr hDestDC, int x, int y, int nWidth, int nHeight, IntPtr hSrcDC,
                int xSrc, int ySrc, int dwRop);
        }
    }
}
