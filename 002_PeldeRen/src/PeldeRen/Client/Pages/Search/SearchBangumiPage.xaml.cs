/*
 * Code-behind for a search page that builds one search view model, binds it as the page's data
 * context and turns page events into changes on it. On load it awaits the search configuration and
 * only then focuses the keyword box. Entering a keyword, picking a restriction option or removing
 * a tag updates the view model. Clicking a result raises a details event through the event
 * service, and each result refresh scrolls the first result into view.
 */
namespace PeldeRen.Client.Pages.Search
{
    using FirstFloor.ModernUI.Windows.Controls;
    using Torlatro.Injection.ModernUI;
    using Zensatec.Entity.Model;
    using Torlatro.EventService;
    using Torlatro.EventService.Event;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;

    /// <summary>
    /// SearchBangumiPage.xaml 的交互逻辑
    /// </summary>
    public partial class SearchBangumiPage : InjectedUserControl
    {
        /// <summary>
        /// One instance per page serves both as the bindings' source and as the target of every
        /// handler below.
        /// </summary>
        private readonly BangumiSearch2.SearchViewModel SearchViewModel = new BangumiSearch2.SearchViewModel();

        public SearchBangumiPage()
        {
            this.InitializeComponent();
            // Assigned after InitializeComponent, so the bindings declared in XAML resolve against
            // this view model.
            this.DataContext = this.SearchViewModel;
        }

        private async void SearchBangumiPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            await this.SearchViewModel.LoadSearchConfigAsync();
            this.KeywordTextBox.Focus();
        }

        private void BangumiItemsControl_OnTargetUpdated(object sender, DataTransferEventArgs e)
        {
            if (this.BangumiItemsControl.HasItems)
            {
                // The container can be null when it has not been generated yet; in that case no
                // scrolling happens.
                var firstItemContenPresenter =
                    this.BangumiItemsControl.ItemContainerGenerator.ContainerFromIndex(0) as
                        ContentPresenter;
                if (firstItemContenPresenter == null)
                {
                    return;
                }

                firstItemContenPresenter.BringIntoView();
            }
        }

        /// <summary>
        /// 移除搜索条件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemoveSearchTagIcon_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The tag tuple stored on the clicked border is the exact entry that is removed from
            // the added-tag collection.
            var tagContent = (sender as Border)?.Tag as Tuple<int, string>;
            this.SearchViewModel.AddedTagCollection.Remove(tagContent);
        }

        private void BangumiImageIcon_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // Marking the failure handled stops a broken image from propagating further.
            e.Handled = true;
        }

        private void NullRestrictedRadioButton_OnChecked(object sender, RoutedEventArgs e)
        {
            // The three radio buttons map to the three states of the nullable flag: null here,
            // false and true below.
            this.SearchViewModel.Restricted = null;
        }

        private void NoRestrictedRadioButton_OnChecked(object sender, RoutedEventArgs e)
        {
            this.SearchViewModel.Restricted = false;
        }

        private void RestrictedRadioButton_OnChecked(object sender, RoutedEventArgs e)
        {
            this.SearchViewModel.Restricted = true;
        }

        private async void BangumiItemContainer_OnClick(object sender, RoutedEventArgs e)
        {
            // Clicks on elements whose Tag is not a result's details are ignored.
            if (!((sender as FrameworkElement)?.Tag is SearchBangumiDetails details))
            {
                return;
            }

            await
                EventBaseExtension.Invoke(new ShowBangumiDetailsEvent(details.animeId,
                    details.animeTitle,
                    details.imageUrl,
                    details.isOnAir,
                    details.searchKeyword,
                    null), null);
        }

        private void KeywordTextBox_OnKeyUp(object sender, KeyEventArgs e)
        {
            // Only the Return key starts a search; focus then moves to the search button.
            if (e.Key == Key.Return)
            {
                this.SearchViewModel.SearchCommand.Execute(null);
                this.SearchButton.Focus();
            }
        }
    }
}
