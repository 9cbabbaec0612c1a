/*
 * Connects to a live-stream comment server over TCP, joins one room, keeps the link alive with
 * heartbeats and turns incoming comment packets into DmItem events. Connect resolves a host over
 * HTTP, opens a TcpClient, sends a join packet, then starts the heartbeat loop and a thread-pool
 * receive loop. Both loops run while the shared loop flag is true, and clearing it stops them.
 * HandleError uses the same flag so it acts only while loop is still set. Every packet in either
 * direction starts with a 16-byte big-endian header holding total length, header length, version,
 * action and sequence.
 */
using Account.Startup;
using DanmakuEvents;
using Zensatec.Provider;
using ItemKinds;
using KCisgjrsZcjGEFGeXEq;
using Torlatro.DmEngine;
using Newtonsoft.Json;
using ProviderEvents;
using Resources2;
using DanmakuConnections;
using StreamExtensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace DanmakuClient
{
    internal partial class DanmakuSocketClient : IDanmakuProvider, IDisposable
    {
        /// <summary>
        /// Kept as an object and cast at each use: to string for the server lookup URL and parsed
        /// to int for the join request, so a non-numeric ID fails inside Connect's catch.
        /// </summary>
        private readonly object douyuRoomID;
        /// <summary>
        /// True only from a successful join until Disconnect or HandleError clears it; both loops
        /// test it once per pass.
        /// </summary>
        private bool loop;
        private object douyuClientSocket;
        /// <summary>
        /// The network stream of the socket; set to null on disconnect or error, after which a
        /// packet write would throw.
        /// </summary>
        private object douyuBuffer;
        /// <summary>
        /// One group per client, built from the room ID and attached to every emitted item.
        /// </summary>
        private object danmakuGroup;

        public event EventHandler<DanmakuItemEventArgs> MessageArrived;

        public event EventHandler<ProviderErrorEventArgs> StateChanged;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DanmakuSocketClient(string douyuRoomID)
        {
            InitializeLogging();
            InitializeInstance(this);
            this.douyuRoomID = douyuRoomID;
            // Logging setup and instance setup run before any field is assigned.
            danmakuGroup = new DmGroup(douyuRoomID, 0f, LookupString(41766));
        }

        /// <summary>
        /// Async void, so callers cannot await it; every failure is caught below and surfaced
        /// through StateChanged instead of propagating.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public async void Connect()
        {
            try
            {
                string text = await GetServerIP();
                if (text == null)
                {
                    throw new Exception(LookupString(81798));
                }
                douyuClientSocket = new TcpClient();
                // The server port is fixed; only the host comes from the lookup.
                await ((TcpClient)douyuClientSocket).ConnectAsync(text, 788);
                douyuBuffer = ((TcpClient)douyuClientSocket).GetStream();
                // The join packet is written before loop is set, so the server sees it ahead of
                // any heartbeat.
                if (!SendJoinRoom(int.Parse((string)douyuRoomID)))
                {
                    WriteLog(LookupString(81824), LookupString(81838));
                    throw new Exception(LookupString(81854));
                }
                // Must be set before starting the loops, or both would exit on their first check.
                loop = true;
                // Runs synchronously up to its first await, so the first heartbeat is sent here,
                // right after the join.
                Task2();
                // The receive loop blocks on stream reads, so it runs on the thread pool rather
                // than on the caller.
                Task.Run(new Action(RunReceiveLoop));
            }
            catch (Exception ex)
            {
                // Reports directly instead of through HandleError, because loop may still be false
                // here and HandleError would ignore the error.
                WriteLog(LookupString(81824), ex.Message);
                loop = false;
                TcpClient client = douyuClientSocket as TcpClient;
                if (client != null)
                {
                    try
                    {
                        client.Close();
                    }
                    catch
                    {
                    }
                }
                douyuBuffer = null;
                OnErrorOccurred(new ProviderErrorEventArgs(this, ex));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Task1()
        {
            try
            {
                // Scratch buffer reused for every header field and body chunk; bodies longer than
                // it are read in several pieces.
                byte[] array = new byte[((TcpClient)douyuClientSocket).ReceiveBufferSize];
                while (loop)
                {
                    StreamExtensionMethods.ReadExactly(douyuBuffer, array, 0, 4);
                    // For example, length bytes 00 00 00 1A become 26 after the byte-order swap,
                    // leaving a 10-byte body.
                    int num = BitConverter.ToInt32(array, 0);
                    num = IPAddress.NetworkToHostOrder(num);
                    // A frame shorter than its own 16-byte header is malformed; the exception ends
                    // the loop through HandleError.
                    if (num < 16)
                    {
                        throw new NotSupportedException(LookupString(41790) + num + LookupString(39792));
                    }
                    // Header length and version are read and discarded; the body is always assumed
                    // to begin after 16 bytes.
                    StreamExtensionMethods.ReadExactly(douyuBuffer, array, 0, 2);
                    StreamExtensionMethods.ReadExactly(douyuBuffer, array, 0, 2);
                    StreamExtensionMethods.ReadExactly(douyuBuffer, array, 0, 4);
                    int num2 = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(array, 0));
                    // The sequence field is skipped.
                    StreamExtensionMethods.ReadExactly(douyuBuffer, array, 0, 4);
                    int num3 = num - 16;
                    // Header-only frames carry nothing to parse.
                    if (num3 == 0)
                    {
                        continue;
                    }
                    // Shifts the wire action down by one, so the cases below are one less than the
                    // wire value: wire 5 becomes 4 and is parsed, wire 3 becomes 2 and is not.
                    num2--;
                    byte[] array2;
                    using (MemoryStream bodyStream = new MemoryStream())
                    {
                        int remaining = num3;
                        while (remaining > 0)
                        {
                            int count = Math.Min(remaining, array.Length);
                            StreamExtensionMethods.ReadExactly(douyuBuffer, array, 0, count);
                            bodyStream.Write(array, 0, count);
                            remaining -= count;
                        }
                        array2 = bodyStream.ToArray();
                    }
                    // Only shifted actions 3 and 4 fall through to text parsing; every other
                    // action is dropped after its body is read, which keeps the stream aligned on
                    // frame boundaries.
                    switch (num2)
                    {
                        case 5:
                        case 6:
                        case 7:
                        case 16:
                            continue;
                        case 0:
                        case 1:
                        case 2:
                            BitConverter.ToUInt32(array2.Take(4).Reverse().ToArray(), 0);
                            continue;
                        case 3:
                        case 4:
                            break;
                        default:
                            continue;
                    }
                    string text = Encoding.UTF8.GetString(array2, 0, num3);
                    // Any failure while turning one body into an item is swallowed, so a single
                    // bad message does not end the loop.
                    try
                    {
                        // Milliseconds since the Unix epoch in UTC.
                        TimeSpan timeSpan = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                        long timestamp = Convert.ToInt64(timeSpan.TotalMilliseconds);
                        CommentInfo commentInfo = new CommentInfo(text, timestamp, 2);
                        // Only items parsed as comments are forwarded; other kinds are skipped.
                        if (commentInfo.GetKind() != ItemKind.Comment)
                        {
                            continue;
                        }
                        DmItem val = new DmItem();
                        val.ID = commentInfo.Id;
                        val.Color = commentInfo.Color;
                        val.Message = commentInfo.GetText();
                        val.Mode = TextMode.Normal;
                        val.UserID = LookupString(41812) + commentInfo.GetSender();
                        val.Group = (DmGroup)danmakuGroup;
                        DmItem one = val;
                        DanmakuItemEventArgs args = new DanmakuItemEventArgs();
                        args.SetDanmakuItem(one);
                        OnDanmakuReceived(args);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (NotSupportedException notSupportedException)
            {
                // Reads that fail because Disconnect closed the socket land here too, and
                // HandleError ignores them since loop is already false.
                HandleError(notSupportedException);
            }
            catch (Exception exception)
            {
                HandleError(exception);
            }
        }

        /// <summary>
        /// Sends a heartbeat, then waits 30 seconds; loop is checked after each wait, so the loop
        /// ends within one interval of being cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void Task2()
        {
            try
            {
                while (loop)
                {
                    SendHeartbeat();
                    await Task.Delay(30000);
                }
            }
            catch (Exception ex)
            {
                // A failed send stops both loops and raises StateChanged through HandleError.
                WriteLog(LookupString(81824), ex.Message);
                HandleError(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteLog(string source, string message)
        {
            // The looked-up format string receives the source and message as its arguments.
            Console.WriteLine(LookupString(41836), source, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Disconnect()
        {
            // Cleared before closing, so the read error the close causes in the receive loop is
            // not reported as a failure.
            loop = false;
            try
            {
                ((TcpClient)douyuClientSocket).Close();
            }
            catch
            {
            }
            douyuBuffer = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleError(Exception exception)
        {
            // Makes error handling happen at most once: whichever loop fails first clears loop,
            // and later calls return here.
            if (!loop)
            {
                return;
            }
            WriteLog(LookupString(41856), LookupString(41868));
            loop = false;
            ((TcpClient)douyuClientSocket).Close();
            douyuBuffer = null;
            // Subscribers get the original exception that ended the connection.
            OnErrorOccurred(new ProviderErrorEventArgs(this, exception));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendHeartbeat()
        {
            // Action 2 with an empty body gives a bare 16-byte packet.
            SendPacket(2, "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SendJoinRoom(int roomId)
        {
            Random random = new Random();
            // A random user ID in the range 1e14 up to, but not including, 3e14.
            long userId = (long)(1e+14 + 2e+14 * random.NextDouble());
            string body = JsonConvert.SerializeObject(new JoinRoomRequest<int, long>(roomId, userId));
            // The join request is JSON sent with action 7.
            SendPacket(7, body);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendPacket(int action, string body = "")
        {
            // Length 0 tells WritePacket to compute it; header length is 16, version 1 and
            // sequence 1.
            WritePacket(0, 16, 1, action, 1, body);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WritePacket(int packetLength, short headerLength, short version, int action, int sequence = 1, string body = "")
        {
            byte[] bodyBytes = Encoding.UTF8.GetBytes(body);
            if (packetLength == 0)
            {
                // For example, a 2-byte body gives a 18-byte packet.
                packetLength = bodyBytes.Length + 16;
            }
            // The MemoryStream wraps this fixed array and cannot grow, so the header and body must
            // fit the computed length exactly.
            byte[] packet = new byte[packetLength];
            using (MemoryStream memoryStream = new MemoryStream(packet))
            {
                // Each field is passed through ToBigEndianBytes to match the network byte order
                // the receive loop reads back with NetworkToHostOrder.
                byte[] bytes = StreamExtensionMethods.ToBigEndianBytes(BitConverter.GetBytes(packet.Length));
                memoryStream.Write(bytes, 0, 4);
                // Header length and version are shorts, so they take 2 bytes each.
                bytes = StreamExtensionMethods.ToBigEndianBytes(BitConverter.GetBytes(headerLength));
                memoryStream.Write(bytes, 0, 2);
                bytes = StreamExtensionMethods.ToBigEndianBytes(BitConverter.GetBytes(version));
                memoryStream.Write(bytes, 0, 2);
                bytes = StreamExtensionMethods.ToBigEndianBytes(BitConverter.GetBytes(action));
                memoryStream.Write(bytes, 0, 4);
                bytes = StreamExtensionMethods.ToBigEndianBytes(BitConverter.GetBytes(sequence));
                memoryStream.Write(bytes, 0, 4);
                // After the body, the whole packet goes to the socket in one write and is flushed.
                if (bodyBytes.Length != 0)
                {
                    memoryStream.Write(bodyBytes, 0, bodyBytes.Length);
                }
                ((Stream)douyuBuffer).Write(packet, 0, packet.Length);
                ((Stream)douyuBuffer).Flush();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<string> GetServerIP()
        {
            WriteLog(LookupString(41856), LookupString(81904));
            // The HTTP client comes from a shared factory rather than being created here.
            HttpClient client = PeldeRen.ClientLibrary.Tool.HttpClientFactory.Default.GetHttpClient();
            string url = LookupString(81926) + (string)douyuRoomID;
            string text;
            try
            {
                // One extra request header, taken from the string resources, is added to the
                // lookup request.
                text = await PeldeRen.ClientLibrary.Tool.HttpClientExtensions.GetStringAsync(client, url, new Dictionary<string, string>
                {
                    { LookupString(80726), LookupString(82016) }
                });
            }
            catch (Exception ex)
            {
                WriteLog(LookupString(81824), LookupString(82166) + ex.Message);
                // Rethrown after logging so Connect's catch closes the socket and reports the
                // error.
                throw;
            }
            // The response text is wrapped in a looked-up prefix and suffix so it can be parsed as
            // a single XML document.
            text = LookupString(82190) + text + LookupString(82206);
            XmlDocument document = new XmlDocument();
            // With no resolver, the parser does not fetch external DTDs or entities.
            document.XmlResolver = null;
            try
            {
                document.LoadXml(text);
            }
            catch (Exception ex)
            {
                WriteLog(LookupString(81824), LookupString(82224) + ex.Message);
                throw;
            }
            // If the path matches no node, SelectSingleNode returns null and the access throws,
            // which again reaches Connect's catch.
            string host = document.DocumentElement.SelectSingleNode(LookupString(82244)).InnerText;
            WriteLog(LookupString(41856), LookupString(82272) + host);
            return host;
        }

        /// <summary>
        /// Disposing is the same as disconnecting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            Disconnect();
        }

        /// <summary>
        /// The handler is copied to a local so an unsubscribe between the null check and the call
        /// cannot null it; for comments this runs on the receive thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnDanmakuReceived(DanmakuItemEventArgs e)
        {
            EventHandler<DanmakuItemEventArgs> handler = MessageArrived;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Same local-copy pattern as OnDanmakuReceived.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnErrorOccurred(ProviderErrorEventArgs e)
        {
            EventHandler<ProviderErrorEventArgs> handler = StateChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Gives Task.Run a parameterless entry point for the blocking receive loop.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunReceiveLoop()
        {
            Task1();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeLogging()
        {
            Bootstrapper2.Warmup();
        }

        /// <summary>
        /// All literal text in this class, including URLs, log text and XML paths, comes from
        /// resources by numeric ID.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string LookupString(int id)
        {
            return StringResources.GetString(id);
        }
    }
}
