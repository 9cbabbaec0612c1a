/*
 * Carries a list of subtitle entries, each a file name and size.
 */
namespace PeldeRen.Client.WebHost
{
    public class SubtitleInfoResponse
    {
        public SubtitleInfo[] subtitles { get; set; }
    }

    public class SubtitleInfo
    {
        public string fileName { get; set; }
        public long fileSize { get; set; }
    }
}
