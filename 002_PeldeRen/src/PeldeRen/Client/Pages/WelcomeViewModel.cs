/*
 * Backs the welcome page's bindings: it holds banner, season, schedule, recent-play and
 * popular-torrent collections and exposes relay commands for opening files, URLs, login flows and
 * navigation. The constructor reads the injected UserManager and UpdateManager, so they must be
 * set by the time its body runs. It then subscribes to login and update status changes and
 * registers event-hub handlers. Login status changes are queued to the UI dispatcher through a
 * small closure object that calls UpdateLoginStatus. A threading timer drives the banner carousel:
 * SetBannerTimerEnabled starts or stops it, and each tick advances SelectedBannerIndex and wraps
 * back to the first page.
 */
namespace PeldeRen.Client.Pages
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Windows.Threading;

    using Torlatro.EventService;
    using Torlatro.EventService.Event;

    using Zensatec.Cache.Accessor;
    using Zensatec.ClientModel;
    using Zensatec.Configuration;

    using Zensatec.Entity.Model;

    using FirstFloor.ModernUI;
    using FirstFloor.ModernUI.Presentation;

    using Torlatro.Injection;
    using Torlatro.Injection.ModernUI;

    using PeldeRen.Client.AppWindow;
    using PeldeRen.Client.Pages.Homepage;

    using Zensatec.Download;
    using global::App.UiDispatch;

    public partial class WelcomeViewModel : InjectedNotifyPropertyChanged
    {
        /// <summary>
        /// Drives the banner carousel; SetBannerTimerEnabled uses a null-conditional call, so it
        /// has no effect while this field is null.
        /// </summary>
        private Timer bannerTimer;
        private bool hasOfflineComment;
        private bool isRefreshing;
        private bool isLoggedIn;
        private bool isLoggingIn;
        /// <summary>
        /// Starts true, so the first load can be told apart from later ones.
        /// </summary>
        private bool isFirstLoad = true;
        private int selectedBangumiDay;
        private bool isSendingComment;
        private bool isLoggedOut;
        private bool disableHomepageRefreshing;
        private ObservableCollection<BangumiIntro> bangumiDetailsCollection;

        private ObservableCollection<BangumiIntro> bangumiIntroList;

        private ObservableCollection<BangumiSeason> bangumiSeasonCollection;
        private ObservableCollection<RecentPlayViewObject> recentPlayCollection;
        private ObservableCollection<PopularTorrentViewObject> popularTorrentCollection;
        private ObservableCollection<BannerPageItem> bannerPageCollection;

        private int selectedBannerIndex;
        private bool isBannerVisible;
        private bool isBangumiVisible;
        private bool isSearchBoxVisible;
        private bool isLastPlayVisible;
        private bool isPopularTorrentsVisible;
        private string bannerBackgroundImageUrl;

        private ObservableCollection<Zensatec.Entity.ServiceEntity.BangumiQueueIntro> queueIntros;
        private bool isBangumiQueueIntroVisible;
        private bool isQueueLoading;
        private string searchText;

        /// <summary>
        /// Uses int.MaxValue for both year and month, so no real season can share its year and
        /// month.
        /// </summary>
        private readonly BangumiSeason initialSeason = new BangumiSeason() { year = int.MaxValue, month = int.MaxValue, seasonName = "占位番剧" };
        private BangumiSeason selectedBangumiSeason;
        private BangumiIntro[] bangumiOfDays;
        private BangumiQueueIntroV2[] bangumiQueue;
        private bool isLoadingBangumiList;
        private string inputUrl;

        [Inject]
        public IFrameHelperManager FrameHelperManager { get; set; }

        [Inject]
        public ICommentManager CommentManager { get; set; }

        [Inject]
        public IUserManager UserManager { get; set; }

        [Inject]
        public IPlayListManager PlayListManager { get; set; }

        [Inject]
        public ICommandManager CommandManager { get; set; }

        [Inject]
        public ISendCommentCacheAccessor SendCommentCacheAccessor { get; set; }

        [Inject]
        public ILibraryManager LibraryManager { get; set; }

        [Inject]
        public ILoadManager LoadManager { get; set; }

        [Inject]
        public IRecentPlayAccessor RecentPlayAccessor { get; set; }

        [Inject]
        public IContext CurrentContext { get; set; }

        [Inject]
        public IUpdateManager UpdateManager { get; set; }

        public ICommand OpenFileCommand { get; set; }

        public ICommand OpenUrlCommand { get; set; }

        public ICommand NavigateToLoginPageCommand { get; set; }

        public ICommand NavigateToPlayListPageCommand { get; set; }

        public ICommand NavigateToWebHostPageCommand { get; set; }

        public ICommand EnterPrivateChannelCommand { get; set; }
        public ICommand LoginQQCommand { get; set; }
        public ICommand LoginWeiboCommand { get; set; }
        public ICommand LoginZensatecCommand { get; set; }
        public ICommand SendCommentCommand { get; set; }
        public ICommand DiscardOfflineCommentCommand { get; set; }

        /// <summary>
        /// Each instance built here adds one more handler to the status events and to every
        /// event-hub identity below.
        /// </summary>
        public WelcomeViewModel()
        {
            UserManager.Status.LoginStatusChanged += this.OnLoginStatusChanged;
            UpdateManager.StatusChanged += OnProductUpdateStatusChanged;
            // The event hub routes by identity key; the "StopDownloadingTask" key delivers an
            // IStreamer payload to LoadVideo.
            EventHub.RegisterEventHandler<LoadEvent>(LoadEvent.IDENTIFY, OnStartAsync);
            EventHub.RegisterEventHandler<IStreamer>("StopDownloadingTask", LoadVideo);
            EventHub.RegisterEventHandler<ShowBrowserEvent>(ShowBrowserEvent.Identity, OnShowBrowser);
            EventHub.RegisterEventHandler<RegisterRequiredEvent>(RegisterRequiredEvent.IDENTITY, OnRegisterRequired);
            EventHub.RegisterEventHandler<ShowBangumiDetailsEvent>(ShowBangumiDetailsEvent.IDENTITY, DisplayBangumiDetails);
            // These lambdas drop the command parameter, while the three navigation commands below
            // pass it straight to their method.
            OpenFileCommand = new RelayCommand(_ => OpenFile());
            OpenUrlCommand = new RelayCommand(_ => OpenUrlOrBt());
            NavigateToLoginPageCommand = new RelayCommand(NavigateToSearch);
            NavigateToPlayListPageCommand = new RelayCommand(NavigateToHistory);
            NavigateToWebHostPageCommand = new RelayCommand(NavigateToDownloadCenter);
            SendCommentCommand = new RelayCommand(_ => SendOfflineDanmaku());
            DiscardOfflineCommentCommand = new RelayCommand(_ => CleanCommentCache());
            // The private channel window is shown modally through ShowDialogEx.
            EnterPrivateChannelCommand = new RelayCommand(_ =>
            {
                var wnd = new PrivateChannelWindow();
                wnd.ShowDialogEx();
            });
            LoginQQCommand = new RelayCommand(_ => LoginWithQQ());
            LoginWeiboCommand = new RelayCommand(_ => LoginWithWeibo());
            LoginZensatecCommand = new RelayCommand(_ => ShowLoginWindow());
        }

        /// <summary>
        /// Because this is async void, a caller cannot await it, and the parameter is ignored.
        /// </summary>
        private async void OpenUrlAsync(object a)
        {
            await FrameHelperManager.NavigateTo("//网页");
        }

        /// <summary>
        /// Handles a register-required event by navigating the frame to its login and registration
        /// route; the event argument itself is not read.
        /// </summary>
        private async Task HandleRegisterRequiredAsync(RegisterRequiredEvent e)
        {
            await FrameHelperManager.NavigateTo("//登录/注册");
        }

        private async Task HandleShowBrowserAsync(ShowBrowserEvent args)
        {
            await FrameHelperManager.NavigateTo("//网页");
        }

        /// <summary>
        /// Captures the arguments and this instance in a closure and queues it on the UI dispatcher
        /// at Normal priority. UpdateLoginStatus therefore runs on the UI thread later, not inline
        /// on the thread that raised the event.
        /// </summary>
        private void OnLoginStatusChanged(object sender, LoginStatusChangedEventArgs e)
        {
            var closure = new LoginStatusClosure();
            closure.LoginArgs = e;
            closure.Owner = this;
            DispatcherInvoker.BeginInvokeOnUiThread(new Action(closure.RunAsync), DispatcherPriority.Normal);
        }

        /// <summary>
        /// Completes only after InitLayout has finished.
        /// </summary>
        public async Task Initialize()
        {
            await this.InitLayout();
        }

        /// <summary>
        /// A balloon tip is raised only when both the configuration flag is on and the new status
        /// is Installed; any other status change is ignored.
        /// </summary>
        private void OnProductUpdateStatusChanged( object sender, ProductUpdateStatusChangedEventArgs e )
        {
            if (GlobalConfig.Connection.Config.NotifyOnUpdateDownloaded && e.NewStatus == ProductUpdateStatus.Installed)
            {
                new ShowBalloonTipEvent("Zensatec Update", $"{e.NewVersion} 已下载更新可用，重启 Zensatec 应用更新。", 1).Invoke<ShowBalloonTipEvent>(null);
            }
        }

        private async Task RefreshHomepageAsync()
        {

        }

        /// <summary>
        /// The timer callback ignores its state argument and returns early when there is no
        /// collection or it is empty. Example with three pages: index 0 moves to 1, index 1 moves
        /// to 2, and index 2 fails 2+1&lt;3 and wraps to 0. A negative index such as -1 also resets
        /// to 0.
        /// </summary>
        private void OnBannerTimerTick(Object t)
        {
            if (this.BannerPageCollection == null)
            {
                return;
            }

            if (this.BannerPageCollection.Count > 0)
            {
                int selectedIndex = this.SelectedBannerIndex;

                if (selectedIndex >= 0 && selectedIndex + 1 < this.BannerPageCollection.Count)
                {
                    selectedIndex++;
                }
                else
                {
                    selectedIndex = 0;
                }
                this.SelectedBannerIndex = selectedIndex;
            }
        }

        /// <summary>
        /// Timeout.Infinite for both values stops the timer. The timer runs only when enabling is
        /// requested and the banner collection has at least one item. In that case the first tick
        /// comes after 8000 ms and then every 8000 ms.
        /// </summary>
        public void SetBannerTimerEnabled(bool enabled)
        {
            int dueTime = Timeout.Infinite;
            int period = Timeout.Infinite;

            if (enabled && this.BannerPageCollection != null && this.BannerPageCollection.Any())
            {
                dueTime = 8000;
                period = 8000;
            }

            // Any exception thrown by Change, such as one from a timer that has already been
            // disposed, is discarded here, so the call never throws.
            try
            {
                this.bannerTimer?.Change(dueTime, period);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Holds the event arguments and the owning view model so that a parameterless Action can
        /// be queued on the dispatcher.
        /// </summary>
        private sealed class LoginStatusClosure
        {
            public LoginStatusChangedEventArgs LoginArgs;
            public WelcomeViewModel Owner;

            internal void RunAsync()
            {
                Owner.UpdateLoginStatus(LoginArgs);
            }
        }
    }
}
