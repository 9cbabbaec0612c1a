using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AnimeList;
using Episodes;
using Torlatro.Log;
using Zensatec.ClientModel;
using Zensatec.Entity.Model;

namespace ViewModels3
{
    /// <summary>
    /// The details page of one series: what the watch list knows of it, refreshed from the service,
    /// and the user's changes posted back. The service rates out of 10, the page out of 5.
    /// </summary>
    internal class BangumiDetailViewModel : WatchlistItem
    {
        private IUserManager userManager;
        private ILibraryManager libraryManager;
        private bool hasPendingChanges;
        private Uri imageSource;
        private string comment;
        private string editingComment;
        private bool isCommentEditing;
        private ObservableCollection<EpisodeItem> episodes;
        private BangumiIntro[] relateds;
        private BangumiIntro[] similars;

        public void SetUserManager(IUserManager manager)
        {
            userManager = manager;
        }

        public void SetLibraryManager(ILibraryManager manager)
        {
            libraryManager = manager;
        }

        public Uri ImageSource
        {
            get => imageSource;
            set
            {
                imageSource = value;
                OnPropertyChanged(nameof(ImageSource));
            }
        }

        /// <summary>
        /// The saved comment as shown; "无" when there is none.
        /// </summary>
        public string Comment
        {
            get => comment;
            set
            {
                comment = value;
                OnPropertyChanged(nameof(Comment));
            }
        }

        public string EditingComment
        {
            get => editingComment;
            set
            {
                editingComment = value;
                OnPropertyChanged(nameof(EditingComment));
            }
        }

        public bool IsCommentEditing
        {
            get => isCommentEditing;
            set
            {
                isCommentEditing = value;
                OnPropertyChanged(nameof(IsCommentEditing));
            }
        }

        public ObservableCollection<EpisodeItem> Episodes
        {
            get => episodes;
            set
            {
                episodes = value;
                OnPropertyChanged(nameof(Episodes));
            }
        }

        public BangumiIntro[] Relateds
        {
            get => relateds;
            set
            {
                relateds = value;
                OnPropertyChanged(nameof(Relateds));
            }
        }

        public BangumiIntro[] Similars
        {
            get => similars;
            set
            {
                similars = value;
                OnPropertyChanged(nameof(Similars));
            }
        }

        /// <summary>
        /// True once anything was posted, so the page that opened this one reloads its list.
        /// </summary>
        public bool HasPendingChanges()
        {
            return hasPendingChanges;
        }

        /// <summary>
        /// Reads the series from the service. With keepEpisodes the episode list already shown stays
        /// (a status change on this page leaves it as it is); otherwise it is rebuilt with the
        /// library file of each episode.
        /// </summary>
        public async Task RefreshAsync(bool keepEpisodes)
        {
            BangumiDetails details = await userManager.GetBangumiDetails(AnimeId);
            if (details == null) return;
            AnimeTitle = details.animeTitle;
            ImageUrl = details.imageUrl;
            ImageSource = string.IsNullOrWhiteSpace(details.imageUrl) ? null : new Uri(details.imageUrl);
            SearchKeyword = details.searchKeyword;
            IsOnAir = details.isOnAir;
            Rating = details.rating;
            IsFavorited = details.isFavorited;
            FavoriteStatus = details.favoriteStatus ?? FavoriteStatus.favorited;
            UserRating = details.userRating / 2;
            Comment = string.IsNullOrWhiteSpace(details.comment) ? "无" : details.comment;
            Relateds = details.relateds;
            Similars = details.similars;
            BangumiEpisode[] bangumiEpisodes = details.episodes ?? new BangumiEpisode[0];
            EpisodeTotal = bangumiEpisodes.Length;
            EpisodeWatched = bangumiEpisodes.Count(e => e.lastWatched != null);
            if (keepEpisodes && Episodes != null) return;

            await libraryManager.Initialize();
            var items = new List<EpisodeItem>();
            foreach (BangumiEpisode episode in bangumiEpisodes)
            {
                var item = new EpisodeItem(episode);
                item.LocalMatchedFilePath = (await libraryManager.FindVideoFileByEpisodeId(episode.episodeId))?.Path;
                items.Add(item);
            }
            Episodes = new ObservableCollection<EpisodeItem>(items);
        }

        /// <summary>
        /// Follows the series with the given status, keeping the rating and comment.
        /// </summary>
        public async Task<bool> PostWatchedAsync(FavoriteStatus favoriteStatus)
        {
            bool posted = await PostAsync(userManager.AddFavorite(AnimeId, favoriteStatus, UserRating * 2, SavedComment));
            if (posted)
            {
                IsFavorited = true;
                FavoriteStatus = favoriteStatus;
            }
            return posted;
        }

        public async Task<bool> PostDeleteAsync()
        {
            bool posted = await PostAsync(userManager.DeleteFavorite(AnimeId));
            if (posted) IsFavorited = false;
            return posted;
        }

        public Task<bool> PostCommentAsync(string newComment)
        {
            return PostAsync(userManager.AddFavorite(AnimeId, FavoriteStatus, UserRating * 2, newComment));
        }

        public async Task<bool> PostRatingAsync(int rating)
        {
            bool posted = await PostAsync(userManager.AddFavorite(AnimeId, FavoriteStatus, rating * 2, SavedComment));
            if (posted) UserRating = rating;
            return posted;
        }

        public Task<bool> PostEpisodeWatchedAsync(long episodeId)
        {
            return PostAsync(userManager.AddPlayHistory(episodeId));
        }

        private string SavedComment => Comment == "无" ? null : Comment;

        /// <summary>
        /// A failed request, whether refused or not sent, gives false.
        /// </summary>
        private async Task<bool> PostAsync(Task<bool> request)
        {
            try
            {
                bool posted = await request;
                hasPendingChanges |= posted;
                return posted;
            }
            catch (Exception ex)
            {
                Logger.Warning(ex);
                return false;
            }
        }
    }
}
