/*
 * Flattens one episode and its parent anime into a playlist row. It copies the anime's title and
 * type beside the episode's id and title.
 */
using Zensatec.Entity.Model;

namespace PeldeRen.Client.AppWindow
{
    ///<summary>查询窗口／SearchPage中播放列表里的单个条目</summary>
    public class EpisodeViewItem : SearchEpisodeDetails
    {
        private string _animeTitle;
        private int _animeType;

        public string AnimeTitle
        {
            get { return _animeTitle; }
            set { _animeTitle = value; }
        }
        public int AnimeType
        {
            get
            {
                return _animeType;
            }

            set
            {
                _animeType = value;
            }
        }
        public EpisodeViewItem(SearchEpisodesAnime anime, SearchEpisodeDetails episode)
        {
            AnimeTitle = anime.animeTitle;
            // Stored as an int, the same key that AnimeTypeViewItem.TypeId uses.
            AnimeType = (int)anime.type;
            episodeId = episode.episodeId;
            episodeTitle = episode.episodeTitle;
        }
    }
}
