using System.Collections.Generic;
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
}
