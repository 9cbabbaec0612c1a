using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace NetworkQueries
{
    internal static partial class AddressLookup
    {
        /// <summary>
        /// The IPv4 addresses of the network interfaces that are up, loopback excluded: the
        /// addresses other devices on the network reach this machine at.
        /// </summary>
        public static IPAddress[] GetLocalAddresses()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => a.Address)
                .Where(a => a.AddressFamily == AddressFamily.InterNetwork)
                .ToArray();
        }

        /// <summary>
        /// The anime id is the episode id without its last four digits (MatchResult.GetAnimeId).
        /// </summary>
        public static int GetAnimeId(long episodeId)
        {
            return (int)(episodeId / 10000);
        }
    }
}
