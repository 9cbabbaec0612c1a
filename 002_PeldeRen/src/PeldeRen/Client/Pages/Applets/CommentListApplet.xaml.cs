/*
 * Code-behind for a comment list panel that delegates its work to a CommentListVM, set as the data
 * context. The grid's selection is copied into the view model, and the edit, copy, delete and
 * update-related buttons run view model commands. Edit-related instead opens a new tab page
 * through an event invocation.
 */
namespace PeldeRen.Client.Pages.Applets
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using FirstFloor.ModernUI.Windows.Controls;
    using Torlatro.DmEngine;
    using TabPages;

    /// <summary>
    /// CommentListApplet.xaml 的交互逻辑
    /// </summary>
    public partial class CommentListApplet : UserControl, IDisposable
    {
        private readonly CommentListVM _viewModel;
        public CommentListApplet()
        {
            this.InitializeComponent();
            this._viewModel = new CommentListVM();
            this.DataContext = this._viewModel;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Initialization waits for Loaded rather than the constructor, and WPF can raise
            // Loaded more than once.
            this._viewModel.Initilize();
        }

        private void OnCommentListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each change replaces the collection with a fresh snapshot, which is empty when
            // nothing is selected.
            _viewModel.SelectedItems = new ObservableCollection<VisualDmItem>(this.CommentListDataGrid.SelectedItems.Cast<VisualDmItem>());
        }

        public void Dispose()
        {
            _viewModel.Dispose();
        }

        private void OnEditCommentClick(object sender, RoutedEventArgs e)
        {
            // A null parameter is passed, so the commands act on view model state such as
            // SelectedItems.
            _viewModel.EditComment.Execute(null);
        }

        private void OnCopyCommentClick(object sender, RoutedEventArgs e)
        {
            _viewModel.CopyCommment.Execute(null);
        }

        private void OnDeleteCommentClick(object sender, RoutedEventArgs e)
        {
            _viewModel.DeleteComment.Execute(null);
        }

        private void OnUpdateRelatedClick(object sender, RoutedEventArgs e)
        {
            _viewModel.UpdateRelated.Execute(null);
        }

        private async void OnEditRelatedClick(object sender, RoutedEventArgs e)
        {
            // Each click builds a new EditRelatedApplet.
            await Torlatro.EventService.EventBaseExtension.Invoke(new TabPageItem("编辑关联关系", new EditRelatedApplet()), null);
        }
    }
}
