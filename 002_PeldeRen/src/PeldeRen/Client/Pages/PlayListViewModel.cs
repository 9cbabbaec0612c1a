/*
 * Holds the state and commands of a playlist page: injected managers and cache accessors, the
 * playlist items, the selected index, detail text for one item, and busy and batch-caching flags.
 * The [Inject] attributes mark the service properties for the injection library rather than for
 * the constructor to set. The constructor only wires each command to a method of this class.
 */
using Zensatec.Cache.Accessor;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using FirstFloor.ModernUI.Presentation;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace PeldeRen.Client.Pages
{
    public partial class PlayListViewModel : InjectedNotifyPropertyChanged
    {
        #region Fields
        [Inject]
        public IPlayListManager PlayListManager { get; set; }

        [Inject]
        public IMatchManager MatchManager { get; set; }

        [Inject]
        public ILoadManager LoadManager { get; set; }

        [Inject]
        public IFrameHelperManager FrameHelperManager { get; set; }

        [Inject]
        public IMatchCacheAccessor MatchCacheAccessor { get; set; }

        [Inject]
        public IRelatedCacheAccessor RelatedCacheAccessor { get; set; }

        [Inject]
        public IContext Context { get; set; }


        private ObservableCollection<PlayListItem> playListItems;
        /// <summary>
        /// Starts at -1, the usual list-binding value for no row selected.
        /// </summary>
        private int playListSelectedIndex = -1;
        private string detailFilePath;
        private string detailFileName;
        private string detailFileSize;
        private ObservableCollection<RelatedItem> detailThirdPartySource;
        private string detailMatchResult;
        private bool isBusy;
        /// <summary>
        /// Also starts at -1, so no index is pending until one is set.
        /// </summary>
        private int pendingIndex = -1;
        private bool isBatchCaching;
        #endregion

        #region Properties
        public ICommand RefreshMatchCommand { get; set; }
        public ICommand ChooseMatchCommand { get; set; }
        public ICommand AddThirdPartyCommand { get; set; }
        public ICommand RemovePlayListItemCommand { get; set; }
        public ICommand AddToPlayListCommand { get; set; }
        public ICommand PlaySelectedCommand { get; set; }
        public ICommand ClearPlayListCommand { get; set; }
        public ICommand RemoveThirdPartyCommand { get; set; }
        public ICommand ImportCommand { get; set; }
        public ICommand ExportCommand { get; set; }
        public ICommand SortCommand { get; set; }
        public ICommand BatchCacheCommand { get; set; }
        public ICommand ExportToBilibiliCommand { get; set; }

        /// <summary>
        /// Counts checked items in PlayList again on every read, with nothing cached; three items
        /// with two checked give 2.
        /// </summary>
        public int SelectedCount => PlayList.Count(a => a.IsChecked);
        #endregion

        public PlayListViewModel()
        {
            // Each command is a RelayCommand over the method passed to it, so a command does what
            // its target does, not what its name says. For example, ImportCommand runs
            // SaveListAsync and SortCommand runs ImportFilesAsync.
            RefreshMatchCommand = new RelayCommand(LoadDetailsAsync);
            ChooseMatchCommand = new RelayCommand(ProcessPlayListAsync);
            AddThirdPartyCommand = new RelayCommand(AddThirdPartyAsync);
            RemovePlayListItemCommand = new RelayCommand(RemovePlayListItem);
            AddToPlayListCommand = new RelayCommand(ProcessSelectionSteps);
            PlaySelectedCommand = new RelayCommand(ExecuteFirstStep);
            ClearPlayListCommand = new RelayCommand(ExecuteSecondStep);
            RemoveThirdPartyCommand = new RelayCommand(ExecuteThirdStep);
            ImportCommand = new RelayCommand(SaveListAsync);
            ExportCommand = new RelayCommand(ClearListAsync);
            SortCommand = new RelayCommand(ImportFilesAsync);
            BatchCacheCommand = new RelayCommand(ProcessPlayingAsync);
            ExportToBilibiliCommand = new RelayCommand(ExecuteFinalStep);
        }
    }
}
