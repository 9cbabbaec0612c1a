/*
 * Holds what a client shows about the video now playing: which episode and anime, its length,
 * position, volume, seekability and playing state.
 */
namespace PeldeRen.Client.WebHost
{
    public class CurrentVideoInfo
    {
        public string EpisodeId { get; set; }
        public string AnimeTitle { get; set; }
        public string EpisodeTitle { get; set; }
        public long Duration { get; set; }
        public float Position { get; set; }
        public bool Seekable { get; set; }
        public int Volume { get; set; }
        public bool Playing { get; set; }
    }
}
