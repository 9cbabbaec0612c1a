/*
 * Lets the user turn a set of search results into related items appended to a list owned by the
 * caller, then closes. The constructor copies the results into a list that becomes the list box's
 * data context, with the first row selected. The confirm button picks one of three ways to add,
 * depending on which radio button is checked. Because the target list is shared with the caller,
 * additions stay visible after the window closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Zensatec.Entity.ServiceEntity;
using Zensatec.Provider;
using FirstFloor.ModernUI.Windows.Controls;
using Torlatro.Injection.ModernUI;

namespace PeldeRen.Client.AppWindow.ThirdParty
{
    /// <summary>
    /// CollectionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CollectionWindow : InjectedModernWindow
    {
        private readonly List<DisplayRelatedItem> _finalRelatedItems;
        private readonly List<SearchResult> _searchResults;

        public CollectionWindow(IEnumerable<SearchResult> subResults, List<DisplayRelatedItem> finalRelatedItems)
        {
            _finalRelatedItems = finalRelatedItems;
            _searchResults = subResults.ToList();
            InitializeComponent();
            listBox.DataContext = _searchResults;
            listBox.SelectedIndex = 0;
        }

        private void BtnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // If no radio button is checked, nothing is added and the window stays open.
            if (rdoStandalone.IsChecked == true)
                AddSelected();
            else if (rdoCombine.IsChecked == true)
                AddWithAutoShift();
            else if (rdoSame.IsChecked == true)
                AddAll();
        }

        /// <summary>
        /// 全部添加（不时移）
        /// </summary>
        private void AddAll()
        {
            _searchResults.ForEach(a => _finalRelatedItems.Add(a.ToDisplayRelatedItem()));
            Close();
        }

        /// <summary>
        /// 单独添加
        /// </summary>
        private void AddSelected()
        {
            if (listBox.SelectedIndex < 0)
            {
                ModernDialog.ShowMessage("请选择字幕", "", MessageBoxButton.OK);
                return;
            }
            // The selected index is used directly as a position in _searchResults.
            var item = _searchResults[listBox.SelectedIndex];
            _finalRelatedItems.Add(item.ToDisplayRelatedItem());
            Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
             // Clears the whole shared list, including any items it held before this window
             // opened.
             _finalRelatedItems.Clear();
             Close();
        }

        /// <summary>
        ///     自动时移
        /// </summary>
        private void AddWithAutoShift()
        {
            int hour, min, sec;
            hour = 0;
            // Any field that fails to parse counts as 0.
            if (!int.TryParse(txtHour.Text, out hour))
                hour = 0;
            if (!int.TryParse(txtMin.Text, out min))
                min = 0;
            if (!int.TryParse(txtSec.Text, out sec))
                sec = 0;
            // Example: 0 h, 1 min and 30 s give 90 seconds.
            var totalSec = hour * 3600+ min * 60 + sec;
            for (int i = 0; i < _searchResults.Count; i++)
            {
                var item = _searchResults[i].ToDisplayRelatedItem();
                // Each result is offset by its position times the interval, so with 90 seconds the
                // shifts are 0, 90 and 180.
                item.Shift = i*totalSec;
                _finalRelatedItems.Add(item);
            }
            Close();
        }
    }
}
