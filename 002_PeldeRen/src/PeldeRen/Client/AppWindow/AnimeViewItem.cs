/*
 * Adapts one search result anime for display. It copies the title, episodes and type, resolves the
 * type's display name, and wraps each episode in an EpisodeViewItem.
 */
using Zensatec.Entity.Model;
using System.Collections.ObjectModel;
using System.Linq;

namespace PeldeRen.Client.AppWindow
{
    public class AnimeViewItem : SearchEpisodesAnime
    {
        private ObservableCollection<EpisodeViewItem> _episodeCollection;
        private string _typeDescription;
        public ObservableCollection<EpisodeViewItem> EpisodeCollection
        {
            get { return _episodeCollection; }
            set { _episodeCollection = value; }
        }
        public string TypeDescription
        {
            get
            {
                return _typeDescription;
            }
            set
            {
                _typeDescription = value;
            }
        }
        public AnimeViewItem(SearchEpisodesAnime anime)
        {
            this.animeTitle = anime.animeTitle;
            this.episodes = anime.episodes;
            this.type = anime.type;
            // Throws if the type has no entry in AnimeTypeViewItem.AllTypes.
            TypeDescription = AnimeTypeViewItem.GetTypeName((int)this.type);
            // Passing this lets each episode copy the title and type assigned above, so those
            // assignments must come first. The episodes list must be non-null.
            EpisodeCollection = new ObservableCollection<EpisodeViewItem>(episodes.Select(a => new EpisodeViewItem(this, a)));
        }
    }
}
