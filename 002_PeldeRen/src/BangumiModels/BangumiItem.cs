using System;
using Episodes;
using FirstFloor.ModernUI.Presentation;

namespace BangumiModels
{
    /// <summary>
    /// A series in the play history with the episodes watched of it.
    /// </summary>
    internal class BangumiItem : NotifyPropertyChanged
    {
        private bool isFavorite;

        public int AnimeId { get; set; }

        public string AnimeTitle { get; set; }

        public Uri ImageUri { get; set; }

        public DateTime? LastTime { get; set; }

        public EpisodeItem[] Episodes { get; set; }

        public bool IsFavorite
        {
            get => isFavorite;
            set
            {
                isFavorite = value;
                OnPropertyChanged(nameof(IsFavorite));
            }
        }
    }
}
