/*
 * Hosts a comment list page whose view model is built once and bound as DataContext. Menu clicks
 * and Back/Delete keys run that view model's commands, and list selection is copied into it.
 * Comments load when the page is navigated to, and loading is cancelled when navigation away
 * begins.
 */
namespace PeldeRen.Client.Pages.Comments
{
    using FirstFloor.ModernUI.Windows;
    using FirstFloor.ModernUI.Windows.Navigation;
    using PeldeRen.Client.ModernUI.Comments;
    using Zensatec.Provider;
    using Torlatro.DmEngine;
    using Torlatro.Injection;
    using Torlatro.Injection.ModernUI;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Net.Http;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// CommentList.xaml 的交互逻辑
    /// </summary>
    public partial class CommentList : InjectedUserControl, IContent
    {
        private readonly CommentListViewModel innerViewModel;

        public CommentList()
        {
            this.InitializeComponent();
            this.innerViewModel = new CommentListViewModel();
            this.DataContext = this.innerViewModel;
        }

        private void CopyComment_Click(object sender, RoutedEventArgs e)
        {
            // No command parameter is passed; the only selection state given to the view model is
            // SelectedItems, set in the selection handler.
            this.innerViewModel.CopyCommand.Execute(null);
        }

        private void OpenDm_Click(object sender, RoutedEventArgs e)
        {
            this.innerViewModel.OpenDmCommand.Execute(null);
        }

        private void DeleteComment_Click(object sender, RoutedEventArgs e)
        {
            this.innerViewModel.DeleteCommand.Execute(null);
        }

        public void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {
        }
        public void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {
            // The load is started but not awaited, so navigation completes without waiting for the
            // comments.
            this.innerViewModel.LoadCommentAsync();
        }

        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            // This pairs with the load started in OnNavigatedTo.
            this.innerViewModel.CancelLoadingCommentAsync();
        }

        private void lsvComment_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                // Passing null is harmless because the click handler ignores both arguments.
                this.DeleteComment_Click(sender, null);
            }
        }

        private void lsvComment_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each change assigns a new collection copied from the current selection, so the view
            // model gets a snapshot rather than the live list.
            this.innerViewModel.SelectedItems = new ObservableCollection<VisualDmItem>(this.lsvComment.SelectedItems.Cast<VisualDmItem>());    
        }
    }
}
