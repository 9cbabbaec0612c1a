// Stands in for OctoTorrent.Common.Torrent: a .torrent file, read by the MonoTorrent stand-in.
namespace OctoTorrent.Common
{
    public class Torrent
    {
        private Torrent(MonoTorrent.Torrent torrent)
        {
            Name = torrent.Name;
            InfoHash = torrent.InfoHash;
        }

        public string Name { get; }

        public MonoTorrent.InfoHash InfoHash { get; }

        /// <summary>
        /// True when the file reads as a torrent.
        /// </summary>
        public static bool TryLoad(string path, out Torrent torrent)
        {
            try
            {
                torrent = new Torrent(MonoTorrent.Torrent.Load(path));
                return true;
            }
            catch (System.Exception)
            {
                torrent = null;
                return false;
            }
        }
    }
}
