/*
 * Backs a WPF user control that lists ignored files through a fresh settings view model set as its
 * DataContext. The lists are reloaded each time the control loads. Entries are removed either one
 * at a time through a per-item button or in bulk with the Delete key.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LibraryOptions;

namespace IgnoredFiles2
{
    /// <summary>
    /// IgnoredFilesPage.xaml 的交互逻辑
    /// </summary>
    internal partial class IgnoredFilesPage : UserControl
    {
        private LibrarySettingsViewModel _setting;
        public IgnoredFilesPage()
        {
            InitializeComponent();
            _setting = new LibrarySettingsViewModel();
            DataContext = _setting;
        }

        /// <summary>
        /// The button's CommandParameter holds the item's string and is wrapped in a one-element
        /// array to use the same removal call as bulk delete.
        /// </summary>
        private void RemoveItem(object sender, RoutedEventArgs e) => _setting.RemoveIgnoredFiles(new[] { (string)((Button)sender).CommandParameter });

        private void OnLoaded(object sender, RoutedEventArgs e) => _setting.ReloadLists();

        private void IgnoredFilesListBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete ||
                IgnoredFilesListBox.SelectedItems.Count <= 0)
                return;
            // OfType<string> skips non-string selections, and ToArray copies the selection before
            // the removal call.
            var ignoredFiless = IgnoredFilesListBox.SelectedItems.OfType<string>().ToArray();
            _setting.RemoveIgnoredFiles(ignoredFiless);
        }
    }
}
