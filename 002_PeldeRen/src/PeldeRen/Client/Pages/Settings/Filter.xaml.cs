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
    }

    /// <summary>
    /// The custom filter rules; every added or removed row is saved at once.
    /// </summary>
    public class FilterViewModel
    {
        public ObservableCollection<Zensatec.Entity.FilterItem> FilterItems { get; }

        public FilterViewModel()
        {
            FilterItems = new ObservableCollection<Zensatec.Entity.FilterItem>(Zensatec.Configuration.GlobalConfig.Filter.Config.CustomFilter);
            FilterItems.CollectionChanged += (sender, e) =>
            {
                Zensatec.Configuration.GlobalConfig.Filter.Config.CustomFilter = FilterItems.ToArray();
                Zensatec.Configuration.GlobalConfig.Filter.Save();
            };
        }
    }
}
