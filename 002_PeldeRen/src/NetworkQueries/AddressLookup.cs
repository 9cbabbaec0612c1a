using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace NetworkQueries
{
    internal static partial class AddressLookup
    {
        /// <summary>
        /// The IPv4 addresses of this machine, as phones and devices on the same network reach it.
        /// </summary>
        public static IPAddress[] GetLocalAddresses()
        {
            return Dns.GetHostAddresses(Dns.GetHostName()).Where(ip => ip.AddressFamily == AddressFamily.InterNetwork).ToArray();
        }

        /// <summary>
        /// The anime id is the episode id without its last four digits (MatchResult.GetAnimeId).
        /// </summary>
        public static int QTpAk8w6gs(long episodeId)
        {
            return (int)(episodeId / 10000);
        }
    }
}
