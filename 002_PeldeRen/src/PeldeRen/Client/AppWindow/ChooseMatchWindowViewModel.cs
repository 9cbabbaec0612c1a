/*
 * Backs a window where the user picks which MatchResult belongs to one file, or searches for one
 * by name. The constructor keeps the given matches, builds the search command, sets the title and
 * calls RefreshMatches. RefreshMatches builds the type filter list and selects its "all" entry,
 * and that selection fills MatchResults. If no matches were passed in, they are fetched from
 * MatchManager in the background and the lists are rebuilt on the UI thread. Confirm and
 * match-none save through AddOrUpdateMatch and then call CloseWindowAction, while skip only clears
 * Result and closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using App.UiDispatch;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using FirstFloor.ModernUI.Presentation;
using FirstFloor.ModernUI.Windows.Controls;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using Zensatec.Entity.Model;

namespace PeldeRen.Client.AppWindow
{
    public class ChooseMatchWindowViewModel : InjectedNotifyPropertyChanged
    {
        #region Fields

        private List<MatchResult> matches;
        private readonly FileInformation fileInfo;
        private string title;
        private MatchResult result;
        private System.Action close;

        private ICommand switchToSearchCommand;
        private ICommand skipCommand;
        private ICommand matchNoneCommand;

        private AnimeTypeViewItem selectedAnimeType;
        private ObservableCollection<MatchResult> matchResults;
        private ObservableCollection<AnimeTypeViewItem> typeList;


        #endregion

        #region Construct

        /// <summary>
        /// Every filter and count in RefreshMatches and SelectedAnimeType reads this list, so
        /// replacing it only shows up after RefreshMatches runs again.
        /// </summary>
        private List<MatchResult> Matches
        {
            get => matches;
            set => matches = value;
        }

        [Inject]
        public IMatchManager MatchManager { get; set; }

        public ChooseMatchWindowViewModel(List<MatchResult> matches, FileInformation fileInfo, bool showSearchTab = false)
        {
            // A null list becomes empty so that the Any() check below and the LINQ queries in
            // RefreshMatches work without null checks.
            this.Matches = matches ?? new List<MatchResult>();
            this.fileInfo = fileInfo;
            InitSearchViewModel();
            // Only the file name part is shown; a null fileInfo or path gives
            // Path.GetFileName(string.Empty), which is an empty title.
            this.Title = Path.GetFileName(this.fileInfo?.FilePath ?? string.Empty);
            this.RefreshMatches();

            // Index 1 is the tab selected both by this command and by showSearchTab.
            switchToSearchCommand = new RelayCommand((a) => this.SelectedTabIndex = 1);
            matchNoneCommand = new RelayCommand(MatchNoneCommandCall);
            skipCommand = new RelayCommand(SkipCommandCall);
            confirmCommand = new RelayCommand(ConfirmCommandCall);

            if (showSearchTab)
            {
                this.SelectedTabIndex = 1;
            }

            if (!this.Matches.Any())
            {
                // MatchManager must already be set here, since the constructor itself uses it. The
                // continuation runs off the UI thread, so the new matches are applied through the
                // dispatcher.
                MatchManager.GetMatches(fileInfo, false, true, ServiceForceMatchMode.All, false).ContinueWith((t) =>
                {
                    DispatcherInvoker.InvokeOnUiThread(new System.Action(() =>
                    {
                        try
                        {
                            // If the task faulted, t.Result throws and the catch only logs, so
                            // Matches stays empty.
                            this.Matches = t.Result;
                            this.RefreshMatches();
                        }
                        catch (Exception ex)
                        {
                            Logger.Warning(ex, "ChooseMatchWindowViewModel的Matches设置失败");
                        }
                    }), DispatcherPriority.Normal);
                });
            }
        }

        /// <summary>
        /// 根据matches初始化AnimeType
        /// </summary>
        private void RefreshMatches()
        {
            //初始化Type和结果列表
            var types = new List<AnimeTypeViewItem>(AnimeTypeViewItem.AllTypes.Value);
            //SelectedAnimeType见下
            TypeList = new ObservableCollection<AnimeTypeViewItem>(types.Where(at => at.TypeId == 0 || Matches.FirstOrDefault(mr => mr.Type == at.TypeId) != null)
                .Select(at => new AnimeTypeViewItem
                {
                    TypeId = at.TypeId,
                    TypeName = at.TypeId == 0
                        ? at.TypeName
                        : at.TypeName + "(" + Matches.Count(mr => mr.Type == at.TypeId) + ")"
                }));
            // AnimeTypeViewItem.AllTypes must contain an entry with TypeId 0, or First throws.
            // Assigning SelectedAnimeType also rebuilds MatchResults through its setter.
            SelectedAnimeType = TypeList.First(at => at.TypeId == 0);
        }

        /// <summary>
        /// Replaced as a whole by RefreshMatches, never edited in place, so bindings see one change
        /// notification per rebuild.
        /// </summary>
        public ObservableCollection<AnimeTypeViewItem> TypeList
        {
            get => typeList;
            set
            {
                typeList = value;
                this.OnPropertyChanged(nameof(TypeList));
            }
        }

        public ObservableCollection<MatchResult> MatchResults
        {
            get => matchResults;
            set
            {
                matchResults = value;
                this.OnPropertyChanged(nameof(MatchResults));
            }
        }

        /// <summary>
        /// 当前选中的Type
        /// </summary>
        public AnimeTypeViewItem SelectedAnimeType
        {
            get => selectedAnimeType;
            set
            {
                // A null value is ignored, which keeps the previous type and its result list.
                if (value != null)
                {
                    selectedAnimeType = value;
                    // TypeId 0 stands for all types and shows every match; any other id keeps only
                    // matches whose Type equals it.
                    this.MatchResults = selectedAnimeType.TypeId != 0 ?
                        new ObservableCollection<MatchResult>(Matches.Where(mr => mr.Type == selectedAnimeType.TypeId)) :
                        new ObservableCollection<MatchResult>(Matches);
                    this.OnPropertyChanged(nameof(SelectedAnimeType));
                }
            }
        }

        /// <summary>
        /// Holds the outcome: the confirmed match, MatchResult.EmptyMatch after match-none, or null
        /// after skip.
        /// </summary>
        public MatchResult Result
        {
            get => result;
            set
            {
                result = value;
                this.OnPropertyChanged(nameof(Result));
            }
        }

        public string Title
        {
            get => title;
            set
            {
                title = value;
                this.OnPropertyChanged(nameof(Title));
            }
        }

        private bool isBusy;

        /// <summary>
        /// Set to true while a match is being saved by the confirm or match-none commands.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                isBusy = value;
                this.OnPropertyChanged(nameof(IsBusy));
            }
        }

        #endregion

        #region Command

        public ICommand SwitchToSearchCommand
        {
            get => switchToSearchCommand;
            set => switchToSearchCommand = value;
        }

        public ICommand SkipCommand
        {
            get => skipCommand;
            set => skipCommand = value;
        }

        public ICommand MatchNoneCommand
        {
            get => matchNoneCommand;
            set => matchNoneCommand = value;
        }

        public ICommand ConfirmCommand
        {
            get => confirmCommand;
            set => confirmCommand = value;
        }

        /// <summary>
        /// Set from outside this class; when it is null, the commands still record Result but leave
        /// the window open.
        /// </summary>
        public System.Action CloseWindowAction
        {
            get => close;
            set => close = value;
        }

        #endregion Command

        /// <summary>
        /// Records the empty match as an explicit "no match" for the file and waits for the save
        /// before closing.
        /// </summary>
        private async void MatchNoneCommandCall(object arg)
        {
            IsBusy = true;
            Result = MatchResult.EmptyMatch;
            await MatchManager.AddOrUpdateMatch(this.Result, this.fileInfo, true);
            IsBusy = false;
            if (CloseWindowAction != null)
            {
                CloseWindowAction();
            }
        }

        /// <summary>
        /// Nothing is saved; Result is cleared so that a skip reads differently from a real choice.
        /// </summary>
        private void SkipCommandCall(object arg)
        {
            this.Result = null;
            if (CloseWindowAction != null)
            {
                CloseWindowAction();
            }
        }

        /// <summary>
        /// The command parameter is the chosen match. A null parameter shows a message box and
        /// leaves the window open without saving.
        /// </summary>
        private async void ConfirmCommandCall(object matchResult)
        {
            if (matchResult != null)
            {
                IsBusy = true;
                Result = matchResult as MatchResult;
                await MatchManager.AddOrUpdateMatch(this.Result, this.fileInfo, true);
                IsBusy = false;
                if (CloseWindowAction != null)
                {
                    CloseWindowAction();
                }
            }
            else
            {
                await new MessageBoxEvent("未选择匹配结果", "请先选择一个匹配结果", MessageBoxButton.OK).Invoke(null);
            }
        }

        #region Search

        /// <summary>
        /// False while a search is running; it starts as true (see its field below).
        /// </summary>
        public bool Idle
        {
            get => idle;
            set
            {
                idle = value;
                this.OnPropertyChanged(nameof(Idle));
            }
        }

        /// <summary>
        /// Items are AnimeViewItem wrappers created in the search command and stored under their
        /// SearchEpisodesAnime type.
        /// </summary>
        public ObservableCollection<SearchEpisodesAnime> SearchResults
        {
            get => searchResults;
            set
            {
                searchResults = value;
                this.OnPropertyChanged(nameof(SearchResults));
            }
        }

        public string AnimeName
        {
            get => animeName;
            set { animeName = value; this.OnPropertyChanged(nameof(AnimeName)); }
        }

        public string EpisodeName
        {
            get => episodeName;
            set { episodeName = value; this.OnPropertyChanged(nameof(EpisodeName)); }
        }

        public MatchResult SelectedResult
        {
            get => selectedResult;
            set { selectedResult = value; OnPropertyChanged(nameof(SelectedResult)); }
        }

        public int SelectedTabIndex
        {
            get => selectedTabIndex;
            set
            {
                selectedTabIndex = value;
                this.OnPropertyChanged(nameof(SelectedTabIndex));
            }
        }

        public ICommand SearchCommand
        {
            get => searchCommand;
            set => searchCommand = value;
        }

        /// <summary>
        /// Only creates the search command; the search itself runs each time the command executes.
        /// </summary>
        public void InitSearchViewModel()
        {
            searchCommand = new RelayCommand(async (a) =>
            {
                // A blank or whitespace-only anime name shows a prompt and returns before Idle
                // changes.
                if (string.IsNullOrWhiteSpace(AnimeName))
                {
                    ModernDialog.ShowMessage("请输入动画名称", "", MessageBoxButton.OK);
                    return;
                }
                Idle = false;
                try
                {
                    var res = await MatchManager.SearchAll(AnimeName, EpisodeName);
                    // A null response or a null animes list both lead to an empty SearchResults
                    // collection instead of an exception.
                    IEnumerable<SearchEpisodesAnime> animes = res?.animes;
                    this.SearchResults = new ObservableCollection<SearchEpisodesAnime>((animes ?? new SearchEpisodesAnime[0]).Select(anime => new AnimeViewItem(anime)));
                    // hasMore only adds a message box asking for a more precise name; the results
                    // already received are still shown.
                    if (res?.hasMore ?? false)
                    {
                        await new MessageBoxEvent("搜索结果超过50项", "请输入更精确的动画名称", MessageBoxButton.OK).Invoke(null);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warning(ex, "ChooseMatchWindowViewModel搜索失败");
                }
                // Reached after both success and a logged failure, because the catch does not
                // rethrow, so Idle always returns to true.
                Idle = true;
            });

        }
        /// <summary>
        /// Starts true so the search is available before any search has run.
        /// </summary>
        private bool idle = true;
        private ObservableCollection<SearchEpisodesAnime> searchResults = new ObservableCollection<SearchEpisodesAnime>();
        private string animeName;
        private string episodeName;
        private MatchResult selectedResult;
        private ICommand searchCommand;
        private int selectedTabIndex;
        private ICommand confirmCommand;

        #endregion

    }
}
