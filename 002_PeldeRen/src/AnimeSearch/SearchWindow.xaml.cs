/*
 * Runs an anime search dialog. Pressing Return in the search box queries the match manager and
 * shows each result as a view model whose command adds that anime to the user's favorites. A mask
 * grid covers the window during each remote call. A flag set after any successful favorite add
 * becomes the dialog result on closing, so the caller can tell whether favorites changed.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Presentation;
using System.Windows.Input;
using FirstFloor.ModernUI.Windows.Navigation;
using Zensatec.ClientModel;
using Zensatec.Entity;
using Zensatec.Download;
using Zensatec.Entity.Model;
using Hardcodet.Wpf.TaskbarNotification;
using Torlatro.Injection.ModernUI;
using Torlatro.Injection;
using AnimeViewModels;

namespace AnimeSearch
{
    /// <summary>
    /// SearchWindow.xaml 的交互逻辑
    /// </summary>
    internal partial class SearchWindow : InjectedModernWindow
    {
        /// <summary>
        /// Set only after a successful AddFavorite and read once, when the window closes.
        /// </summary>
        private bool favoriteAdded;

        [Inject]
        public IMatchManager MatchManager { get; set; }

        [Inject]
        public IUserManager UserManager { get; set; }

        public SearchWindow()
        {
            // Injection runs before InitializeComponent so MatchManager and UserManager are set
            // before any XAML-wired handler can use them.
            this.Inject();
            InitializeComponent();
        }

        private async void SearchTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Only Return with non-blank text starts a search; other keys and blank text do
            // nothing.
            if (e.Key == Key.Return && !string.IsNullOrWhiteSpace(SearchTextBox.Text))
            {
                MaskGrid.Visibility = Visibility.Visible;
                try
                {
                    var response = await MatchManager.SearchAnime(SearchTextBox.Text);
                    // A null response or null animes array yields an empty collection, which
                    // clears the old results.
                    SearchResultListControl.ItemsSource = new ObservableCollection<SearchAnimeDetailsViewModel>(
                        (response?.animes ?? new SearchAnimeDetails[] { })
                        .Select(a => CreateItemModel(a))
                        );
                    SearchResultScrollViewer.ScrollToTop();
                }
                catch (Exception ex)
                {
                    // On failure the previous results stay shown, and the finally block still
                    // hides the mask.
                    Torlatro.Log.Logger.Warning(ex, "SearchAnime", "Failed to search anime.");
                }
                finally
                {
                    MaskGrid.Visibility = Visibility.Collapsed;
                }
            }
        }

        SearchAnimeDetailsViewModel CreateItemModel(SearchAnimeDetails i)
        {
            var item = new SearchAnimeDetailsViewModel(i);
            // Login status is read once when the item is built and is not refreshed later.
            item.IsUserLoggedIn = UserManager.Status.LoginStatus == LoginStatus.LoggedIn;
            item.AddFavoriteCommand = new RelayCommand(async o =>
            {
                MaskGrid.Visibility = Visibility.Visible;
                try
                {
                    await UserManager.AddFavorite(i.animeId);
                }
                catch (Exception e)
                {
                    // On failure the item stays unfavorited and favoriteAdded is unchanged, so the
                    // mask must be hidden here before returning.
                    Torlatro.Log.Logger.Warning(e, "AddToFavorite", "Failed to add to favorite.");
                    MaskGrid.Visibility = Visibility.Collapsed;
                    return;
                }

                item.IsFavorited = true;
                MaskGrid.Visibility = Visibility.Collapsed;
                favoriteAdded = true;
            }, null);

            return item;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextWatermark.Visibility = string.IsNullOrWhiteSpace(SearchTextBox.Text) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SearchTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            SearchTextBox.Focus();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // True when at least one favorite was added while this window was open.
            DialogResult = favoriteAdded;
        }
    }
}
