/*
 * Finds UPnP devices on the local network by sending one SSDP M-SEARCH multicast and collecting
 * the LOCATION URLs from the replies. StartListening runs RunLoop on a thread-pool task. The loop
 * shares _isSearching with StopListening, which clears it to end the loop early. Each new location
 * is added to _servicesFound and then reported to the handlers registered through
 * AddLocationFoundHandler, so a URL is announced only once per searcher.
 */
using PeldeRen.Client.AppWindow.Dlna;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SsdpDiscovery
{
    /// <summary>
    /// Simple Service Discovery Protocol (SDDP) is a member of the Universal
    /// Plug n Play (UPnP) protocol stack
    /// </summary>
    class DeviceSearcher
    {
        private readonly List<string> _servicesFound;
        private readonly object _rootDeviceLock;
        private readonly object _runLoopLock;
        private bool _isSearching;
        private EventHandler<string> _rootDeviceFound;

        /// <summary>
        /// Returns the same list the search loop appends to, not a snapshot.
        /// </summary>
        public List<string> GetDiscoveredLocations()
        {
            return _servicesFound;
        }

        public void AddLocationFoundHandler(EventHandler<string> handler)
        {
            _rootDeviceFound += handler;
        }

        public void RemoveLocationFoundHandler(EventHandler<string> handler)
        {
            _rootDeviceFound -= handler;
        }

        public DeviceSearcher()
        {
            _servicesFound = new List<string>();
        }

        public void StartListening()
        {
            // A second call while a search runs is ignored; RunLoop resets the flag when it exits.
            if (_isSearching)
            {
                return;
            }
            _isSearching = true;
            Task.Run(() => RunLoop());
        }

        public void StopListening()
        {
            _isSearching = false;
            try
            {
                if (_rootDeviceLock != null)
                {
                    ((Socket)_rootDeviceLock).Close();
                }
                if (_runLoopLock != null)
                {
                    ((Thread)_runLoopLock).Abort();
                }
            }
            catch
            { }
        }

        void RunLoop()
        {
            IPEndPoint endpoint = null;
            IPEndPoint multicast_endpoint = null;
            Socket socket = null;

            endpoint = new IPEndPoint(IPAddress.Any, 6000);
            multicast_endpoint = new IPEndPoint(IPAddress.Parse("239.255.255.250"), 1900);
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.Bind(endpoint);
                socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(multicast_endpoint.Address, IPAddress.Any));
                socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 2);
                socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastLoopback, true);

                // MX: 8 lets devices delay their answer by up to 8 seconds, and ST: ssdp:all asks
                // every device and service to respond.
                string data = "M-SEARCH * HTTP/1.1\r\nHOST: 239.255.255.250:1900\r\nMAN: \"ssdp:discover\"\r\nMX: 8\r\nST: ssdp:all\r\n\r\n";
                var bytes = Encoding.UTF8.GetBytes(data);
                socket.SendTo(bytes, SocketFlags.None, multicast_endpoint);
                byte[] response = new byte[4000];
                int bytes_recevied = 0;
                int sleeps = 0;
                // Every pass counts, whether it sleeps or reads, so the loop ends after 100
                // passes; with no traffic that is 100 × 100 ms, about 10 seconds, just past the MX
                // window.
                while (_isSearching && sleeps < 100)
                {
                    sleeps++;
                    if (socket.Available <= 0)
                    {
                        Thread.Sleep(100);
                        continue;
                    }
                    bytes_recevied = socket.Receive(response, SocketFlags.None);
                    if (bytes_recevied <= 0)
                    {
                        continue;
                    }
                    string res = Encoding.UTF8.GetString(response, 0, bytes_recevied);
                    // Only 200 OK responses are kept, and ToUpper makes the match
                    // case-insensitive.
                    if (res.ToUpper().IndexOf("HTTP/1.1 200 OK") <= -1)
                    {
                        continue;
                    }
                    int locationIndex = res.IndexOf("LOCATION:", StringComparison.OrdinalIgnoreCase);
                    if (locationIndex <= -1)
                    {
                        continue;
                    }
                    // Takes the text after the header name, passes it through ChopOffAfter with
                    // Environment.NewLine, and trims the result to get the URL.
                    res = Extentions.ChopOffAfter(res.Substring(locationIndex + "LOCATION:".Length), Environment.NewLine).Trim();
                    if (!_servicesFound.Contains(res))
                    {
                        _servicesFound.Add(res);
                        // The delegate is copied first, so a handler removed on another thread
                        // between the null check and the call cannot leave it null; the sender
                        // passed is always null.
                        var handler = _rootDeviceFound;
                        if (handler != null)
                        {
                            handler(null, res);
                        }
                    }
                }
            }
            finally
            {
                if (socket != null) socket.Dispose();
                _isSearching = false;
            }
        }
    }
}
