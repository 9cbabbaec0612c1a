using System.Windows;
using System.Windows.Controls;
using BangumiSearch;

/// <summary>
/// The resource search: keyword, server filters, matching series and the resources found.
/// </summary>
internal partial class SearchControl : UserControl
{
    /// <summary>
    /// The address of the resource search service; no setting or readable string in the tree
    /// holds it, so the filter lists and the RSS link go without it.
    /// </summary>
    internal static object LQHr0Xo5va;

    public SearchControl()
    {
        InitializeComponent();
    }

    private void ApplyFilterButton_Click(object sender, RoutedEventArgs e)
    {
        var viewModel = (SearchViewModel)DataContext;
        viewModel.GetApplyFilterCommand().Execute(viewModel.SearchText);
    }
}
