/*
 * Code-behind for a home page that shows a per-weekday anime list, a banner flip view, a watch
 * queue, recent plays, URL opening and search. A single WelcomeViewModel, created in the
 * constructor and used as DataContext, holds the page's data; the handlers here mostly translate
 * clicks into calls on it. Message boxes, searches and detail pages are raised as events through
 * Torlatro.EventService rather than opened directly. LastBangumiWeek does one-time setup: it
 * stores the host frame, labels the weekday list and initializes the model. The banner timer is
 * paused and resumed by both mouse hover and navigation.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Zensatec.ClientModel;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using Zensatec.Entity.Model;
using PeldeRen.Client.Pages.Homepage;
using PeldeRen.Client.Pages.Search;
using PeldeRen.Client.Properties;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using WPF.FlipView;

namespace PeldeRen.Client.Pages
{
    /// <summary>
    ///     Welcome.xaml 的交互逻辑
    /// </summary>
    public partial class Welcome : InjectedUserControl, IContent
    {
        /// <summary>
        /// The single view model for this page, also the DataContext, so bindings and handlers read
        /// and change the same state.
        /// </summary>
        private readonly WelcomeViewModel _welcomeModel;
        /// <summary>
        /// Set on the first LastBangumiWeek call and never cleared, so that setup runs once per
        /// instance.
        /// </summary>
        private bool _playAnimation;

        /// <summary>
        ///     Initializes a new instance of the Welcome class.
        /// </summary>
        public Welcome()
        {
            InitializeComponent();
            _welcomeModel = new WelcomeViewModel();
            DataContext = _welcomeModel;
        }

        /// <summary>
        /// Marked for injection; OnClickBangumiDayMore and LastBangumiWeek assume it is set before
        /// they run.
        /// </summary>
        [Inject]
        public IFrameHelperManager FrameHelperManager { get; set; }

        /// <summary>
        /// Marked for injection; supplies login status and the favorite add and delete calls.
        /// </summary>
        [Inject]
        public IUserManager UserManager { get; set; }

        private void LastBangumiWeek(object sender, RoutedEventArgs e)
        {
            // Later calls return here, so labels are not suffixed twice and the model is not
            // initialized again.
            if (_playAnimation)
                return;
            _playAnimation = true;
            // Records the frame hosting this control so other pages can navigate in it.
            FrameHelperManager.HomeFrame =
                NavigationHelper.FindFrame(null, this);
            var items = BangumiListBox.Items;
            // The list's first seven items are indexed by DayOfWeek, Sunday = 0 to Saturday = 6.
            // On a Monday, item 1 gets ThisWeekSurfix, item 2 (tomorrow) NextWeekSurfix and item 0
            // (yesterday) LastWeekSuffix, each appended to the item's Tag.
            var todayItem = (ListBoxItem) items[(int) DateTime.Now.DayOfWeek];
            todayItem.Content = todayItem.Tag + Properties.Resources.ThisWeekSurfix;
            var item1 = (ListBoxItem) items[(int) DateTime.Now.AddDays(1).DayOfWeek];
            item1.Content = item1.Tag + Properties.Resources.NextWeekSurfix;
            var item = (ListBoxItem) items[(int) DateTime.Now.AddDays(-1).DayOfWeek];
            item.Content = item.Tag + Properties.Resources.LastWeekSuffix;
            _welcomeModel.Initialize();
        }

        private void OnImageFail(object sender, ExceptionRoutedEventArgs e)
        {
            // Marks a failed image load as handled so it does not bubble further.
            e.Handled = true;
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 8 is the list entry that holds the search box.
            if (BangumiListBox.SelectedIndex == 8)
                searchTextBox.Focus();
        }

        private async void OnAddFavorite(object sender, RoutedEventArgs e)
        {
            try
            {
                // Disables the whole control while the request runs, blocking repeat clicks; the
                // finally block re-enables it on every path, including early returns and
                // exceptions.
                IsEnabled = false;
                var dataIndex = (sender as Button).CommandParameter.ToString();
                // A parameter that is not an integer throws here and ends in the catch, which only
                // logs a warning.
                var animeId = int.Parse(dataIndex);
                if (animeId <= 0)
                {
                    await EventBaseExtension.Invoke(
                        new MessageBoxEvent(Properties.Resources.CanNotFound, Properties.Resources.Operation, MessageBoxButton.OK));
                    return;
                }

                if (UserManager.Status.LoginStatus != LoginStatus.LoggedIn)
                {
                    await EventBaseExtension.Invoke(new MessageBoxEvent(Properties.Resources.NotLoginCanNotFavorite,
                        Properties.Resources.Notification, MessageBoxButton.OK));
                }
                else
                {
                    Logger.Info(Properties.Resources.AddFavorite + " : " + animeId);
                    var result = await UserManager.AddFavorite(animeId);
                    if (result)
                    {
                        // Updates the cached entry in place so the favorite state changes without
                        // a reload, then refreshes the current day's list.
                        var item = _welcomeModel.BangumiOfDays.FirstOrDefault(bd => bd.animeId == animeId);
                        if (item != null)
                            item.isFavorited = true;
                        _welcomeModel.RefreshBangumiOfCurrent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "OnAddFavorite");
            }
            finally
            {
                IsEnabled = true;
            }
        }

        private async void OnDeleteFavorite(object sender, RoutedEventArgs e)
        {
            try
            {
                IsEnabled = false;
                var dataIndex = (sender as Button).CommandParameter.ToString();
                var animeId = int.Parse(dataIndex);
                // Unlike adding, there is no check for an id of zero or less before the login
                // check.
                if (UserManager.Status.LoginStatus != LoginStatus.LoggedIn)
                {
                    await EventBaseExtension.Invoke(new MessageBoxEvent(Properties.Resources.NotLoginCanNotFavorite,
                        Properties.Resources.Notification, MessageBoxButton.OK));
                }
                else
                {
                    var messageEvent = new MessageBoxEvent(Properties.Resources.ConfirmCancelFavorite,
                        Properties.Resources.Notification,
                        MessageBoxButton.YesNo);
                    // The event is awaited first, so MessageBoxResult holds the user's choice when
                    // it is read.
                    await messageEvent.Invoke();
                    if (messageEvent.MessageBoxResult == MessageBoxResult.Yes)
                    {
                        Logger.Info(Properties.Resources.DeleteFavorite + " : " + animeId);
                        var result = await UserManager.DeleteFavorite(animeId);
                        if (result)
                        {
                            var item = _welcomeModel.BangumiOfDays.FirstOrDefault(bd => bd.animeId == animeId);
                            if (item != null)
                                item.isFavorited = false;
                            _welcomeModel.RefreshBangumiOfCurrent(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "OnDeleteFavorite");
            }
            finally
            {
                IsEnabled = true;
            }
        }


        private async void OnCloseRecentPlayButton(object sender, RoutedEventArgs e)
        {
            var frameworkElement = sender as Button;
            // The button's Tag carries the recent-play entry it closes.
            var viewObject = frameworkElement.Tag as RecentPlayViewObject;
            await _welcomeModel.RemoveRecentPlayCollectionItem(viewObject);
        }

        private async void OnLoginRefresh(object sender, RoutedEventArgs e)
        {
            // Disables only the queue area while the model reloads it.
            BangumiQueueGrid.IsEnabled = false;
            await _welcomeModel.RefreshBangumiQueueAsync();
            BangumiQueueGrid.IsEnabled = true;
        }

        private void OnExpand(object sender, RoutedEventArgs e)
        {
            ExpandBangumiQueueButton.Visibility = Visibility.Collapsed;
            // Lifts the height cap so the queue shows every entry; the expand button is hidden, so
            // this cannot be undone from this page.
            BangumiQueueList.MaxHeight = double.PositiveInfinity;
        }

        private void OnSwitchLoadUrlPanel(object sender, RoutedEventArgs e)
        {
            // Each click toggles the URL panel; focus moves to the input only when it becomes
            // enabled.
            LoadUrlGrid.IsEnabled = !LoadUrlGrid.IsEnabled;
            if (LoadUrlGrid.IsEnabled)
            {
                InputUrlTextBox.Focus();
            }
        }

        private void OnOpenUrlHelpButtonClick(object sender, RoutedEventArgs e)
        {
            Torlatro.EventService.EventBaseExtension.Invoke(new MessageBoxEvent(Properties.Resources.OpenUrlHelp, Properties.Resources.OpenUrlHelpCaption,
                       MessageBoxButton.OK));
        }

        private void OnTextEnter(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Focus leaves the text box before the command runs. Under TextBox.Text's default
                // LostFocus update trigger, this lets a binding push the typed URL before
                // OpenUrlCommand reads it.
                OpenUrlButton.Focus();
                _welcomeModel.OpenUrlCommand.Execute(null);
            }
        }

        private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            // The watermark shows only while the box is empty or whitespace.
            textWatermark.Visibility = string.IsNullOrWhiteSpace(searchTextBox.Text)
                ? Visibility.Visible
                : Visibility.Collapsed;
            _welcomeModel.SearchText = searchTextBox.Text.Trim();
            // Selects day index 8, the same index OnSelectionChanged treats as the search entry.
            _welcomeModel.SelectedBangumiDay = 8;
        }

        private void OnSearchKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter raises the same auto-starting search as OnSearchButtonClick, using the
                // trimmed text.
                var searchEvent = new SearchResourceEvent();
                searchEvent.AutoStartSearch = true;
                searchEvent.Keyword = searchTextBox.Text.Trim();
                searchEvent.Invoke();
            }
        }

        private void OnSearchButtonClick(object sender, RoutedEventArgs e)
        {
            var searchEvent = new SearchResourceEvent();
            searchEvent.AutoStartSearch = true;
            searchEvent.Keyword = searchTextBox.Text.Trim();
            searchEvent.Invoke();
        }

        private void OnBannerEnter(object sender, MouseEventArgs e)
        {
            var element = sender as FrameworkElement;
            // On hover the thumb gets a 15-pixel glow in the theme colour. A ShadowDepth of 0
            // centres the shadow, so it surrounds the element like a halo.
            DropShadowEffect localVar = new DropShadowEffect
            {
                BlurRadius = 15,
                Color = (Color)this.TryFindResource("FlipView.FlipThumb.BannerEnterColor"),
                Direction = 0,
                ShadowDepth = 0,
                RenderingBias = RenderingBias.Performance,
            };
            // Replaces the effect under this key in the element's own resources, so only the
            // hovered thumb changes.
            element.Resources["FlipView.FlipThumb.Effect"] = localVar;
        }

        private void OnBannerLeave(object sender, MouseEventArgs e)
        {
            var element = sender as FrameworkElement;
            // Restores the resting 5-pixel black halo.
            DropShadowEffect localVar = new DropShadowEffect
            {
                BlurRadius = 5,
                Color = Colors.Black,
                Direction = 0,
                ShadowDepth = 0,
                RenderingBias = RenderingBias.Performance,
            };
            element.Resources["FlipView.FlipThumb.Effect"] = localVar;
        }

        private void OnBannerFlipViewMouseEnter(object sender, MouseEventArgs e)
        {
            // Stops banner auto-advance while the pointer is over the flip view.
            _welcomeModel.SetBannerTimerEnabled(false);
        }

        private void OnBannerFlipViewMouseLeave(object sender, MouseEventArgs e)
        {
            _welcomeModel.SetBannerTimerEnabled(true);
        }

        private void OnOpenBanner(object sender, RoutedEventArgs e)
        {
            // The button's CommandParameter is the banner item whose url is opened.
            var url = ((sender as Button).CommandParameter as Zensatec.Entity.Model.BannerPageItem).url;
            OpenInBrowser(url);
        }

        private void OpenInBrowser(string url)
        {
            // Hands the URL to Process.Start, which opens it with the system's default handler.
            Process.Start(url);
        }

        private void OnSelectAnime(object sender, MouseButtonEventArgs e)
        {
            var frameworkElement = sender as Grid;
            var animeId = 0;
            string animeTitle = null, imageUrl = null, searchKeyword = null;
            // The Tag holds either a day-list BangumiIntro or a queue BangumiQueueIntroV2; any
            // other Tag leaves the handler without action.
            var bangumiIntro = frameworkElement.Tag as BangumiIntro;
            if (bangumiIntro != null)
            {
                animeId = bangumiIntro.animeId;
                animeTitle = bangumiIntro.animeTitle;
                imageUrl = bangumiIntro.imageUrl;
                searchKeyword = bangumiIntro.searchKeyword;
            }
            else
            {
                var bangumiQueueInfoV2 = frameworkElement.Tag as BangumiQueueIntroV2;
                if (bangumiQueueInfoV2 == null) return;
                animeId = bangumiQueueInfoV2.animeId;
                animeTitle = bangumiQueueInfoV2.animeTitle;
                // Queue entries carry no search keyword, so it stays null for them.
                imageUrl = bangumiQueueInfoV2.imageUrl;
            }

            // OnPageClosed is passed as a callback so the list can be refreshed when the details
            // page closes.
            new ShowBangumiDetailsEvent(animeId, animeTitle, imageUrl, true, searchKeyword, OnPageClosed).Invoke();
        }

        private void OnClickBangumiDayMore(object sender, MouseButtonEventArgs e)
        {
            FrameHelperManager.Navigate(Constants.BangumiDayMorePageUrl);
        }

        private void OnPageClosed(bool favoriteChanged)
        {
            // Reloads the current list only when the details page reports that the favorite state
            // changed.
            if (favoriteChanged)
                _welcomeModel.RefreshBangumiOfCurrent(true);
        }

        #region IContent Implement

        public void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {
        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Leaving the page stops the banner timer, and returning restarts it, so it does not
            // run while the page is hidden.
            _welcomeModel.SetBannerTimerEnabled(false);
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            _welcomeModel.SetBannerTimerEnabled(true);
        }

        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }

        #endregion
    }
}
