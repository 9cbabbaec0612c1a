/*
 * Hosts a search control whose data context is a SearchViewModel built from the control's resource
 * endpoint. When the page is navigated to with a numeric fragment, it uses that number as an id to
 * fetch a SearchResourceEvent from the frame helper. It then seeds a new view model with the
 * event's keyword and subgroup, optionally runs the search, and swaps the new model in. Back
 * navigation and the force-refresh handler both call back to the frame helper with the same stored
 * id.
 */
using System.Windows;
using Torlatro.EventService;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Navigation;
using BangumiSearch;

namespace PeldeRen.Client.Pages.Search
{
    public class SearchResourceEvent : EventBase
    {
        public string Keyword { get; set; }
        public bool AutoStartSearch { get; set; } = true;
        public int? SubgroupId { get; set; } = null;
        public bool SearchBangumi { get; set; } = true;

        public SearchResourceEvent() { }

        public override string Identify => "SearchResourcePage";
    }

    /// <summary>
    /// Interaction logic for SearchResourcePage.xaml
    /// </summary>
    public partial class SearchResourcePage : InjectedUserControl, IContent
    {
        int _ParameterId = 0;
        [Inject]
        public Zensatec.ClientModel.IFrameHelperManager FrameHelperManager { get; set; }

        public SearchResourcePage()
        {
            InitializeComponent();
            searchControl.DataContext = new SearchViewModel((string)SearchControl.ResourceServiceEndPoint);
        }

        public async void OnFragmentNavigation(FragmentNavigationEventArgs e)
        {
            // If the fragment is not an integer, the constructor's default view model stays in
            // place, and TryParse leaves _ParameterId at 0.
            if (!int.TryParse(e.Fragment, out _ParameterId)) return;
            var param = FrameHelperManager.GetPageParameter<SearchResourceEvent>(_ParameterId, true);
            if (param == null) return;
            var viewModel = new SearchViewModel((string)SearchControl.ResourceServiceEndPoint)
            {
                SearchText = param.Keyword,
                SelectedFilterSubgroupId = param.SubgroupId,
            };
            // The model is assigned only after the awaited refresh, so the control never shows it
            // before the first results arrive.
            if (param.AutoStartSearch)
                await viewModel.Refresh(viewModel.SearchText, param.SearchBangumi);
            searchControl.DataContext = viewModel;
        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (e.NavigationType == NavigationType.Back)
                FrameHelperManager.NavigateBack(_ParameterId, null, false);
        }

        public void OnNavigatedTo(NavigationEventArgs e)
        {

        }

        public void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {

        }

        private void ForceRefresh(object sender, RoutedEventArgs e)
        {
            // This is the same call as on back navigation but passes true as its last argument.
            FrameHelperManager.NavigateBack(_ParameterId, null, true);
        }
    }
}
