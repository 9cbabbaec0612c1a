namespace Torlatro.DownloadCenter
{
    /// <summary>
    /// Response to a multi-file info request; redirectUrls stays null unless set, so callers must
    /// check error first.
    /// </summary>
    public class MultiFileInfoResponse
    {
        /// <summary>
        /// Redirect urls
        /// </summary>
        public string[] redirectUrls { get; set; } = null;
        /// <summary>
        /// Error message
        /// </summary>
        public string error { get; set; } = null;
    }
}
