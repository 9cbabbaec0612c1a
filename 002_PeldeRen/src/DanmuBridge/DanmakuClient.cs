/*
 * Turns a TCP stream of key-value packages into danmaku items for one room. The constructor routes
 * each received package to OnPackageReceived. Connect resolves the host and, if the connection
 * succeeds, sends a join request and a restart request, then starts a 30-second heartbeat.
 * Packages whose method is "danma" become DmItem objects raised through MessageArrived, while
 * connect failures and closes are raised through StateChanged. Every outgoing request goes through
 * SendMessage, and Disconnect and Dispose share one teardown that stops the heartbeat and sends
 * "stop" before closing.
 */
using DanmakuEvents;
using Torlatro.DmEngine;
using KeyValueEncoding;
using PackageFiltering;
using ProviderEvents;
using Resources2;
using DanmakuConnections;
using SocketPackets;
using SuperSocket.ClientEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;

namespace DanmuBridge
{
    /// <summary>
    /// Connect is async void, so exceptions from DNS lookup or connecting are reported through
    /// StateChanged instead of reaching the caller.
    /// </summary>
    internal class DanmakuClient : IDanmakuProvider, IDisposable
    {
        private EasyClient _client;
        private Timer _heartBeatTimer;
        public string Host;
        /// <summary>
        /// Read by Connect, so it must be changed before Connect is called.
        /// </summary>
        public int Port = 8601;
        public string RoomId;
        private DmGroup _group;
        private Random _random;

        public event EventHandler<DanmakuItemEventArgs> MessageArrived;
        public event EventHandler<ProviderErrorEventArgs> StateChanged;

        public DanmakuClient(string roomId)
        {
            Host = "localhost";
            _random = new Random();
            RoomId = roomId;

            // One group instance is attached to every item produced, with the room id as its Url.
            _group = new DmGroup()
            {
                Provider = StringResources.GetString(41930),
                Url = roomId
            };

            _client = new EasyClient();
            // The filter must be installed before ConnectAsync so that every incoming package is
            // framed and passed to OnPackageReceived.
            _client.Initialize<SocketPackage>(new PackageReceiveFilter(), OnPackageReceived);
        }

        public async void Connect()
        {
            try
            {
                IPAddress[] addresses = Dns.GetHostAddresses(Host);
                // Only the first resolved address is tried, and the Closed handler is attached only
                // after a successful connect, so a connect that returns false raises no StateChanged event.
                if (await _client.ConnectAsync(new IPEndPoint(addresses.First(), Port)))
                {
                    _client.Closed += OnClientClosed;
                    SendJoinRoom();
                    SendLogin();
                    // A due time of zero sends the first heartbeat right after login, then one
                    // every 30 seconds on a thread-pool thread.
                    _heartBeatTimer = new Timer(new TimerCallback(OnHeartbeatTimer), null, TimeSpan.Zero, TimeSpan.FromSeconds(30));
                }
            }
            catch (Exception ex)
            {
                this.OnDisconnected(new ProviderErrorEventArgs(this, ex));
            }
        }

        public void Disconnect()
        {
            Disconnect2();
        }

        public void SendMessage(Dictionary<string, object> dic) {
            var eof_pro = new SocketPackage();
            // The dictionary is encoded to text first, and SocketPackage then frames that text
            // into the bytes sent on the socket.
            string json = KeyValueCodec.EncodeDictionary(dic);
            byte[] data = eof_pro.Serialize(json);
            _client.Send(new ArraySegment<byte>(data));
        }
        public void SendJoinRoom() {

            SendMessage(new Dictionary<string, object>()
           {
                {"method", "getuser"},
                {"key", RoomId }
           });
        }
        public void SendLogin() {

            SendMessage(new Dictionary<string, object>()
           {
                {"method", "restartplayer"},
                {"key", RoomId },
                {"value",-9999}
           });
        }
        public void SendHeartbeat()
        {
            SendMessage(new Dictionary<string, object>()
            {
                {"method", "heartbeat"},
                {"current", KeyValueCodec.GetUnixTimestamp().ToString() }
            });
        }
        public void Stop()
        {
            SendMessage( new Dictionary<string, object>() {
                {"method","stop" }
            });
        }
        public void Disconnect2() {
            // The timer is stopped before the connection closes, so no heartbeat is sent on a
            // closing socket.
            if (_heartBeatTimer != null) _heartBeatTimer.Dispose();
            if (_client != null && _client.IsConnected)
            {
                // "stop" is sent only while the socket is still connected, and before Close, so
                // the peer can receive it.
                Stop();
                _client.Close();
            }
        }
        public void Dispose()
        {
            Disconnect2();
        }
        #region
        protected virtual void OnMessageReceived(DanmakuItemEventArgs e)
        {
            // Copying the delegate to a local means a handler that unsubscribes between the check
            // and the call cannot cause a null invocation.
            EventHandler<DanmakuItemEventArgs> newDanmaku = MessageArrived;
            if (newDanmaku != null)
                newDanmaku(this, e);
        }

        protected virtual void OnDisconnected(ProviderErrorEventArgs e)
        {
            EventHandler<ProviderErrorEventArgs> stateChanged = StateChanged;
            if (stateChanged != null)
                stateChanged(this, e);
        }
        #endregion
        private void OnPackageReceived(SocketPackage package)
        {
            var dic = KeyValueCodec.DecodeDictionary(package.DecodedText);
            // Packages with any other method value are ignored.
            if (dic["method"].ToString() == "danma")
            {
                var danma = new DmItem()
                {
                    ID = Convert.ToInt64(
                        _random.NextDouble() * long.MaxValue),
                    Message = dic["content"].ToString(),
                    UserID = "对方:" + dic["nick"].ToString(),
                    Group = _group
                };
                var args = new DanmakuItemEventArgs();
                args.SetDanmakuItem(danma);
                this.OnMessageReceived(args);
            }
        }

        private void OnHeartbeatTimer(object state)
        {
            SendHeartbeat();
        }

        private void OnClientClosed(object sender, EventArgs e)
        {
            // A null exception tells listeners this was a close rather than the connect failure
            // reported in Connect.
            this.OnDisconnected(new ProviderErrorEventArgs(this, null));
        }
    }
}
