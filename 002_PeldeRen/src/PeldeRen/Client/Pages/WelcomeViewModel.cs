namespace PeldeRen.Client.Pages
{
    using System;
    using System.Collections.ObjectModel;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Windows.Threading;

    using Torlatro.EventService;
    using Torlatro.EventService.Event;

    using Zensatec.Cache.Accessor;
    using Zensatec.ClientModel;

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
        private Timer bannerTimer;
        private bool hasOfflineComment;
        private bool isRefreshing;
        private bool isLoggedIn;
        private bool isLoggingIn;
        private bool isFirstLoad = true;
        private int pendingCount;

        private ObservableCollection<BangumiIntro> bangumiIntroList;

        private ObservableCollection<BangumiSeason> bangumiSeasonCollection;
        private ObservableCollection<RecentPlayViewObject> recentPlayCollection;
        private ObservableCollection<PopularTorrentViewObject> popularTorrentCollection;
        private ObservableCollection<BannerPageItem> bannerPageCollection;

        private int selectedBannerIndex;
        private bool isBannerVisible;
        private bool isBangumiVisible;
        private bool isLoadingPopular;
        private bool isLastPlayVisible;
        private bool hasError;
        private string bannerBackgroundImageUrl;

        private ObservableCollection<Zensatec.Entity.ServiceEntity.BangumiQueueIntro> queueIntros;
        private bool isBangumiQueueIntroVisible;
        private bool isQueueLoading;
        private string lastErrorMessage;

        /// <summary>
        /// Year and Month set to int.MaxValue make this placeholder season sort after, and never
        /// equal, any real season.
        /// </summary>
        private readonly BangumiSeason initialSeason = new BangumiSeason() { Year = int.MaxValue, Month = int.MaxValue, SeasonName = "占位番剧" };
        private BangumiSeason selectedBangumiSeason;
        private BangumiIntro[] bangumiOfDays;
        private BangumiQueueIntroV2[] bangumiQueue;
        private bool isDetailsOpen;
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
        /// Injected members are used here, so the injection base constructor must have filled them
        /// before this body runs; an unset UserManager or UpdateManager throws at the first line.
        /// </summary>
        public WelcomeViewModel()
        {
            ((LoginResult)UserManager.Status).LoginStatusChanged += this.OnLoginStatusChanged;
            UpdateManager.StatusChanged += OnProductUpdateStatusChanged;
            // Each handler is registered under a fixed string key, so publishers must raise the
            // event with exactly the same key for it to arrive here.
            EventHub.RegisterEventHandler<LoadEvent>(LoadEvent.IDENTIFY, OnStartAsync);
            EventHub.RegisterEventHandler<IStreamer>("StopDownloadingTask", StartStreamAsync);
            EventHub.RegisterEventHandler<ShowBrowserEvent>(ShowBrowserEvent.Identity, HandleShowBrowserAsync);
            EventHub.RegisterEventHandler<RegisterRequiredEvent>("WelcomeViewModel.RegisterRequired", HandleRegisterRequiredAsync);
            EventHub.RegisterEventHandler<ShowBangumiDetailsEvent>("WelcomeViewModel.ShowBangumiDetails", HandleShowBangumiDetailsAsync);
            // Several commands are bound to handlers whose names differ from the command name, so
            // the command name alone does not tell what runs.
            OpenFileCommand = new RelayCommand(FetchBannersAsync);
            OpenUrlCommand = new RelayCommand(OpenUrlAsync);
            NavigateToLoginPageCommand = new RelayCommand(NavigateToSearch);
            NavigateToPlayListPageCommand = new RelayCommand(NavigateToHistory);
            NavigateToWebHostPageCommand = new RelayCommand(NavigateToDownloadCenter);
            SendCommentCommand = new RelayCommand(InitializeAsync);
            DiscardOfflineCommentCommand = new RelayCommand(RefreshHomepageAsync);
            // The private channel window opens as a dialog, so this command returns only after the
            // window is closed.
            EnterPrivateChannelCommand = new RelayCommand(_ =>
            {
                var wnd = new PrivateChannelWindow();
                wnd.ShowDialogEx();
            });
            LoginQQCommand = new RelayCommand(OnAuthStateChanged);
            LoginWeiboCommand = new RelayCommand(OnConnectionStateChanged);
            LoginZensatecCommand = new RelayCommand(OnConfigurationChanged);
        }

        /// <summary>
        /// Being async void, a failure in navigation is not returned to the command and surfaces on
        /// the calling synchronization context.
        /// </summary>
        private async void OpenUrlAsync(object a)
        {
            // Navigation targets are route strings; they must match the registered page paths
            // character for character, including the Chinese segment names.
            await FrameHelperManager.NavigateTo("//网页");
        }

        private async Task HandleRegisterRequiredAsync(RegisterRequiredEvent e)
        {
            await FrameHelperManager.NavigateTo("//登录/注册");
        }

        private async Task HandleShowBrowserAsync(ShowBrowserEvent args)
        {
            await FrameHelperManager.NavigateTo("//网页");
        }

        /// <summary>
        /// The login status can change on a non-UI thread, so the event arguments and owner are
        /// captured in a closure and the work is queued on the UI thread rather than run inline.
        /// </summary>
        private void OnLoginStatusChanged(object sender, LoginStatusChangedEventArgs e)
        {
            var closure = new LoginStatusClosure();
            closure.LoginArgs = e;
            closure.Owner = this;
            // BeginInvoke queues without waiting, so this handler returns before the closure runs
            // and several status changes run in the order they were queued.
            DispatcherInvoker.BeginInvokeOnUiThread(new Action(closure.RunAsync), DispatcherPriority.Normal);
        }
    }
}
