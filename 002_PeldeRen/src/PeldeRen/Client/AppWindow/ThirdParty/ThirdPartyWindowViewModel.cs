/*
 * Backs the window that links third-party comment sources to a video file. The constructor wires
 * the commands and lists the visible providers behind a first entry that has no CommentProvider
 * and stands for all of them. It also restores the saved default provider and may start a search.
 * Users fill UrlList from search results, typed URLs or local XML files. ConfirmAndReturn then
 * downloads each entry in turn into Result, posts the remote links through MatchManager and calls
 * CloseAction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using Zensatec.Configuration;
using Zensatec.Entity.ServiceEntity;
using Zensatec.Provider;
using FirstFloor.ModernUI;
using FirstFloor.ModernUI.Presentation;
using Torlatro.DmEngine;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using Microsoft.Win32;

namespace PeldeRen.Client.AppWindow.ThirdParty
{
    public partial class ThirdPartyWindowViewModel : InjectedNotifyPropertyChanged
    {
        #region Injection

        /// <summary>
        /// ThirdPartyManager is used inside the constructor, so injection must have set it before
        /// the constructor body runs.
        /// </summary>
        [Inject]
        public IThirdPartyManager ThirdPartyManager { get; set; }
        [Inject]
        public ICacheEntityManager CacheEntityManager { get; set; }

        [Inject]
        public IMatchManager MatchManager { get; set; }

        [Inject]
        public ICommentManager CommentManager { get; set; }

        #endregion

        /// <summary>
        /// Path of the video being linked. It gives FileName, seeds the fallback search text and is
        /// passed to PostRelated for each remote link.
        /// </summary>
        private readonly string _file;

        //返回项
        public List<DmItem> Result { get; set; }

        /// <summary>
        /// ConfirmAndReturn invokes this unconditionally when it finishes, so it must be set before
        /// confirming; Result is complete by then.
        /// </summary>
        public Action CloseAction { get; set; }

        /// <summary>
        /// Holds the unfiltered results of the latest search. The SelectedProvider setter copies
        /// from it, so it must be non-null before that setter first runs.
        /// </summary>
        public List<DisplaySearchResult> ResultList { get; set; }

        public ICommand SearchCommand { get; set; }


        /// <summary>
        /// 确认
        /// </summary>
        public ICommand ConfirmCommand { get; set; }

        public ICommand EditUrlListCommand { get; set; }


        /// <summary>
        /// 解析搜索框中的链接
        /// </summary>
        public ICommand ParseInputUrlTextCommand { get; set; }

        /// <summary>
        /// 解析链接，并添加上去
        /// </summary>
        public ICommand ParseInputAndConfirmCommand { get; set; }

        /// <summary>
        /// 添加本地文件
        /// </summary>
        public ICommand AddLocalFileCommand { get; set; }

        /// <summary>
        /// 弹幕提供者列表
        /// </summary>
        public ObservableCollection<ProviderInfo> ProviderList { get; set; }

        /// <summary>
        /// 关联列表
        /// </summary>
        public ObservableCollection<DisplayRelatedItem> UrlList { get; } = new ObservableCollection<DisplayRelatedItem>();


        private bool _isIdle;
        public bool IsIdle
        {
            get { return _isIdle; }
            set
            {
                _isIdle = value;
                OnPropertyChanged(nameof(IsIdle));
            }
        }

        /// <summary>
        /// 搜索提供者
        /// </summary>
        private ProviderInfo _selectedProvider;

        /// <summary>
        /// Every set, even to the same value, saves the provider name as the user's default and
        /// rebuilds DisplayResultList. The catch-all entry shows every result; any other entry
        /// shows only results whose provider display name matches. IsAdded is refreshed and the
        /// list is sorted by SortOrder.
        /// </summary>
        public ProviderInfo SelectedProvider
        {
            get { return _selectedProvider; }
            set
            {
                _selectedProvider = value;
                OnPropertyChanged(nameof(SelectedProvider));
                GlobalConfig.User.Config.DefaultSearchProvider = _selectedProvider.ProviderName;
                GlobalConfig.User.Save();
                List<DisplaySearchResult> results;
                if (_selectedProvider.CommentProvider == null)
                {
                    results = new List<DisplaySearchResult>(ResultList);
                }
                else
                {
                    results = new List<DisplaySearchResult>(ResultList.Where(r => r.Provider.DisplayName
                        == _selectedProvider.CommentProvider.DisplayName));
                }
                results.ForEach(a => a.IsAdded = CheckAddedItem(a.Url));
                results.Sort((a, b) => a.SortOrder - b.SortOrder);
                DisplayResultList = new ObservableCollection<DisplaySearchResult>(results);
            }
        }

        /// <summary>
        /// Uses the same case-insensitive URL rule that AddResultToList uses to toggle entries.
        /// </summary>
        private bool CheckAddedItem(string a)
        {
            return UrlList.Any(dri =>
                dri.Url.Equals(a, StringComparison.CurrentCultureIgnoreCase));
        }

        //当前进度
        public int CurrentProgress
        {
            get { return _currentProgress; }
            set
            {
                _currentProgress = value;
                OnPropertyChanged(nameof(CurrentProgress));
            }
        }
        private int _currentProgress;

        //总进度
        public int TotalProgress
        {
            get { return _totalProgress; }
            set
            {
                _totalProgress = value;
                OnPropertyChanged(nameof(TotalProgress));
            }
        }
        private int _totalProgress;

        private ObservableCollection<DisplaySearchResult> _displayResultList;
        public ObservableCollection<DisplaySearchResult> DisplayResultList
        {
            get { return _displayResultList; }
            set
            {
                _displayResultList = value; OnPropertyChanged(nameof(DisplayResultList));
            }
        }




        /// <summary>
        /// 搜索关键词
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value; OnPropertyChanged(nameof(SearchText));
            }
        }
        private string _searchText;

        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value; OnPropertyChanged(nameof(FileName));
            }
        }
        private string _fileName;

        public List<string> SupportedUrlList { get; set; }

        public ICommand AddToListCommand { get; set; }

        public ICommand ShowCollectionCommand { get; set; }

        public ThirdPartyWindowViewModel(MatchResult targetMatch, string filePath)
        {
            _isIdle = true;

            _file = filePath;

            SearchCommand = new RelayCommand(SearchAction, null);

            AddToListCommand = new RelayCommand(AddResultToList, null);

            ShowCollectionCommand = new RelayCommand(ShowCollectionsAction, null);

            EditUrlListCommand = new RelayCommand(UrlListAction, null);

            ConfirmCommand = new RelayCommand(ConfirmAndReturn, null);

            ParseInputUrlTextCommand = new RelayCommand(ParseInputUrlText, null);

            ParseInputAndConfirmCommand = new RelayCommand(ParseInputAndConfirm, null);

            AddLocalFileCommand = new RelayCommand(AddLocalFile, null);

            // Must come before the SelectedProvider assignment below, whose setter reads
            // ResultList.
            ResultList = new List<DisplaySearchResult>();

            ProviderList = new ObservableCollection<ProviderInfo>(
                ThirdPartyManager.GetAllProviders(true).Where(IsProviderVisible).Select(p =>
                    new ProviderInfo() {ProviderName = p.DisplayName, CommentProvider = p}));

            // This entry has no CommentProvider, so SearchAction treats it as "search every
            // provider". It is also the fallback when the saved default name matches nothing.
            ProviderList.Insert(0, new ProviderInfo { ProviderName = "自定义链接" });
            SelectedProvider = ProviderList.FirstOrDefault(pi => pi.ProviderName ==
                                                                 GlobalConfig.User.Config.DefaultSearchProvider) ??
                               ProviderList.First();

            FileName = Path.GetFileName(_file);

            // Only a non-empty, normal match seeds a search. Because SearchAction is async void,
            // the constructor does not wait for it to finish.
            if (targetMatch != null && !MatchResultExtensions.IsEmptyMatch(targetMatch)
                && MatchResultExtensions.IsNormalMatch(targetMatch))
            {
                SearchText = CleanUpTaskName(targetMatch.AnimeTitle, targetMatch.EpisodeTitle);
                SearchAction(SearchText);
            }
            else if (!string.IsNullOrEmpty(_file))
            {
                // Without a usable match, the name parsed from the file becomes the search text
                // unless IsVideoMatch returns true. No search is started in this branch.
                FileInformation fi = new FileInformation {FilePath = filePath};
                string fileName = fi.ToVideoInformation().FileName;

                if (!IsVideoMatch(fileName))
                {
                    SearchText = fileName;
                }
            }

            // Takes providers straight from GetAllProviders, so it includes providers that
            // IsProviderVisible keeps out of ProviderList.
            SupportedUrlList = ThirdPartyManager.GetAllProviders(true).SelectMany(p => p.SupportUrls).ToList();
        }

        /// <summary>
        /// A provider is hidden when its DisplayName is blank, or when its type or a base type
        /// carries a DisplayNameAttribute with a blank DisplayName. Only the first attribute found
        /// is checked.
        /// </summary>
        private static bool IsProviderVisible(ICommentProvider provider)
        {
            if (string.IsNullOrWhiteSpace(provider.DisplayName))
            {
                return false;
            }
            var attributes = provider.GetType().GetCustomAttributes(typeof(DisplayNameAttribute), true);
            if (attributes.Any() &&
                string.IsNullOrWhiteSpace((attributes.First() as DisplayNameAttribute).DisplayName))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The first run of digits in the episode title becomes the episode: 'Episode 5 Start'
        /// gives 5, formatted as '05', so 'Title 05'; '123' stays '123'. Without digits, the text
        /// up to and including the first space is kept, e.g. 'Special Part' gives 'Special '. With
        /// no space, IndexOf -1 + 1 = 0 yields an empty string, leaving 'Title '.
        /// </summary>
        private string CleanUpTaskName(string animeTitle, string episodeTitle)
        {
            Match match = Regex.Match(episodeTitle, "\\d+");
            if (match.Success)
            {
                episodeTitle = match.Value;
            }
            else
            {
                episodeTitle = episodeTitle.Substring(0, episodeTitle.IndexOf(' ') + 1);
            }
            if (int.TryParse(episodeTitle, out int episode))
            {
                episodeTitle = episode.ToString("00");
            }
            return animeTitle + " " + episodeTitle;
        }

        /// <summary>
        /// Returns true when the upper-cased name contains one of the listed bracketed tags, or
        /// matches the final pattern ignoring case. The '[DHR-SUB&amp;' check has no closing
        /// bracket, so it matches any tag that begins that way.
        /// </summary>
        private bool IsVideoMatch(string fileName)
        {
            if (fileName.ToUpper().Contains("[X-LET]"))
            {
                return true;
            }
            if (fileName.ToUpper().Contains("[DHR-SUB&"))
            {
                return true;
            }
            if (fileName.ToUpper().Contains("[NC-RAWS]"))
            {
                return true;
            }
            if (fileName.ToUpper().Contains("[LOLIHOUSE]"))
            {
                return true;
            }
            if (fileName.ToUpper().Contains("[LILITH-RAWS]"))
            {
                return true;
            }
            if (fileName.ToUpper().Contains("[OHYS-RAWS]"))
            {
                return true;
            }
            if (fileName.ToUpper().Contains("[BEANSUB]"))
            {
                return true;
            }
            if (fileName.ToUpper().Contains("[ANK-RAWS&LOLIHOUSE]"))
            {
                return true;
            }
            if (fileName.ToUpper().Contains("[SNOW-RAWS]"))
            {
                return true;
            }
            if (fileName.ToUpper().Contains("[SKYMOON-RAWS&TJUPT]"))
            {
                return true;
            }
            if (Regex.IsMatch(fileName, "\\[(MCE|PMCH|FSSH|[Ss]ise&[Rr]eki)\\]", RegexOptions.IgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each chosen path that GetProvider recognises becomes an entry with the full path as Url
        /// and the file name as Title. DownloadCommentsAsync later reads it as a local file because
        /// the path exists. Unrecognised files are skipped silently.
        /// </summary>
        private void AddLocalFile(object obj)
        {
            OpenFileDialog ofd = new OpenFileDialog
            {
                Filter = "XML弹幕文件(*.xml)|*.xml|所有弹幕文件|*.xml",
                Title = "选择 XML 弹幕文件",
                Multiselect = true
            };
            if (ofd.ShowDialog() ?? false)
            {
                ofd.FileNames.ToList().ForEach((a) =>
                {
                    ICommentProvider provider = ThirdPartyManager.GetProvider(a, true);
                    if (provider == null)
                    {
                        return;
                    }

                    DisplayRelatedItem displayRelatedItem = new DisplayRelatedItem
                    {
                        Provider = provider.DisplayName,
                        Shift = 0,
                        Title = Path.GetFileName(a),
                        Url = a
                    };
                    if (!UrlList.Contains(displayRelatedItem))
                    {
                        UrlList.Add(displayRelatedItem);
                    }
                });
            }
        }

        /// <summary>
        /// Splits on Environment.NewLine and drops empty lines but does not trim the rest, so a
        /// line with stray spaces is looked up as is.
        /// </summary>
        private void ParseInputUrlText(object obj)
        {
            var urlList = obj.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var unsupportedUrlList = new List<string>();
            urlList.ForEach((url) =>
            {
                var provider = ThirdPartyManager.GetProvider(url, true);
                if (provider == null)
                {
                    unsupportedUrlList.Add(url);
                    return;
                }


                var displayRelatedItem = new DisplayRelatedItem()
                {
                    Provider = provider.DisplayName,
                    Shift = 0,
                    Title = url,
                    Url = url
                };
                if (!UrlList.Contains(displayRelatedItem))
                {
                    UrlList.Add(displayRelatedItem);
                }


            });
            // Aggregate throws on an empty sequence, so the Any check guards it. The message box
            // call is not awaited, so the method returns without waiting for it.
            if (unsupportedUrlList.Any())
            {
                Torlatro.EventService.EventBaseExtension.Invoke<MessageBoxEvent>(
                       new MessageBoxEvent("暂时不支持直接下载页面信息或暂时无法下载：" + Environment.NewLine +
                                           unsupportedUrlList.Aggregate(((s1, s2) => s1 + Environment.NewLine + s2))
                                           , "×٩(ŏ﹏ŏ、)۶×", MessageBoxButton.OK));
            }
        }

        /// <summary>
        /// Confirms whenever UrlList is non-empty after parsing, which includes earlier entries
        /// even if every typed line was unsupported.
        /// </summary>
        private void ParseInputAndConfirm(object obj)
        {
            ParseInputUrlText(obj);
            if (UrlList.Any())
            {
                ConfirmAndReturn(null);
            }
        }

        private void UrlListAction(object obj)
        {
            var uc = new EditUrlCollectionWindow(UrlList);
            uc.ShowDialogEx();
        }

        /// <summary>
        /// 确认使用这些下载的链接
        /// </summary>
        private async void ConfirmAndReturn(object a = null)
        {
            // Downloads run one after another, each awaited before the next. Result is recreated,
            // so comments from an earlier confirm are dropped.
            TotalProgress = UrlList.Count;
            IsIdle = false;
            Result = new List<DmItem>();
            Dictionary<RelatedItem, string> postDictionary = new Dictionary<RelatedItem, string>();
            var needPostComment = false;
            for (int i = 0; i < UrlList.Count; i++)
            {
                CurrentProgress = i + 1;
                var item = UrlList[i];
                ICommentProvider provider = ThirdPartyManager.GetProvider(item.Url, true);
                Logger.Info("开始下载字幕：" + item.Url + "，扩展名：" + (provider?.DisplayName ?? "空"));
                // Using the provider with this display name sets a flag that later switches on the
                // ChsConvert guide setting.
                if (provider?.DisplayName == "URL差变")
                {
                    needPostComment = true;
                }
                // Entries that no provider recognises are skipped but still advance
                // CurrentProgress.
                if (provider != null)
                {
                    await DownloadCommentsAsync(provider, item, postDictionary);
                }
            }

            // An exception from one PostRelated call ends the loop, so later pairs are not posted.
            // It is only logged, and the window still closes.
            try
            {
                Logger.Info("开始上传弹幕数据");
                foreach (var pair in postDictionary)
                {
                    MatchManager.PostRelated(_file, pair.Value, pair.Key.Url, pair.Key.Shift);
                }
            }
            catch (Exception ex)
            {
                Torlatro.Log.Logger.Warning(ex);
            }


            IsIdle = true;
            // ChsConvert is switched on and saved only when comments were obtained, the setting is
            // still off and the flagged provider was used. The message is awaited before closing.
            if (Result.Any() && !Zensatec.Configuration.GlobalConfig.Guide.Config.ChsConvert && needPostComment)
            {
                Zensatec.Configuration.GlobalConfig.Guide.Config.ChsConvert = true;
                Zensatec.Configuration.GlobalConfig.Guide.Save();
                await Torlatro.EventService.EventBaseExtension.Invoke<MessageBoxEvent>(
                    new MessageBoxEvent("由于你选择了URL差变，弹幕字幕繁简转换已经默认打开。请确认你的弹幕在开启繁简转换后依然显示正常", "提示", MessageBoxButton.OK));

            }
            CloseAction.Invoke();
        }


        /// <summary>
        /// An existing file path is parsed locally, through ILocalCommentFileProvider when the
        /// provider implements it and otherwise as raw text. Anything else is downloaded, through
        /// CommentManager when the provider uses the proxy.
        /// </summary>
        private async Task DownloadCommentsAsync(ICommentProvider provider, DisplayRelatedItem ri,
            Dictionary<RelatedItem, string> postDictionary)
        {
            Logger.Info(string.Format("使用 {0} 下载 {1} 的弹幕，偏移 {2}。", provider, ri.Url, ri.Shift));
            // The hash is taken before the try block, so it serves as the cache key both for
            // storing fresh comments and for the fallback lookup. An exception from GetHash itself
            // is not caught here.
            var hash = provider.GetHash(ri.Url);
            var needPostComment = false;
            var group = new DmGroup(ri.Url, ri.Shift, provider.DisplayName);
            try
            {
                List<DmItem> dmCollection = null;
                if (File.Exists(ri.Url))
                {
                    if (provider is ILocalCommentFileProvider localFileProvider)
                    {
                        dmCollection = await localFileProvider.ParseLocalFile(ri.Url);
                    }
                    else
                    {
                        dmCollection = await provider.ParseInputString(File.ReadAllText(ri.Url));
                    }

                }
                else
                {
                    if (ThirdPartyManager.IsProviderUseProxy(provider))
                    {
                        dmCollection = await CommentManager.GetExtComments(ri.Url);
                    }
                    else
                    {
                        dmCollection = await provider.GetComments(ri.Url);
                    }

                    // Only non-empty downloads are written to the cache.
                    if (dmCollection.Any())
                    {
                        CacheEntityManager.ThirdPartyCommentCacheManager.AddCache(new ThirdPartyCommentCacheEntity()
                        {
                            Key = hash,
                            Comments = dmCollection.ToArray()
                        });
                    }
                    // Added only after a fetch succeeds, even an empty one, so only remote links
                    // that downloaded are posted; local files never are.
                    postDictionary.Add(ri, provider.ToString());
                }
                dmCollection.ForEach(a => a.Group = group);
                dmCollection.ForEach(Result.Add);
            }
            catch (NeedLoginException ex)
            {
                // A login failure is only logged and, unlike other errors, does not fall back to
                // the cache.
                Torlatro.Log.Logger.Warning(ex);
            }
            catch (Exception ex)
            {
                Torlatro.Log.Logger.Warning(ex);
                // Any other failure, including a failed local parse, falls back to comments cached
                // under the same hash.
                needPostComment = true;
            }

            if (needPostComment)
            {
                // The cache query runs on the thread pool. With no cached entry nothing is added,
                // and cached comments skip the group assignment made above.
                var result = await Task.Run(() => CacheEntityManager.ThirdPartyCommentCacheManager.QueryCache(hash).FirstOrDefault());
                (result == null ? new List<DmItem>() : new List<DmItem>(result.Comments)).ForEach(Result.Add);
            }
        }
    }
}
