/*
 * Runs keyword searches through the auto-download manager's preview and lets the user narrow the
 * results by type and subgroup, with int.MinValue meaning "all". Refresh caches the unfiltered
 * results in _allResources and builds the type and subgroup dictionaries. Setting SelectedTypeId
 * rebuilds the subgroup dictionary and resets SelectedSubgroupId, whose setter re-runs
 * FilterResourceInfoCollection. A second pair of filter lists, fetched over HTTP from the base
 * URL, feeds both the apply-filter command and the preselection in Refresh. Other commands show an
 * RSS URL, turn the current search into an auto-download rule, and list matching anime with
 * favorite buttons.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AnimeViewModels;
using AutoDownloadViews;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using Zensatec.Entity.ServiceEntity;
using FirstFloor.ModernUI;
using FirstFloor.ModernUI.Presentation;
using Zensatec.Entity.Model;
using PeldeRen.Client.Properties;
using PeldeRen.ClientLibrary.Tool;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using Newtonsoft.Json;
using RuleConversion;
using Search.Events;
using AutoDownloadRule = Zensatec.Configuration.AutoDownloadRule;

namespace BangumiSearch
{
    /// <summary>
    /// The three [Inject] properties must be set before a search runs, because Refresh,
    /// SearchBangumi and InflateFavoriteStatus call them directly.
    /// </summary>
    internal class SearchViewModel : InjectedNotifyPropertyChanged
    {
        /// <summary>
        /// Root address used to build the RSS query and the /searchtypes and /searchsubgroup
        /// requests.
        /// </summary>
        private readonly string _baseUrl;

        /// <summary>
        /// Trimmed text of the last search started by Refresh, not SearchText; the RSS URL and new
        /// auto-download rules are built from it.
        /// </summary>
        private string _keyword;

        /// <summary>
        /// Unfiltered preview results of the last search, kept so filters can be widened again
        /// without a new request; null before the first search and after a reset.
        /// </summary>
        private List<ResourceInfo> _allResources;

        public SearchViewModel(string baseUrl)
        {
            _baseUrl = baseUrl;
            SearchCommand = new RelayCommand(ExecuteSearchCommand);
            SetApplyFilterCommand(new RelayCommand(ExecuteApplyFilterCommand));
            ResetCommand = new RelayCommand(ResetStatus);
            HelpCommand = new RelayCommand(ExecuteHelpCommand);
            ShowRssUrlCommand = new RelayCommand(ExecuteShowRssUrlCommand);
            AddAutoDownloadRuleCommand = new RelayCommand(ExecuteAddToAutoDownload);
            // The call is not awaited, so the constructor returns while both requests run and the
            // filter lists arrive later through property-change notifications.
            LoadFilterOptionsAsync();
        }

        [Inject]
        public IAutoDownloadManager AutoDownloadManager { get; set; }

        [Inject]
        public IMatchManager MatchManager { get; set; }

        [Inject]
        public IUserManager UserManager { get; set; }

        public ICommand SearchCommand { get; set; }

        /// <summary>
        /// Unlike the other commands, this one is held in a field with method accessors and raises
        /// no change notification.
        /// </summary>
        private ICommand _applyFilterCommand;

        public ICommand GetApplyFilterCommand()
        {
            return _applyFilterCommand;
        }

        public void SetApplyFilterCommand(ICommand command)
        {
            _applyFilterCommand = command;
        }

        public ICommand ResetCommand { get; set; }

        public ICommand HelpCommand { get; set; }

        public ICommand ShowRssUrlCommand { get; set; }

        public ICommand AddAutoDownloadRuleCommand { get; set; }

        private Dictionary<Int32, string> _typeDictionary;

        public Dictionary<int, String> TypeDictionary
        {
            get { return _typeDictionary; }
            set
            {
                _typeDictionary = value;
                OnPropertyChanged(nameof(TypeDictionary));
            }
        }


        private Dictionary<Int32, String> _subgroupDictionary;

        public Dictionary<int, String> SubgroupDictionary
        {
            get { return _subgroupDictionary; }
            set
            {
                _subgroupDictionary = value;
                OnPropertyChanged(nameof(SubgroupDictionary));
            }
        }

        private List<ResourceInfo> _resourceInfoCollection;

        public List<ResourceInfo> ResourceInfoCollection
        {
            get { return _resourceInfoCollection; }
            set
            {
                _resourceInfoCollection = value;
                OnPropertyChanged(nameof(ResourceInfoCollection));
            }
        }

        private ObservableCollection<TypeInfo> _filterTypeInfoCollection;

        public ObservableCollection<TypeInfo> FilterTypeInfoCollection
        {
            get { return _filterTypeInfoCollection; }
            set
            {
                _filterTypeInfoCollection = value;
                OnPropertyChanged(nameof(FilterTypeInfoCollection));
            }
        }

        private int? _selectedFilterTypeId;

        public int? SelectedFilterTypeId
        {
            get { return _selectedFilterTypeId; }
            set
            {
                _selectedFilterTypeId = value;
                OnPropertyChanged(nameof(SelectedFilterTypeId));
            }
        }

        private ObservableCollection<SubgroupInfo> _filterSubgroupInfoCollection;

        public ObservableCollection<SubgroupInfo> FilterSubgroupInfoCollection
        {
            get { return _filterSubgroupInfoCollection; }
            set
            {
                _filterSubgroupInfoCollection = value;
                OnPropertyChanged(nameof(FilterSubgroupInfoCollection));
            }
        }

        private int? _selectedFilterSubgroupId;

        public int? SelectedFilterSubgroupId
        {
            get { return _selectedFilterSubgroupId; }
            set
            {
                _selectedFilterSubgroupId = value;
                OnPropertyChanged(nameof(SelectedFilterSubgroupId));
            }
        }

        private int _selectedTypeId;

        public int SelectedTypeId
        {
            get { return _selectedTypeId; }
            set
            {
                _selectedTypeId = value;
                OnPropertyChanged(nameof(SelectedTypeId));
                // The rebuilt dictionary is seeded with the int.MinValue "all" entry, so the reset
                // below always finds a key.
                var subgroupDict = new Dictionary<Int32, String>()
                {
                    { int.MinValue, "全部字幕组" }
                };
                // For example, with type 3 selected and type-3 resources from subgroups 7 and 2,
                // the keys become int.MinValue, 2 and 7; with int.MinValue selected, every
                // resource counts.
                var orderedCol = _allResources.Where(res => _selectedTypeId == int.MinValue || res.TypeId == _selectedTypeId)
                    .OrderBy(res => res.SubgroupId).ToList();
                // The indexer overwrites repeated ids, so each subgroup appears once with the name
                // of its last resource in id order.
                orderedCol.ForEach(res => subgroupDict[res.SubgroupId] = res.SubgroupName);
                SubgroupDictionary = subgroupDict;
                // Goes through the property so its setter refilters the list; every type change
                // therefore also clears the subgroup choice.
                SelectedSubgroupId = int.MinValue;
            }
        }

        private int _selectedSubgroupId;

        public int SelectedSubgroupId
        {
            get { return _selectedSubgroupId; }
            set
            {
                _selectedSubgroupId = value;
                OnPropertyChanged(nameof(SelectedSubgroupId));
                // Each subgroup change rebuilds ResourceInfoCollection from the cached results.
                FilterResourceInfoCollection();
            }
        }

        private bool _isSearching;

        public bool IsSearching
        {
            get { return _isSearching; }
            set
            {
                _isSearching = value;
                OnPropertyChanged();
            }
        }

        private bool _isSearchCompleted;

        public bool IsSearchCompleted
        {
            get { return _isSearchCompleted; }
            set
            {
                _isSearchCompleted = value;
                OnPropertyChanged();
            }
        }

        private bool _hasMore;

        public bool HasMore
        {
            get { return _hasMore; }
            set
            {
                _hasMore = value;
                OnPropertyChanged();
            }
        }

        private bool _hasNothing;

        public bool HasNothing
        {
            get { return _hasNothing; }
            set
            {
                _hasNothing = value;
                OnPropertyChanged();
            }
        }

        private string _searchText;

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }

        private ObservableCollection<SearchAnimeDetailsViewModel> _bangumiCollection;

        public ObservableCollection<SearchAnimeDetailsViewModel> BangumiCollection
        {
            get { return _bangumiCollection; }
            set
            {
                _bangumiCollection = value;
                this.OnPropertyChanged(nameof(BangumiCollection));
            }
        }

        private bool _isBangumiAreaVisible;

        public bool IsBangumiAreaVisible
        {
            get { return _isBangumiAreaVisible; }
            set
            {
                _isBangumiAreaVisible = value;
                OnPropertyChanged();
            }
        }

        private void ExecuteAddToAutoDownload(object obj)
        {
            // Only acts after a successful search, since Refresh clears this flag when it starts
            // and when it fails.
            if (IsSearchCompleted == false)
                return;
            // Pre-filled from the last search, with the keyword also used as the description; a
            // type or subgroup of int.MinValue carries the "all" choice into the rule.
            var ruleViewModel = new AutoDownloadRuleViewModel()
            {
                Id = Guid.NewGuid().ToString(),
                IsEnabled = true,
                AutoStart = true,
                MaxCount = 15,
                Keyword = _keyword,
                SubgroupId = this.SelectedSubgroupId,
                TypeId = this.SelectedTypeId,
                Description = _keyword,
                ChooseNewerIfDuplicate = true
            };

            var result = new AutoDownloadRuleWindow(ruleViewModel).ShowDialogEx();
            // ShowDialogEx yields a nullable bool; a cancelled or closed dialog gives something
            // other than true and nothing is saved.
            if (result != true)
                return;

            // Converts the edited view model into the configuration rule type, so edits made in
            // the dialog are included.
            AutoDownloadRule newRule = (AutoDownloadRule)ruleViewModel;
            // A rule the comparer treats as equal to one already configured is dropped without a
            // message.
            if (GlobalConfig.Connection.Config.AutoDownloadRules.Contains(newRule,
                AutoDownloadRule.AutoDownloadRuleComparer))
            {
                return;
            }
            AutoDownloadManager.AddRule(newRule);
            new MessageBoxEvent(String.Format(Resources.AutoDownloadRuleAdded, newRule.Description),
                Resources.MessageTitle, MessageBoxButton.OK).Invoke();
        }

        private async void ExecuteShowRssUrlCommand(object obj)
        {
            // The keyword is escaped; for example keyword "a b", type 5 and subgroup "all" give
            // baseUrl?keyword=a%20b&type=5, since "all" choices add no parameter.
            string url = _baseUrl + "?keyword=" + Uri.EscapeDataString(_keyword.Trim());
            if (SelectedTypeId != int.MinValue)
                url = url + "&type=" + SelectedTypeId.ToString();
            if (SelectedSubgroupId != int.MinValue)
                url = url + "&subgroup=" + SelectedSubgroupId.ToString();

            await new MessageBoxEvent(String.Format(Resources.ShowRssUrlMessage, url),
                Resources.RssUrlTitle, MessageBoxButton.OK).Invoke();
        }

        private async void ExecuteHelpCommand(object obj)
        {
            await new MessageBoxEvent(Resources.SearchHelpMessage,
                Resources.HelpTitle, MessageBoxButton.OK).Invoke();
        }

        private async void ExecuteApplyFilterCommand(object obj)
        {
            // A null or blank parameter raises no event.
            if (string.IsNullOrWhiteSpace(obj?.ToString()))
                return;

            var searchEvent = new KeywordSearchEvent(obj.ToString().Trim());
            // The map only carries filters with a specific id, so null or int.MinValue selections
            // add no "type" or "subgroup" key.
            searchEvent.SetValueMap(new Dictionary<string, string>());
            if (SelectedFilterTypeId.HasValue && SelectedFilterTypeId.Value != int.MinValue)
                searchEvent.GetValueMap()["type"] = SelectedFilterTypeId.ToString();
            if (SelectedFilterSubgroupId.HasValue && SelectedFilterSubgroupId.Value != int.MinValue)
                searchEvent.GetValueMap()["subgroup"] = SelectedFilterSubgroupId.ToString();

            await searchEvent.Invoke();
        }

        private async void ExecuteSearchCommand(object obj)
        {
            // The command parameter is the search text; the button path also runs the anime
            // search.
            await Refresh(obj?.ToString(), true);
        }

        public async Task Refresh(string searchText, bool searchBangumi)
        {
            // Blank text returns before any state or flag changes.
            if (string.IsNullOrWhiteSpace(searchText)) return;

            Logger.Info($"开始搜索：{searchText}={searchBangumi}.");
            // Pipes in the text become 'I' so the single '|' after the name stays the only
            // separator.
            Trace.WriteLine(nameof(searchText) + "|" + searchText.Replace('|', 'I'));
            _keyword = searchText.Trim();
            IsSearching = true;
            IsSearchCompleted = false;
            try
            {
                // Passes the filter-list selections, which may be null, to the preview request.
                var res = await AutoDownloadManager.PreviewResults(_keyword,
                                 SelectedFilterSubgroupId,
                                 SelectedFilterTypeId);
                _allResources = res.Resources.ToList();

                var typeDict = new Dictionary<int, String>()
                {
                    { int.MinValue, "全部风格" }
                };

                // Types are added in name order; a repeated id keeps the name seen last.
                _allResources.OrderBy(r => r.TypeName).ToList().ForEach(r => typeDict[r.TypeId] = r.TypeName);
                TypeDictionary = typeDict;

                var subgroupDict = new Dictionary<int, String>()
                {
                    {int.MinValue,"全部字幕组" }
                };

                // This dictionary covers every result, unlike the type-restricted one built by the
                // SelectedTypeId setter.
                _allResources.OrderBy(r => r.SubgroupName).ToList().ForEach(r => subgroupDict[r.SubgroupId] = r.SubgroupName);
                SubgroupDictionary = subgroupDict;

                // Backing fields are set directly because the SelectedTypeId setter would rebuild
                // the subgroup dictionary and reset the subgroup to "all", losing the preselection
                // below; notifications and filtering are then raised once by hand.
                _selectedTypeId = int.MinValue;
                _selectedSubgroupId = int.MinValue;
                // A filter type becomes the preselected type only if it occurs in the results; for
                // example, filter type 4 with no type-4 resource leaves "all".
                if (TypeDictionary.ContainsKey(SelectedFilterTypeId ?? int.MinValue))
                {
                    _selectedTypeId = SelectedFilterTypeId ?? int.MinValue;
                }
                if (SubgroupDictionary.ContainsKey(SelectedFilterSubgroupId ?? int.MinValue))
                {
                    _selectedSubgroupId = SelectedFilterSubgroupId ?? int.MinValue;
                }
                OnPropertyChanged(nameof(SelectedTypeId));
                OnPropertyChanged(nameof(SelectedSubgroupId));
                FilterResourceInfoCollection();

                HasMore = res.HasMore;
                // An empty result sets HasNothing while HasMore still comes from the response.
                HasNothing = !_allResources.Any();

                if (searchBangumi)
                {
                    await SearchBangumi(_keyword);
                }
                else
                {
                    // Searches that skip the anime lookup hide and empty any earlier anime list.
                    IsBangumiAreaVisible = false;
                    BangumiCollection?.Clear();
                }

                // Set only after the anime lookup, which handles its own errors, so a failed anime
                // search still counts as a completed search.
                IsSearchCompleted = true;
            }
            catch (Exception ex)
            {
                // Any failure in the preview or result handling shows an empty state; lists
                // already assigned before the failure are left as they are.
                Logger.Warning(ex);
                HasMore = false;
                HasNothing = true;
                IsSearchCompleted = false;
            }

            // Runs on both the success and the failure path, so the busy flag is cleared either
            // way.
            IsSearching = false;
        }

        #region 过滤功能
        private void FilterResourceInfoCollection()
        {
            // Works on a copy so RemoveAll never shrinks the cached results.
            var selectedResourceInfoCollection = _allResources.ToList();
            // Each filter is applied only when it is not "all"; for example, type 2 with subgroup
            // int.MinValue keeps every type-2 resource.
            if (SelectedTypeId != int.MinValue)
                selectedResourceInfoCollection.RemoveAll(o => o.TypeId != SelectedTypeId);
            if (SelectedSubgroupId != int.MinValue)
                selectedResourceInfoCollection.RemoveAll(o => o.SubgroupId != SelectedSubgroupId);
            // A new list instance is assigned each time, so the change notification always carries
            // the filtered result.
            ResourceInfoCollection = selectedResourceInfoCollection;
        }
        #endregion

        #region 非搜索页面数据加载
        /// <summary>
        /// 获取Types信息和Subgroups信息
        /// </summary>
        /// <returns>异步任务</returns>
        public async Task LoadFilterOptionsAsync()
        {
            // Fetches types only when the list is null or empty; otherwise it re-wraps the
            // existing items in a new collection, which raises a change notification without a
            // request.
            if (FilterTypeInfoCollection == null || FilterTypeInfoCollection.Count <= 0)
            {
                var typeInfos = new List<TypeInfo>();
                // The blank-named int.MinValue entry comes first, and the apply-filter command
                // treats it as no filter.
                typeInfos.Add(new TypeInfo {Id = int.MinValue, Name = ""});
                try
                {
                    var result = await HttpClientFactory.Default.GetHttpClient()
                        .GetStringAsync(_baseUrl + "/searchtypes");
                    var resultObj = JsonConvert.DeserializeObject<TypeList>(result);
                    // A null Types list falls back to an empty array; the cast gives both sides of
                    // ?? the same type.
                    typeInfos.AddRange((IEnumerable<TypeInfo>)resultObj.Types?.OrderBy(t => t.Name) ?? new TypeInfo[0]);
                }
                catch (Exception e)
                {
                    // On any failure, including network or JSON errors, only the blank entry is
                    // kept; because that makes the count one, later calls do not fetch again.
                    Console.WriteLine(e);
                }

                FilterTypeInfoCollection = new ObservableCollection<TypeInfo>(typeInfos);
            }
            else
            {
                FilterTypeInfoCollection =
                    new ObservableCollection<TypeInfo>(FilterTypeInfoCollection);
            }

            // Subgroups follow the same rules as types: fetch only when empty, blank "all" entry
            // first, name order, console output on failure.
            if (FilterSubgroupInfoCollection == null || FilterSubgroupInfoCollection.Count <= 0)
            {
                var subgroupInfos = new List<SubgroupInfo>();
                subgroupInfos.Add(new SubgroupInfo {Id = int.MinValue, Name = ""});
                try
                {
                    var result = await HttpClientFactory.Default.GetHttpClient()
                        .GetStringAsync(_baseUrl + "/searchsubgroup");
                    var resultObj = JsonConvert.DeserializeObject<SubgroupList>(result);
                    subgroupInfos.AddRange((IEnumerable<SubgroupInfo>)resultObj.Subgroups?.OrderBy(s => s.Name) ?? new SubgroupInfo[0]);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }

                FilterSubgroupInfoCollection = new ObservableCollection<SubgroupInfo>(subgroupInfos);
            }
            else
            {
                FilterSubgroupInfoCollection =
                    new ObservableCollection<SubgroupInfo>(FilterSubgroupInfoCollection);
            }
        }
        #endregion

        private void ResetStatus(object obj)
        {
            // Clears the search results, flags and filter selections; the loaded filter lists and
            // the last keyword stay.
            SearchText = string.Empty;
            IsSearching = false;
            IsSearchCompleted = false;

            TypeDictionary = null;
            SubgroupDictionary = null;
            // With the cache cleared, the selection setters need a new search before they can
            // filter again.
            _allResources = null;
            ResourceInfoCollection = null;

            SelectedFilterTypeId = null;
            SelectedFilterSubgroupId = null;

            HasMore = false;
            HasNothing = false;

            BangumiCollection?.Clear();
            IsBangumiAreaVisible = false;
        }

        #region Bangumi功能

        private async Task SearchBangumi(string text)
        {
            try
            {
                var searchAnimeResponse = await this.MatchManager.SearchAnime(text);
                // A null response or null anime list becomes an empty sequence instead of an
                // error.
                var animes = (IEnumerable<SearchAnimeDetails>)searchAnimeResponse?.animes ?? new SearchAnimeDetails[0];
                this.BangumiCollection = new ObservableCollection<SearchAnimeDetailsViewModel>(animes.Select(InflateFavoriteStatus));
                // The anime area is shown only when at least one match came back.
                this.IsBangumiAreaVisible = BangumiCollection.Any();
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so Refresh still completes.
                Logger.Warning(ex);

                this.IsBangumiAreaVisible = false;
                BangumiCollection?.Clear();
            }
        }

        private SearchAnimeDetailsViewModel InflateFavoriteStatus(SearchAnimeDetails b)
        {
            var item = new SearchAnimeDetailsViewModel(b);
            // Login state is read once when the item is built and is not updated later.
            item.IsUserLoggedIn = UserManager.Status.LoginStatus == LoginStatus.LoggedIn;
            // Each item gets its own command; only a successful AddFavorite marks it favorited,
            // while a failure is logged and leaves the flag unchanged.
            item.AddFavoriteCommand = new RelayCommand(async (o) =>
            {
                // 收藏
                try
                {
                    await UserManager.AddFavorite(item.animeId);
                }
                catch (Exception ex)
                {
                    Logger.Warning(ex);
                    return;
                }

                item.IsFavorited = true;
            });
            return item;
        }
        #endregion
    }
}
