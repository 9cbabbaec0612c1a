/*
 * Wraps a search result entity as a bindable view model. The constructor copies every entity field
 * and derives a display string for the start date. IsFavorited, StartDateText and IsUserLoggedIn
 * raise PropertyChanged through OnPropertyChanged whenever they are set. AddFavoriteCommand is
 * assigned from outside.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FirstFloor.ModernUI.Annotations;

namespace AnimeViewModels
{
    /// <summary>
    /// 检索条目的返回结果
    /// </summary>
    internal class SearchAnimeDetailsViewModel : Zensatec.Entity.Model.SearchAnimeDetails, INotifyPropertyChanged
    {
        /// <summary>
        /// 从检索结果进行初始化
        /// </summary>
        /// <param name="result"></param>
        public SearchAnimeDetailsViewModel(Zensatec.Entity.Model.SearchAnimeDetails result)
        {
            this.typeDescription = result.typeDescription;
            this.type = result.type;
            this.startDate = result.startDate;
            this.rating = result.rating;
            this.isFavorited = result.isFavorited;
            // Both the inherited field and the notifying property are set here, but later writes
            // to IsFavorited update only _isFavorited and leave the inherited isFavorited
            // unchanged.
            this.IsFavorited = result.isFavorited;
            this.imageUrl = result.imageUrl;
            this.episodeCount = result.episodeCount;
            this.animeTitle = result.animeTitle;
            this.animeId = result.animeId;
            // For example, a start date of 2019-04-01 gives "2019年4月", because the month is not
            // zero-padded. A null start date gives "未知".
            this.StartDateText = result.startDate == null
                ? "未知"
                : $"{result.startDate.Value.Year}年{result.startDate.Value.Month}月";
        }

        private bool _isFavorited;

        public bool IsFavorited
        {
            get => _isFavorited;
            set
            {
                _isFavorited = value;
                OnPropertyChanged(nameof(IsFavorited));
            }
        }

        private object _startDateText;

        public string StartDateText
        {
            // The setter only ever stores a string, so this cast from the object field holds.
            get => (string) _startDateText;
            set
            {
                _startDateText = value;
                OnPropertyChanged(nameof(StartDateText));
            }
        }

        private bool _isUserLoggedIn;

        public bool IsUserLoggedIn
        {
            get => _isUserLoggedIn;
            set
            {
                _isUserLoggedIn = value;
                OnPropertyChanged(nameof(IsUserLoggedIn));
            }
        }

        /// <summary>
        /// This is a plain auto-property, so assigning it after a view has bound to it raises no
        /// change notification.
        /// </summary>
        public System.Windows.Input.ICommand AddFavoriteCommand { get; set; }
        
        public event PropertyChangedEventHandler PropertyChanged;
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call lets the property be set when nothing has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
