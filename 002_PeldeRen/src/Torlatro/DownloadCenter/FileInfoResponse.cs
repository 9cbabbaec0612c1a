namespace Torlatro.DownloadCenter
{
    /// <summary>
    /// Response to a single file-info request; carries either a redirect url or an error, both null
    /// by default.
    /// </summary>
    public class FileInfoResponse
    {
        /// <summary>
        /// Redirect url
        /// </summary>
        public string redirectUrl { get; set; } = null;
        /// <summary>
        /// Error message
        /// </summary>
        public string error { get; set; } = null;
    }
}
