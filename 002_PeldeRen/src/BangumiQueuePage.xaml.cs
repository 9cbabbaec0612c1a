/*
 * Shows a queue of bangumi entries and turns its button clicks into view-model calls, user-manager
 * calls and published events. The constructor makes the view model the DataContext, loads it once,
 * and hooks login changes so the queue reloads on login or logout. Each button handler reads its
 * data from the clicked element's Tag, either a BangumiQueueDetailsV2 or an episode id. Deleting
 * or closing a details view afterwards updates the queue.
 */
using Zensatec.Bangumi.Queue;
using Zensatec.ClientModel;
using Zensatec.Entity.Model;
using PeldeRen.Client.Pages.Search;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

internal partial class BangumiQueuePage : Torlatro.Injection.ModernUI.InjectedUserControl
{ 
    private Zensatec.ClientModel.IFrameHelperManager frameHelperManager;
    private Zensatec.ClientModel.IUserManager userManager;
    /// <summary>
    /// Marked with InjectAttribute so the injection framework can set it, like UserManager below;
    /// the delete handler relies on UserManager being set.
    /// </summary>
    [Torlatro.Injection.InjectAttribute]
    public Zensatec.ClientModel.IFrameHelperManager FrameHelperManager
    { 
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return this.frameHelperManager;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            this.frameHelperManager = value;
        }
    }
    [Torlatro.Injection.InjectAttribute]
    public Zensatec.ClientModel.IUserManager UserManager
    { 
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return this.userManager;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set {
            this.userManager = value;
        }
    }
    /// <summary>
    /// Yields null when DataContext is not a BangumiQueueViewModel, because of the "as" cast.
    /// </summary>
    private BangumiQueueViewModel ViewModel
    { 
        [MethodImpl(MethodImplOptions.NoInlining)]
        get {
            return this.DataContext as BangumiQueueViewModel;
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public BangumiQueuePage()
    { 
        InitializeComponent();
        // Must run before the next line, since ViewModel reads DataContext and would otherwise be
        // null.
        this.DataContext = new BangumiQueueViewModel();
        this.ViewModel.RefreshCommand.Execute(null);
        // Subscribes through the view model's UserManager, not the injected property.
        this.ViewModel.UserManager.Status.LoginStatusChanged += new EventHandler<Zensatec.ClientModel.LoginStatusChangedEventArgs>(this.OnLoginStatusChanged);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnLoginStatusChanged(object sender, Zensatec.ClientModel.LoginStatusChangedEventArgs e)
    { 
        // Both LoggedIn and LoggedOut reload the queue; any other status is ignored.
        if (e.NewLoginStatus == LoginStatus.LoggedIn)
        { 
            this.ViewModel.RefreshCommand.Execute(null);
        }
        if (e.NewLoginStatus == LoginStatus.LoggedOut)
        { 
            this.ViewModel.RefreshCommand.Execute(null);
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDetailsButtonClick(object sender, RoutedEventArgs e)
    { 
        // Does nothing unless the Tag holds a BangumiQueueDetailsV2; OnDetailsClosed is passed
        // along as the close callback.
        if (((Button)sender).Tag is BangumiQueueDetailsV2 details)
        { 
            Torlatro.EventService.EventBaseExtension.Invoke(new Torlatro.EventService.Event.ShowBangumiDetailsEvent(details.animeId, details.animeTitle, details.imageUrl, details.isOnAir, details.searchKeyword, this.OnDetailsClosed));
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private async void OnPlayButtonClick(object sender, RoutedEventArgs e)
    { 
        // Tag is expected to hold the episode id: a Tag of 12345 becomes "12345", then 12345L; a
        // non-numeric Tag makes long.Parse throw.
        var episodeId = long.Parse(((FrameworkElement)sender).Tag.ToString());
        await this.ViewModel.LoadEpisodeFileAsync(episodeId);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private async void OnMarkWatchedButtonClick(object sender, RoutedEventArgs e)
    { 
        var episodeId = long.Parse(((FrameworkElement)sender).Tag.ToString());
        // The button is hidden only when the view model reports success; on false it stays
        // visible.
        if (await this.ViewModel.AddPlayHistoryAsync(episodeId))
        { 
            ((FrameworkElement)sender).Visibility = Visibility.Collapsed;
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private async void OnSearchButtonClick(object sender, RoutedEventArgs e)
    { 
        if (((FrameworkElement)sender).Tag is BangumiQueueDetailsV2 details)
        { 
            // Starts the search at once in general mode rather than bangumi mode, keyed by the
            // entry's search keyword.
            var searchEvent = new SearchResourceEvent();
            searchEvent.AutoStartSearch = true;
            searchEvent.SearchBangumi = false;
            searchEvent.Keyword = details.searchKeyword;
            await Torlatro.EventService.EventBaseExtension.Invoke(searchEvent);
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private async void OnDeleteButtonClick(object sender, RoutedEventArgs e)
    { 
        if (((FrameworkElement)sender).Tag is BangumiQueueDetailsV2 details)
        { 
            var messageBoxEvent = new Torlatro.EventService.Event.MessageBoxEvent("删除后将无法恢复，确认要删除《" + details.animeTitle + "》吗？", "确认", System.Windows.MessageBoxButton.YesNo);
            // Awaited so that MessageBoxResult is read only after the user answers.
            await Torlatro.EventService.EventBaseExtension.Invoke(messageBoxEvent);
            if (messageBoxEvent.MessageBoxResult == System.Windows.MessageBoxResult.Yes)
            { 
                // The entry leaves the local queues only after the delete succeeds; no full
                // refresh follows.
                if (await this.UserManager.DeleteFavorite(details.animeId))
                { 
                    this.ViewModel.RemoveFromQueues(details);
                }
            }
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnDetailsClosed(bool changed)
    { 
        // Reloads only when the details view reports a change.
        if (changed)
        { 
            this.ViewModel.RefreshCommand.Execute(null);
        }
    }
}
