/*
 * Code-behind for the anime detail page. OnFragmentNavigation reads an anime id from the URL
 * fragment and builds a BangumiDetailViewModel from the watchlist entry that FrameHelperManager
 * stores under that id. It then binds the model and refreshes it. Button handlers follow one
 * pattern: check a flag on the model, ask for confirmation through a MessageBoxEvent where needed,
 * post the change, then refresh. Navigation out of the page reports the model's pending-change
 * state back to FrameHelperManager under the same id.
 */
using AnimeList;
using Zensatec.ClientModel;
using Episodes;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;
using PeldeRen.Client.Pages.Search;
using PeldeRen.Client.Pages.User;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using ViewModels3;

namespace BangumiDetail
{
    /// <summary>
    /// Interaction logic for BangumiDetailPage.xaml
    /// </summary>
    internal partial class BangumiDetailPage : InjectedUserControl, IContent
    {
        /// <summary>
        /// Created in OnFragmentNavigation; every handler reads it, so they assume a fragment
        /// navigation has already happened.
        /// </summary>
        private BangumiDetailViewModel model;
        /// <summary>
        /// Holds the anime id parsed from the fragment, used both as the page-parameter key and as
        /// the history entry passed to NavigateBack.
        /// </summary>
        private int historyIndex;

        [Inject]
        public IUserManager UserManager { get; set; }

        [Inject]
        public ILibraryManager LibraryManager { get; set; }

        [Inject]
        public IFrameHelperManager FrameHelperManager { get; set; }

        public BangumiDetailPage()
        {
            InitializeComponent();
        }

        private void BackArea_MouseUp(object sender, RoutedEventArgs e)
        {
            // Unlike OnNavigatedFrom, this passes true as the third argument, which keeps an
            // explicit back click distinct from frame-driven back navigation.
            FrameHelperManager.NavigateBack(historyIndex, model.HasPendingChanges(), true);
        }

        private void CancelCommentEditingButton_Click(object sender, RoutedEventArgs e)
        {
            // Discards the draft; the saved Comment is left as it was.
            model.EditingComment = string.Empty;
            model.IsCommentEditing = false;
        }

        private async void AbandonButton_Click(object sender, RoutedEventArgs e)
        {
            // Abandoning only proceeds when the model allows it, and only after a Yes answer; any
            // other result leaves the status unchanged.
            if (!model.CanAbandon) return;
            MessageBoxEvent messageBox = new MessageBoxEvent($"是否将动画 {model.AnimeTitle} 加入已经放弃列表？", string.Empty, MessageBoxButton.YesNo);
            await messageBox.Invoke();
            if (messageBox.MessageBoxResult != MessageBoxResult.Yes) return;
            await model.PostWatchedAsync(Zensatec.Entity.Model.FavoriteStatus.abandoned);
            await model.RefreshAsync(true);
        }

        private async void CancelAbandonButton_Click(object sender, RoutedEventArgs e)
        {
            // Restores the favorited status; only runs when the anime is currently abandoned.
            if (!model.IsAbandoned) return;
            await model.PostWatchedAsync(Zensatec.Entity.Model.FavoriteStatus.favorited);
            await model.RefreshAsync(true);
        }

        private async void MarkAsFinishedButton_Click(object sender, RoutedEventArgs e)
        {
            if (!model.CanFinish) return;
            MessageBoxEvent messageBox = new MessageBoxEvent($"确认将动画 {model.AnimeTitle} 标记为已完成？", string.Empty, MessageBoxButton.YesNo);
            await messageBox.Invoke();
            if (messageBox.MessageBoxResult != MessageBoxResult.Yes) return;
            await model.PostWatchedAsync(Zensatec.Entity.Model.FavoriteStatus.finished);
            await model.RefreshAsync(true);
        }

        private async void AddFavoriteButton_Click(object sender, RoutedEventArgs e)
        {
            // Favoriting needs a logged-in user; otherwise only a notice is shown.
            if (UserManager.Status.LoginStatus != LoginStatus.LoggedIn)
            {
                await new MessageBoxEvent("请先登录后再收藏动画", "提示", MessageBoxButton.OK).Invoke();
                return;
            }
            await model.PostWatchedAsync(Zensatec.Entity.Model.FavoriteStatus.favorited);
            await model.RefreshAsync(false);
        }

        private async void DeleteFavoriteButton_Click(object sender, RoutedEventArgs e)
        {
            // Deletion asks for confirmation but does not check login status.
            MessageBoxEvent messageBox = new MessageBoxEvent($"您确定删除 {model.AnimeTitle} ？", string.Empty, MessageBoxButton.YesNo);
            await messageBox.Invoke();
            if (messageBox.MessageBoxResult != MessageBoxResult.Yes) return;
            await model.PostDeleteAsync();
            await model.RefreshAsync(false);
        }

        private async void FinishCommentEditingButton_Click(object sender, RoutedEventArgs e)
        {
            // The trimmed text is both posted and stored, so leading and trailing spaces never
            // reach the model.
            string newComment = model.EditingComment.Trim();
            if (await model.PostCommentAsync(newComment))
            {
                // A blank comment is shown as the placeholder "无"; Hyperlink_Click maps that
                // placeholder back to an empty draft.
                model.Comment = string.IsNullOrWhiteSpace(newComment) ? "无" : newComment;
                model.IsCommentEditing = false;
            }
            else
            {
                // On failure editing mode stays on, so the draft is kept for another try.
                await new MessageBoxEvent("发生了错误", "错误", MessageBoxButton.OK).Invoke();
            }
        }

        private async void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (UserManager.Status.LoginStatus != LoginStatus.LoggedIn)
            {
                await new MessageBoxEvent("请先登录后再发表评论", "提示", MessageBoxButton.OK).Invoke();
                return;
            }
            // Commenting needs the anime to be favorited first. Only an explicit No cancels; any
            // other result goes on to favorite it.
            if (!model.IsFavorited)
            {
                MessageBoxEvent messageBox = new MessageBoxEvent($"发表评论前需要先收藏动画 {model.AnimeTitle} ，是否收藏？", "提示", MessageBoxButton.YesNo);
                await messageBox.Invoke();
                if (messageBox.MessageBoxResult == MessageBoxResult.No) return;
                await model.PostWatchedAsync(Zensatec.Entity.Model.FavoriteStatus.favorited);
            }
            // Opens the editor with the current comment, or an empty draft when only the
            // placeholder is shown.
            model.EditingComment = model.Comment == "无" ? string.Empty : model.Comment;
            model.IsCommentEditing = true;
            CommentTextBox.Focus();
        }

        private async void SearchResourceButton_Click(object sender, RoutedEventArgs e)
        {
            // Starts a resource search right away. It uses the stored search keyword, or the anime
            // title when that keyword is blank.
            await new SearchResourceEvent()
            {
                AutoStartSearch = true,
                SearchBangumi = false,
                Keyword = string.IsNullOrWhiteSpace(model.SearchKeyword) ? model.AnimeTitle : model.SearchKeyword,
            }.Invoke();
        }

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // Marking the failure handled stops a broken cover image from surfacing as an
            // unhandled routed error.
            e.Handled = true;
        }

        private async void RatingChangedByClick(object sender, FirstFloor.ModernUI.Windows.Controls.RatingChangedEventArgs e)
        {
            // The rating control has already changed; if the post fails, the old value is put back
            // so the UI matches the server.
            if (!await model.PostRatingAsync(e.NewValue))
            {
                model.UserRating = e.OldValue;
            }
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;

            // A new effect is stored under the element's DynamicShadow key instead of changing the
            // old one. Hover gives a wider shadow in the theme's Background colour.
            element.Resources["DynamicShadow"] = new DropShadowEffect()
            {
                BlurRadius = 15,
                Color = (Color)TryFindResource("Background"),
                Direction = 0,
                ShadowDepth = 0,
                RenderingBias = System.Windows.Media.Effects.RenderingBias.Performance,
            };
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)sender;

            // Restores the resting shadow: narrower blur and black.
            element.Resources["DynamicShadow"] = new DropShadowEffect()
            {
                BlurRadius = 5,
                Color = System.Windows.Media.Colors.Black,
                Direction = 0,
                ShadowDepth = 0,
                RenderingBias = System.Windows.Media.Effects.RenderingBias.Performance,
            };
        }

        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            int animeId;
            string animeTitle;
            string imageUrl;
            string searchKeyword;
            // The clicked element's Tag carries the related anime's intro; the local named model
            // hides the field. Elements without one are ignored.
            Zensatec.Entity.Model.BangumiIntro model = ((FrameworkElement)sender).Tag as Zensatec.Entity.Model.BangumiIntro;
            if (model == null) return;
            animeId = model.animeId;
            animeTitle = model.animeTitle;
            imageUrl = model.imageUrl;
            searchKeyword = model.searchKeyword;
            // Opens the details of the related anime; the event is fired without being awaited.
            new ShowBangumiDetailsEvent(animeId, animeTitle, imageUrl, true, searchKeyword, null).Invoke();
        }

        private async void MarkEpisodeWatchedButton_Click(object sender, RoutedEventArgs e)
        {
            EpisodeItem episode = (EpisodeItem)((Button)sender).CommandParameter;
            // On success the episode item is updated locally before the refresh. On failure it is
            // explicitly set back to not watched.
            if (await model.PostEpisodeWatchedAsync(episode.episodeId))
            {
                episode.AirStatus = AirStatus.WatchedAlready;
                episode.lastWatched = DateTime.Now;
                await model.RefreshAsync(true);
            }
            else
            {
                episode.AirStatus = AirStatus.NotWatchedYet;
            }
        }

        private async void PlayEpisodeButton_Click(object sender, RoutedEventArgs e)
        {
            EpisodeItem episode = (EpisodeItem)((Button)sender).CommandParameter;
            // Hands the single locally matched file path to the player load event.
            await new LoadEvent(new string[] { episode.LocalMatchedFilePath }).Invoke();
        }

        public async void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {
            // The fragment must be a numeric anime id, as int.Parse throws otherwise.
            int animeId = int.Parse(e.Fragment);
            // The view model is rebuilt only for a new id or when nothing is bound yet. Returning
            // to the same anime keeps the existing model and only refreshes it.
            if (this.historyIndex != animeId || DataContext == null || model == null)
            {
                this.historyIndex = animeId;

                // Reads the watchlist entry stored for this id to seed the model before the server
                // refresh fills in the rest.
                WatchlistItem pageParameter = FrameHelperManager.GetPageParameter<WatchlistItem>(historyIndex, false);

                BangumiDetailViewModel viewModel = new BangumiDetailViewModel();
                viewModel.SetUserManager(UserManager);
                viewModel.SetLibraryManager(LibraryManager);
                viewModel.AnimeTitle = pageParameter.AnimeTitle;
                viewModel.AnimeId = pageParameter.AnimeId;
                viewModel.IsOnAir = pageParameter.IsOnAir;
                viewModel.EpisodeTotal = pageParameter.EpisodeTotal;
                viewModel.EpisodeWatched = pageParameter.EpisodeWatched;
                viewModel.FavoriteDate = pageParameter.FavoriteDate;
                viewModel.ImageUrl = pageParameter.ImageUrl;
                // A blank image URL gives no image source rather than an invalid Uri.
                viewModel.ImageSource = string.IsNullOrWhiteSpace(pageParameter.ImageUrl) ? null : new Uri(pageParameter.ImageUrl);
                viewModel.SearchKeyword = pageParameter.SearchKeyword;
                viewModel.IsFavorited = pageParameter.IsFavorited;
                viewModel.FavoriteStatus = pageParameter.FavoriteStatus;
                viewModel.UserRating = pageParameter.UserRating;
                model = viewModel;
                // The field is set before DataContext so handlers see the same model the view
                // binds to.
                DataContext = model;
            }

            try
            {
                // Refresh failures are logged as warnings so navigation still completes and the
                // page shows the seeded data.
                await model.RefreshAsync(false);
            }
            catch (Exception ex)
            {
                Logger.Warning(ex);
            }

            MainScrollViewer.ScrollToTop();
        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Only back navigation reports pending changes; forward navigation away does nothing
            // here.
            if (e.NavigationType == NavigationType.Back)
            {
                FrameHelperManager.NavigateBack(historyIndex, model.HasPendingChanges(), false);
            }
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }
    }
}
