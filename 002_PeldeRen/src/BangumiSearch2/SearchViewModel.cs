/*
 * Backs an advanced search screen. It loads option lists for type, year, month, tag and sort from
 * the match manager and holds the user's choices as change-notifying properties. On the search
 * command it sends those choices to the match manager and replaces the result collection. Login
 * state is read once at construction and then kept current through the user manager's status
 * event, and searches are skipped while logged out. Tags build up in AddedTagCollection through
 * the add-tag command and are sent as one comma-separated id string.
 */
using Zensatec.ClientModel;
using FirstFloor.ModernUI.Presentation;
using Zensatec.Entity.Model;
using PeldeRen.Client;
using Torlatro.Cache;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace BangumiSearch2
{
    internal class SearchViewModel : InjectedNotifyPropertyChanged
    {
        [Inject]
        public IMatchManager MatchManager { get; set; }
        [Inject]
        public Zensatec.ClientModel.IUserManager UserManager { get; set; }
        public SearchViewModel()
        {
            this.AddTagCommand = new RelayCommand(this.AddTag, null);

            this.SearchCommand = new RelayCommand(ExecuteSearch, null);

            // UserManager is dereferenced here, so it must already be set when the constructor
            // body runs.
            IsLoggedIn = UserManager.Status.LoginStatus == LoginStatus.LoggedIn;
            // Keeps IsLoggedIn in step after construction; the initial value above covers the
            // state before any change event fires.
            UserManager.Status.LoginStatusChanged += OnLoginStatusChanged;

            // This flag controls both whether the restricted option is offered and whether
            // Restricted is sent at all, since SearchAsync substitutes false when it is off.
            ShowRestrictedArea = !PeldeRen.Client.App.IsUwp;
        }

        private void OnLoginStatusChanged(object a, LoginStatusChangedEventArgs b)
        {
            IsLoggedIn = b.NewLoginStatus == LoginStatus.LoggedIn;
        }

        private async Task SearchAsync()
        {
            // When logged out the method returns at once, leaving the previous results and
            // IsLoading untouched.
            if (!IsLoggedIn)
            {
                return;
            }

            try
            {
                IsLoading = true;
                // A negative type, year or month selection is sent as null and a non-negative one
                // as the value, so -1 drops that filter. Tag ids are joined by commas: tags
                // (3,"a") and (7,"b") give "3,7", and an empty collection gives "".
                var result = await (MatchManager.SearchAdvanced(Keyword, SelectedType >= 0 ? SelectedType : null,
                    String.Join(",", AddedTagCollection.Select(t => t.Item1.ToString())),
                    SelectedYear >= 0 ? SelectedYear : null,
                    SelectedMonth >= 0 ? SelectedMonth : null,
                    MinRating, MaxRating, ShowRestrictedArea ? Restricted : false,
                    SelectedSort));
                // The whole collection is replaced rather than edited in place, so bindings get a
                // single BangumiCollection change notification.
                BangumiCollection = new ObservableCollection<SearchBangumiDetails>(result.bangumis);
            }
            catch (Exception e)
            {
                // Any exception from the search call is logged and swallowed, and
                // BangumiCollection keeps its earlier contents.
                Logger.Warning(e);
            }
            finally
            {
                // Runs on success and on failure, so the busy flag is always cleared after a
                // search attempt that got past the login check.
                IsLoading = false;
            }
        }

        private bool isLoading;
        public bool IsLoading
        {
            get => isLoading;

            set
            {
                isLoading = value;
                this.OnPropertyChanged("IsLoading");
            }
        }

        public async Task LoadSearchConfigAsync()
        {
            // The config is awaited before IsLoading is set, and the flag covers only the building
            // of TypeList.
            var config = await MatchManager.GetSearchAdvancedConfig();
            IsLoading = true;
            TypeList = config.types.Select(t => new Tuple<int, string>(t.key, t.value)).ToList();
            IsLoading = false;
            // The range is inclusive of both ends: minYear 2000 and maxYear 2002 give a count of
            // 3, yielding 2000, 2001 and 2002, each labelled with the 年 suffix.
            YearList = Enumerable.Range(config.minYear, config.maxYear - config.minYear + 1).Select(y => new Tuple<int, string>(y, $"{y}年")).ToList();
            // Yields 13 entries, keys 0 through 12, each labelled with the 月 suffix.
            MonthList = Enumerable.Range(0, 13)
                .Select(m => new Tuple<int, string>(m, $"{m}月")).ToList();
            TagList = config.tags.Select(t => new Tuple<int, string>(t.key, t.value)).ToList();
            SortList = config.sorts.Select(s => new Tuple<int, string>(s.key, s.value)).ToList();
        }

        private string keyword;
        public string Keyword
        {
            get => keyword; set
            {
                keyword = value;
                this.OnPropertyChanged("Keyword");
            }
        }

        private List<Tuple<int, string>> typeList;

        public List<Tuple<int, string>> TypeList
        {
            get { return typeList; }
            set
            {
                typeList = value;
                this.OnPropertyChanged(nameof(TypeList));
            }
        }

        /// <summary>
        /// Like the other selection fields it starts at 0. Because 0 passes the &gt;= 0 test in
        /// SearchAsync, it is sent as a value; only a negative selection is sent as null.
        /// </summary>
        private int selectedType;

        public int SelectedType
        {
            get { return selectedType; }
            set
            {
                selectedType = value;
                this.OnPropertyChanged(nameof(SelectedType));
            }
        }

        private List<Tuple<int, string>> yearList;

        public List<Tuple<int, string>> YearList
        {
            get { return yearList; }
            set
            {
                yearList = value;
                this.OnPropertyChanged(nameof(YearList));
            }
        }

        private int selectedYear;

        public int SelectedYear
        {
            get { return selectedYear; }
            set
            {
                selectedYear = value;
                this.OnPropertyChanged(nameof(SelectedYear));
            }
        }

        private List<Tuple<int, string>> monthList;

        public List<Tuple<int, string>> MonthList
        {
            get { return monthList; }
            set
            {
                monthList = value;
                this.OnPropertyChanged(nameof(MonthList));
            }
        }

        private int selectedMonth;

        public int SelectedMonth
        {
            get { return selectedMonth; }
            set
            {
                selectedMonth = value;
                this.OnPropertyChanged(nameof(SelectedMonth));
            }
        }

        /// <summary>
        /// Created up front so that the Select in SearchAsync works before any tag is added.
        /// </summary>
        private ObservableCollection<Tuple<int, string>> addedTagCollection = new ObservableCollection<Tuple<int, string>>();

        public ObservableCollection<Tuple<int, string>> AddedTagCollection
        {
            get { return addedTagCollection; }
            set
            {
                addedTagCollection = value;
                this.OnPropertyChanged(nameof(AddedTagCollection));
            }
        }


        private List<Tuple<int, string>> tagList;

        public List<Tuple<int, string>> TagList
        {
            get { return tagList; }
            set
            {
                tagList = value;
                this.OnPropertyChanged(nameof(TagList));
            }
        }

        private Tuple<int, string> selectedTag;

        public Tuple<int, string> SelectedTag
        {
            get { return selectedTag; }
            set
            {
                selectedTag = value;
                this.OnPropertyChanged(nameof(SelectedTag));
            }
        }

        public ICommand AddTagCommand { get; set; }

        private int minRating;

        public int MinRating
        {
            get { return minRating; }
            set
            {
                minRating = value;
                this.OnPropertyChanged(nameof(MinRating));
            }
        }

        private int maxRating;

        public int MaxRating
        {
            get { return maxRating; }
            set
            {
                maxRating = value;
                this.OnPropertyChanged(nameof(MaxRating));
            }
        }

        /// <summary>
        /// Nullable, so a null choice is passed through to the search whenever ShowRestrictedArea
        /// is true.
        /// </summary>
        private bool? restricted;
        public bool? Restricted
        {
            get { return restricted; }
            set
            {
                restricted = value;
                this.OnPropertyChanged(nameof(Restricted));
            }
        }

        private List<Tuple<int, string>> sortList;

        public List<Tuple<int, string>> SortList
        {
            get { return sortList; }
            set
            {
                sortList = value;
                this.OnPropertyChanged(nameof(SortList));
            }
        }

        private int selectedSort;

        public int SelectedSort
        {
            get { return selectedSort; }
            set
            {
                selectedSort = value;
                this.OnPropertyChanged(nameof(SelectedSort));
            }
        }


        public ICommand SearchCommand { get; set; }

        private ObservableCollection<SearchBangumiDetails> bangumiCollection;

        public ObservableCollection<SearchBangumiDetails> BangumiCollection
        {
            get { return bangumiCollection; }
            set
            {
                bangumiCollection = value;
                this.OnPropertyChanged(nameof(BangumiCollection));
            }
        }


        private bool isLoggedIn;
        public bool IsLoggedIn
        {
            get { return isLoggedIn; }
            set
            {
                isLoggedIn = value;
                this.OnPropertyChanged(nameof(IsLoggedIn));
            }
        }

        private bool showRestrictedArea;
        public bool ShowRestrictedArea
        {
            get { return showRestrictedArea; }
            set
            {
                showRestrictedArea = value;
                this.OnPropertyChanged(nameof(ShowRestrictedArea));
            }
        }

        // 添加手动添加过滤条件的功能
        private void AddTag(object obj)
        {
            // Tuple equality compares the items, so a tag with the same id and name is not added
            // twice. A null selection and the entry with id -1 are never added.
            if (AddedTagCollection.Contains(SelectedTag) == false && SelectedTag != null && SelectedTag.Item1 != -1)
            {
                AddedTagCollection.Add(SelectedTag);
            }
        }

        /// <summary>
        /// Serves as the command handler, so it returns void. Failures of the search call itself
        /// are caught inside SearchAsync.
        /// </summary>
        private async void ExecuteSearch(object obj)
        {
            await SearchAsync();
        }
    }
}
