/*
 * Lists the reasons an automatic download can fail. Unknown is the last member and serves as the
 * catch-all.
 */
namespace Zensatec.ClientModel
{
    public enum AutoDownloadFailedReason
    {
        InvalidTorrentFile,
        NotConfigured,
        TaskExists,
        ServerError,
        UnsupportFormat,
        Unknown
    }
}
