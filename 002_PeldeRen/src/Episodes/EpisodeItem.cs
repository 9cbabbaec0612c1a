using System;
using FirstFloor.ModernUI.Presentation;
using PeldeRen.Client.Pages.User;
using Zensatec.Entity.Model;

namespace Episodes
{
    /// <summary>
    /// One episode of a series as the pages list it: watched, aired but not watched, or not aired.
    /// </summary>
    internal class EpisodeItem : NotifyPropertyChanged
    {
        private AirStatus airStatus;
        private DateTime? watched;

        public EpisodeItem(BangumiEpisode episode)
        {
            episodeId = episode.episodeId;
            episodeTitle = episode.episodeTitle;
            airDate = episode.airDate;
            lastWatched = episode.lastWatched;
            if (episode.lastWatched != null)
                AirStatus = AirStatus.WatchedAlready;
            else if (episode.airDate == null || episode.airDate > DateTime.Now)
                AirStatus = AirStatus.NotOnAir;
            else
                AirStatus = AirStatus.NotWatchedYet;
        }

        public long episodeId { get; }

        public string episodeTitle { get; }

        public DateTime? airDate { get; }

        public DateTime? lastWatched
        {
            get => watched;
            set
            {
                watched = value;
                OnPropertyChanged(nameof(lastWatched));
            }
        }

        public AirStatus AirStatus
        {
            get => airStatus;
            set
            {
                airStatus = value;
                OnPropertyChanged(nameof(AirStatus));
            }
        }

        /// <summary>
        /// The library file matched to this episode, or null when the library holds none.
        /// </summary>
        public string LocalMatchedFilePath { get; set; }
    }
}
