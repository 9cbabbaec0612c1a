/*
 * Holds one watchlist entry as a bindable object. Each setter stores its value and raises a change
 * notification through the NotifyPropertyChanged base, so bound views refresh. Four read-only
 * flags, IsAllWatched, IsAbandoned, CanAbandon and CanFinish, are computed on each read from the
 * episode counts, FavoriteStatus, IsFavorited and IsOnAir, and are not stored. The setters of
 * EpisodeTotal, EpisodeWatched and FavoriteStatus also announce those four flags, because the
 * flags have no setters of their own to do so.
 */
using FirstFloor.ModernUI.Presentation;
using Zensatec.Entity.Model;
using System;

namespace AnimeList
{
    internal class WatchlistItem : NotifyPropertyChanged
    {
        public int AnimeId
        {
            get => animeId;
            set
            {
                animeId = value;
                OnPropertyChanged(nameof(AnimeId));
            }
        }
        public string AnimeTitle
        {
            get => animeTitle;
            set
            {
                animeTitle = value;
                OnPropertyChanged(nameof(AnimeTitle));
            }
        }
        public string ImageUrl
        {
            get => imageUrl;
            set
            {
                imageUrl = value;
                OnPropertyChanged(nameof(ImageUrl));
            }
        }
        public int EpisodeTotal
        {
            get => episodeTotal;
            set
            {
                episodeTotal = value;
                OnPropertyChanged(nameof(EpisodeTotal));
                // The flags below read EpisodeTotal, so they must be announced again here. Raising
                // EpisodeTotal from 0 to 12 with 12 episodes watched turns IsAllWatched from false
                // to true.
                OnPropertyChanged(nameof(IsAllWatched));
                OnPropertyChanged(nameof(IsAbandoned));
                OnPropertyChanged(nameof(CanAbandon));
                OnPropertyChanged(nameof(CanFinish));
            }
        }
        public int EpisodeWatched
        {
            get => episodeWatched;
            set
            {
                episodeWatched = value;
                OnPropertyChanged(nameof(EpisodeWatched));
                OnPropertyChanged(nameof(IsAllWatched));
                OnPropertyChanged(nameof(IsAbandoned));
                OnPropertyChanged(nameof(CanAbandon));
                OnPropertyChanged(nameof(CanFinish));
            }
        }
        public bool IsOnAir { get => isOnAir; set
            {
                isOnAir = value;
                OnPropertyChanged(nameof(IsOnAir));
            }
        }
        public bool IsFavorited { get => isFavorited;
            set
            {
                isFavorited = value;
                OnPropertyChanged(nameof(IsFavorited));
            }
        }
        public FavoriteStatus FavoriteStatus { get => favoriteStatus;
            set
            {
                favoriteStatus = value;
                OnPropertyChanged(nameof(FavoriteStatus));
                OnPropertyChanged(nameof(IsAllWatched));
                OnPropertyChanged(nameof(IsAbandoned));
                OnPropertyChanged(nameof(CanAbandon));
                OnPropertyChanged(nameof(CanFinish));
            }
        }
        public int UserRating { get => userRating;
            set
            {
                userRating = value;
                OnPropertyChanged(nameof(UserRating));
            }
        }
        public decimal Rating { get => rating;
            set
            {
                rating = value;
                OnPropertyChanged(nameof(Rating));
            }
        }
        public bool IsAllWatched
        { get
            {
                // An item that is not favorited, or that is marked abandoned, is never all
                // watched, even at 12 of 12 episodes.
                if (!IsFavorited || FavoriteStatus == FavoriteStatus.abandoned)
                    return false;
                // Counts alone can mark a series watched: 12 of 12, or 13 of 12, is true with any
                // status. The nonzero check keeps an unknown or empty total (0) from counting,
                // however many episodes are watched.
                if (EpisodeWatched >= EpisodeTotal && EpisodeTotal != 0)
                    return true;
                // Without a full count, only the finished status makes this true: 5 of 12 watched
                // with status finished returns true.
                return FavoriteStatus == FavoriteStatus.finished;
            }
        }
        /// <summary>
        /// True only for a favorited item with abandoned status. That status already forces
        /// IsAllWatched to false, so the episode counts do not change this flag.
        /// </summary>
        public bool IsAbandoned { get => IsFavorited && !IsAllWatched && FavoriteStatus == FavoriteStatus.abandoned; }
        /// <summary>
        /// Traced: a favorited item with 5 of 12 watched and a status that is neither abandoned nor
        /// finished gives true. An abandoned or fully watched item gives false.
        /// </summary>
        public bool CanAbandon { get => IsFavorited && !IsAbandoned && !IsAllWatched; }
        /// <summary>
        /// Adds one condition to CanAbandon: an item with IsOnAir true cannot be finished, whatever
        /// its counts.
        /// </summary>
        public bool CanFinish { get => !IsOnAir && CanAbandon; }
        public DateTime FavoriteDate
        {
            get => favoriteDate;
            set
            {
                favoriteDate = value;
                OnPropertyChanged(nameof(FavoriteDate));
            }
        }
        public DateTime? StartDate { get => startDate;
            set
            {
                startDate = value;
                OnPropertyChanged(nameof(StartDate));
            }
        }
        public string SearchKeyword { get => searchKeyword;
            set
            {
                searchKeyword = value;
                OnPropertyChanged(nameof(SearchKeyword));
            }
        }

        private string animeTitle;
        private string imageUrl;
        private int episodeTotal;
        private int episodeWatched;
        private int animeId;
        private bool isOnAir;
        /// <summary>
        /// Starts true, so a newly built item passes the IsFavorited checks in the computed flags
        /// until the setter clears it.
        /// </summary>
        private bool isFavorited = true;
        private Zensatec.Entity.Model.FavoriteStatus favoriteStatus;
        private int userRating;
        private decimal rating;
        private DateTime favoriteDate;
        private DateTime? startDate;
        private string searchKeyword;
        }
}
