/*
 * A WPF control that builds its own play-history view model and sends each menu and button click
 * to one of that model's commands, passing the clicked control's CommandParameter. Clicking an
 * item opens its context menu, and opening a followed item raises a details event whose callback
 * can refresh the history.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BangumiClient;

// ReSharper disable once CheckNamespace
namespace BangumiClient {
    internal partial class AnimeListView : UserControl {
        public AnimeListView() {
            InitializeComponent();
            this.DataContext = new AnimeViewModels2.PlayHistoryViewModel();
        }
        private void LocalAnimePanelItemsControl_MouseLeftButtonUp(object sender, RoutedEventArgs e) {
            ((FrameworkElement) sender).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Reads the DataContext back with "as", so if another object replaces the DataContext this
        /// is null and every click handler below throws.
        /// </summary>
        private AnimeViewModels2.PlayHistoryViewModel mainViewModel => this.DataContext as AnimeViewModels2.PlayHistoryViewModel;

        // 菜单
        private void Plan_MenuItemClick(object sender, RoutedEventArgs e) {
            mainViewModel.GetChangePeriodCommand().Execute(((MenuItem) sender).CommandParameter);
        }

        private void li7_Wanted_Click(object sender, RoutedEventArgs e) {
            mainViewModel.AddFavoriteCommand.Execute(((Button) sender).CommandParameter);
        }

        private void li8_Watched_Click(object sender, RoutedEventArgs e) {
            mainViewModel.GetRemoveFavoriteCommand().Execute(((Button) sender).CommandParameter);
        }

        private void HeightLighedBangumiImage_ImageFailed(object sender, ExceptionRoutedEventArgs e) {
            // Marking the failure handled keeps it from reaching outer handlers.
            e.Handled = true;
        }

        private void Open_CurrentFollowItem(object sender, RoutedEventArgs e) {
            // Does nothing unless the button's Tag holds a BangumiItem.
            var bangumiInfo = (sender as Button)?.Tag as BangumiModels.BangumiItem;
            if (bangumiInfo != null) {
                Torlatro.EventService.EventBaseExtension.Invoke<Torlatro.EventService.Event.ShowBangumiDetailsEvent>(new Torlatro.EventService.Event.ShowBangumiDetailsEvent(
                        bangumiInfo.AnimeId, bangumiInfo.AnimeTitle, bangumiInfo.ImageUri.ToString(), false, null,
                        delegate(bool b) {
                            // History reloads only when the callback receives true.
                            if (b) mainViewModel.RefreshPlayHistoryCommand.Execute(null);
                        }),
                    null);
            }
        }
    }
}
