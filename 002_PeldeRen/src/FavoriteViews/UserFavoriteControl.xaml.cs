/*
 * Code-behind for a favorites list control that hands user input to the
 * UserFavoriteControlViewModel held in its DataContext. Search text, sort menu choices and the two
 * filter combo boxes each become view model calls. Clicking a card raises a
 * ShowBangumiDetailsEvent whose callback refreshes the favorites when it reports true. Hovering a
 * card swaps the shadow resource on that card's Grid.
 */
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using PeldeRen.Client.Pages.User;
using AnimeList;
using ModeFlags;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace FavoriteViews
{
    /// <summary>
    /// UserFavoriteControl.xaml 的交互逻辑
    /// </summary>
    internal partial class FavoriteControl : InjectedUserControl
    {
        /// <summary>
        /// Null when DataContext is unset or holds another type; the search handler and the join
        /// callback guard with ?. for that case.
        /// </summary>
        private UserFavoriteControlViewModel ViewModel => DataContext as UserFavoriteControlViewModel;

        public FavoriteControl()
        {
            InitializeComponent();
            // Both combo boxes share one handler because it rebuilds the filter from both current
            // selections on every change.
            FilterFavoriteComboBox.SelectionChanged += FilterComboBox_SelectionChanged;
            FilterAirComboBox.SelectionChanged += FilterComboBox_SelectionChanged;
        }

        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            SearchWatermarkTextBlock.Visibility = string.IsNullOrEmpty(SearchTextBox.Text) ? Visibility.Visible : Visibility.Collapsed;
            ViewModel?.SearchFavorites(SearchTextBox.Text);
        }

        private void AnimeCard_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only a Grid whose Tag holds a WatchlistItem raises the event; any other click is
            // ignored.
            if (!((sender as Grid)?.Tag is WatchlistItem viewModel)) return;
            // TryJoinNodeAck goes along as the callback, so the list reloads after a successful
            // join.
            EventBaseExtension.Invoke(new ShowBangumiDetailsEvent(
                viewModel.AnimeId,
                viewModel.AnimeTitle,
                viewModel.ImageUrl,
                viewModel.IsOnAir,
                viewModel.SearchKeyword,
                TryJoinNodeAck
            ), null);
        }

        private void AnimeCard_MouseEnter(object sender, MouseEventArgs e)
        {
            var resources = ((Grid)sender).Resources;
            var shadow = new DropShadowEffect
            {
                ShadowDepth = 0, 
                Direction = 0, 
                BlurRadius = 15, 
                RenderingBias = RenderingBias.Performance,
                Color = (Color) TryFindResource(ColorConstants.Gray8)
            };
            // Writing into the Grid's own Resources replaces "AnimeUnFocusing" for this card only;
            // entering sets a wider, themed glow (blur 15).
            resources["AnimeUnFocusing"] = shadow;
        }

        private void AnimeCard_MouseLeave(object sender, MouseEventArgs e)
        {
            var resources = ((Grid)sender).Resources;
            var shadow = new DropShadowEffect
            {
                ShadowDepth = 0,
                Direction = 0,
                BlurRadius = 5,
                RenderingBias = RenderingBias.Performance,
                Color = Colors.Black
            };
            // Leaving restores a tighter black shadow (blur 5) under the same key.
            resources["AnimeUnFocusing"] = shadow;
        }

        private void SortButton_Click(object sender, RoutedEventArgs e)
        {
            SortButton.ContextMenu.IsOpen = true;
        }

        private void SortItem_Click(object sender, RoutedEventArgs e)
        {
            // CommandParameter must read "key|flag" with a '|'; "Title|True" gives ("Title",
            // true), and any flag text other than "True" gives false.
            var items = ((MenuItem)sender).CommandParameter.ToString().Split('|');
            ViewModel.SetSortState(new Tuple<string, bool>(items[0], items[1] == "True"));
            // The sort state is stored first so the command runs with the new choice.
            ViewModel.SortCommand.Execute(null);
        }

        private void FilterComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Air state picks the base flag and watch status is OR-ed onto it; an index outside
            // the cases leaves None and adds nothing.
            var displayType = ModeFlag.None;
            switch (FilterAirComboBox.SelectedIndex)
            {
                case 0: displayType = ModeFlag.None; break;
                case 1: displayType = ModeFlag.OnAir; break;
                case 2: displayType = ModeFlag.NotOnAir; break;
            }
            switch (FilterFavoriteComboBox.SelectedIndex)
            {
                case 0: displayType |= ModeFlag.None; break;
                case 1: displayType |= ModeFlag.Watching; break;
                case 2: displayType |= ModeFlag.Finished; break;
                case 3: displayType |= ModeFlag.Abandoned; break;
            }
            // Air index 1 with favorite index 2 gives OnAir | Finished.
            ViewModel.DisplayType = displayType;
        }

        private void TryJoinNodeAck(bool joined)
        {
            // A false result leaves the list unchanged.
            if (!joined) return;
            ViewModel?.RefreshFavoritesAsync();
        }

    }
}
