using System;
using AriaNet.Attributes;

namespace AutoDownload
{
    /// <summary>
    /// Matches an aria2 download by its BitTorrent info hash; aria2 gives it in lower case.
    /// </summary>
    internal class AriaStatusHashFilter
    {
        public string hash;

        public bool MatchesHash(AriaStatus status)
        {
            return string.Equals(status.InfoHash, hash, StringComparison.OrdinalIgnoreCase);
        }
    }
}
