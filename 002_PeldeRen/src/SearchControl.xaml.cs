using System.Windows;
using System.Windows.Controls;
using BangumiSearch;

/// <summary>
/// The resource search: keyword, server filters, matching series and the resources found.
/// </summary>
internal partial class SearchControl : UserControl
{
    /// <summary>
    /// The address of the resource search service, from the connection settings.
    /// </summary>
    internal static object ResourceServiceEndPoint => Zensatec.Configuration.GlobalConfig.Connection.Config.ResourceServiceEndPoint;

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
