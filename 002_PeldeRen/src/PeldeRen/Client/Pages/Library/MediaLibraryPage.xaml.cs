/*
 * Library page that resolves a LibraryViewModel from InjectionContext.Default and binds it as its
 * DataContext. Handlers forward grouping or folder selections into SelectedLibraryItem and send
 * button clicks to view model commands. Most clicks pass the selected VideoFile items as a new
 * list; Play passes the single selected item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using log4net;
using LibraryViewModels;
using Torlatro.Injection;
using Zensatec.ClientModel.Cache;

namespace PeldeRen.Client.Pages.Library {
    /// <summary>
    /// Three ways of grouping library entries: by name, duration or folder.
    /// </summary>
    public enum GroupingType {
        ByName,
        ByDuration,
        ByFolder
    }

    /// <summary>
    /// The library: groups on the left, the files of the chosen group on the right.
    /// </summary>
    internal partial class MediaLibraryPage : UserControl {
        private readonly LibraryViewModel viewModel;

        public MediaLibraryPage() {
            InitializeComponent();
            viewModel = InjectionContext.Default.GetObject<LibraryViewModel>();
            // Set after InitializeComponent, so XAML bindings resolve against the injected view
            // model.
            DataContext = viewModel;
        }

        /// <summary>
        /// Builds a fresh list on each read, dropping selected items that are not VideoFile; with
        /// nothing selected the list is empty, not null.
        /// </summary>
        private List<VideoFile> SelectedVideoFiles => VideoListView.SelectedItems.OfType<VideoFile>().ToList();

        /// <summary>
        /// RefreshOnLoad runs only after RefreshAsync has completed.
        /// </summary>
        private async void OnLoaded(object sender, RoutedEventArgs e) {
            await viewModel.RefreshAsync();
            viewModel.RefreshOnLoad();
        }

        /// <summary>
        /// The as cast yields null for a non-GroupingItem selection, which clears
        /// SelectedLibraryItem.
        /// </summary>
        private void OnGroupingSelectionChanged(object sender, SelectionChangedEventArgs e) => viewModel.SelectedLibraryItem = ((Selector)sender).SelectedItem as GroupingItem;

        /// <summary>
        /// Tree-view counterpart of the list handler: the new node becomes the selection, or null
        /// if it is not a GroupingItem.
        /// </summary>
        private void OnFolderSelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e) => viewModel.SelectedLibraryItem = e.NewValue as GroupingItem;

        private void OnRescanClick(object sender, RoutedEventArgs e) => viewModel.GetRescanFolderCommand().Execute(null);

        /// <summary>
        /// Unlike the other buttons, Play does nothing when no item is selected.
        /// </summary>
        private void OnPlayClick(object sender, RoutedEventArgs e) {
            if (VideoListView.SelectedItem != null) {
                viewModel.PlayCommand.Execute(VideoListView.SelectedItem);
            }
        }

        private void OnAddToPlayListClick(object sender, RoutedEventArgs e) => viewModel.AddToPlayListCommand.Execute(SelectedVideoFiles);

        private void OnOpenFolderClick(object sender, RoutedEventArgs e) => viewModel.GetOpenFolderCommand().Execute(SelectedVideoFiles);

        private void OnMatchClick(object sender, RoutedEventArgs e) => viewModel.GetShowDetailsCommand().Execute(SelectedVideoFiles);

        private void OnChooseMatchClick(object sender, RoutedEventArgs e) => viewModel.ChooseMatchCommand.Execute(SelectedVideoFiles);

        private void OnDeleteClick(object sender, RoutedEventArgs e) => viewModel.GetRemoveFolderCommand().Execute(SelectedVideoFiles);
    }
}
