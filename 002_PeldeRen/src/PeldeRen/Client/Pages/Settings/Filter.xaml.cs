using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PeldeRen.Client.Pages.Settings
{
    /// <summary>
    /// Filter.xaml 的交互逻辑
    /// </summary>
    public partial class Filter : UserControl
    {
        private FilterViewModel vm;
        public Filter()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the page is re-shown, which replaces the view model and
            // reloads the rules.
            vm = new FilterViewModel();
            this.DataContext = vm;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Copy the selection first, because removing rows from FilterItems changes
            // SelectedItems during the loop. OfType skips selected entries that are not FilterItem
            // rows.
            var toDelete = CustomRulesDataGrid.SelectedItems.OfType<Zensatec.Entity.FilterItem>().ToArray();
            for (int i = 0; i < toDelete.Length; i++)
            {
                var item = toDelete[i];
                vm.FilterItems.Remove(item);
            }
        }

        private void CustomRulesDataGrid_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            // The typed text is written to the row's item before this event and a new row is
            // committed after it, so the rules are saved once the commit has finished.
            if (e.EditAction == DataGridEditAction.Commit)
            {
                Dispatcher.BeginInvoke(new System.Action(vm.Save));
            }
        }
    }

    /// <summary>
    /// The custom filter rules; every added or removed row, and every committed row edit, is saved at once.
    /// </summary>
    public class FilterViewModel
    {
        public ObservableCollection<Zensatec.Entity.FilterItem> FilterItems { get; }

        public FilterViewModel()
        {
            FilterItems = new ObservableCollection<Zensatec.Entity.FilterItem>(Zensatec.Configuration.GlobalConfig.Filter.Config.CustomFilter);
            FilterItems.CollectionChanged += (sender, e) => Save();
        }

        public void Save()
        {
            Zensatec.Configuration.GlobalConfig.Filter.Config.CustomFilter = FilterItems.ToArray();
            Zensatec.Configuration.GlobalConfig.Filter.Save();
        }
    }
}
