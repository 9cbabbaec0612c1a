// Stands in for OctoTorrent.MagnetLink: a "magnet:?xt=urn:btih:<hash>" link with its info hash
// (40 hex or 32 base32 characters) and its display name.
using System;
using MonoTorrent;

namespace OctoTorrent
{
    public class MagnetLink
    {
        private const string HashPrefix = "urn:btih:";

        public MagnetLink(string url)
        {
            if (url == null || !url.StartsWith("magnet:?", StringComparison.OrdinalIgnoreCase))
            {
                throw new FormatException("Not a magnet link: " + url);
            }

            // Only the xt and dn parameters are read; unlike MonoTorrent's MagnetLink, which
            // collects tr trackers into AnnounceUrls, trackers are dropped here.
            foreach (var parameter in url.Substring("magnet:?".Length).Split('&'))
            {
                var pair = parameter.Split(new[] { '=' }, 2);
                var value = pair.Length == 2 ? Uri.UnescapeDataString(pair[1].Replace('+', ' ')) : "";
                if (pair[0] == "xt" && value.StartsWith(HashPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    var hash = value.Substring(HashPrefix.Length);
                    InfoHash = hash.Length == 32 ? InfoHash.FromBase32(hash) : InfoHash.FromHex(hash);
                }
                else if (pair[0] == "dn")
                {
                    Name = value;
                }
            }

            if (InfoHash == null)
            {
                throw new FormatException("The magnet link has no BitTorrent info hash: " + url);
            }
        }

        public InfoHash InfoHash { get; }

        public string Name { get; }
    }
}
